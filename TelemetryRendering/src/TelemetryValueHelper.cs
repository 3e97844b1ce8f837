/*
 * Maps one requested TelemetryValueTypes entry to either display text or a boxed raw number, taken
 * from the live Telemetry frame or from a stored CarMetric or SessionInfoMetric sample. Each value
 * method is one switch on the requested type that returns directly from its case, and unit choices
 * are read from the static ComponentFactory settings, so text and raw results for the same type
 * use the same unit and precision. HasCarMetrics and HasSessionInfoMetrics name the types that the
 * sample-based methods handle, and any other type falls to their default empty string. Raw results
 * come back as object with differing boxed types, so RawToDecimal is the step that turns any of
 * them into a decimal, or into null for strings. No state is held between calls, so the methods
 * can be called in any order and as often as needed.
 */
using System;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;

namespace TelemetryRendering
{
    /// <summary>
    /// Maps each TelemetryValueTypes entry to display text or to a raw number for a widget. Every
    /// unit choice is read from ComponentFactory on each call, so a change of units shows on the
    /// next frame without any cache to clear. The text methods return "--" or "" for missing data,
    /// and the raw methods return a zero of the matching type instead.
    /// </summary>
    public static class TelemetryValueHelper
    {
        /// <summary>
        /// Builds the display text for one value from the live telemetry frame. The telemetry
        /// object and its Car, Player, SessionInfo and Track members are used without null checks,
        /// except for Player in LapProgressPct and the lap objects in the CurrentLap_, LastLap_ and
        /// BestLap_ cases. bInvertValue only affects the percentage cases.
        /// </summary>
        public static string GetValueText_Current(Telemetry telemetry, TelemetryValueTypes valueType, Boolean bInvertValue = false)
        {
            // Every case ends in a return, so cases never fall through into each other and their
            // order has no effect on the result. A type that has no case here reaches the default
            // at the end.
            switch (valueType)
            {
                // The text shows no unit label; widgets that need one use the UOM_Speed case
                // further down, which reads the label from the same setting.
                case TelemetryValueTypes.Speed:
                    {
                        // Speed follows the speed unit setting, with whole numbers for a steady
                        // readout. The source is always SpeedKPH, so the imperial branch converts
                        // and the other branch only rounds.
                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return telemetry.Car.SpeedKPH.ToMPH(0).ToString();
                        }

                        // Only Imperial is tested, so Metric and any other value of the speed
                        // setting share this kilometre branch.
                        return telemetry.Car.SpeedKPH.ToKPH(0).ToString();
                    }
                // RPM is shown through its plain ToString, with no unit setting, rounding or guard
                // applied here.
                case TelemetryValueTypes.RPM:
                    {
                        return telemetry.Car.RPM.ToString();
                    }
                case TelemetryValueTypes.Gear:
                    {
                        // ToGearString(false) is used for the current gear and ToGearString(true)
                        // for the suggested gear, so the two can render differently for the same
                        // number.
                        return telemetry.Car.Gear.ToGearString();
                    }
                // No comparison with the current gear is made in this case, so the suggestion
                // shows even when it equals the gear in use.
                case TelemetryValueTypes.SuggestedGear:
                    {
                        // SuggestedGearWhenDifferent below is the case that hides a suggestion
                        // equal to the current gear.
                        return telemetry.Car.SuggestedGear.ToGearString(true);
                    }
                case TelemetryValueTypes.SuggestedGearWhenDifferent:
                    {
                        // The suggested gear is only shown when it differs from the current gear.
                        // An empty string leaves the widget blank instead of repeating the gear
                        // already on screen.
                        if (telemetry.Car.SuggestedGear != telemetry.Car.Gear)
                            return telemetry.Car.SuggestedGear.ToGearString(true);

                        return "";
                    }
                // The position is shown as the frame gives it, so a zero position is not filtered
                // and prints as 0.
                case TelemetryValueTypes.Position:
                    {
                        return telemetry.Player.CurrentPosition.ToString();
                    }
                // The same number as Position, formatted by ToOrdinal instead of ToString, so the
                // two widgets always agree on the value.
                case TelemetryValueTypes.PositionOrdinal:
                    {
                        return telemetry.Player.CurrentPosition.ToOrdinal();
                    }
                case TelemetryValueTypes.PositionXOfY:
                    {
                        // The "X / Y" form needs a field of more than one car. With one player the
                        // position is shown on its own, which avoids "1 / 1".
                        if (telemetry.SessionInfo.SessionNumPlayers > 1)
                            return $"{telemetry.Player.CurrentPosition} / {telemetry.SessionInfo.SessionNumPlayers}";

                        // A player count of 1, 0 or less also lands here, because the test above
                        // is strictly greater than 1.
                        return telemetry.Player.CurrentPosition.ToString();
                    }
                // CurrentLapNum and LapsCompleted in the next case are read from separate fields,
                // and neither is derived from the other here.
                case TelemetryValueTypes.LapNumber:
                    {
                        return telemetry.Player.CurrentLapNum.ToString();
                    }
                // LapsCompleted is also the count used by SessionLapsRemaining and by the
                // laps-remaining formula in FuelTargetUsageToFinish.
                case TelemetryValueTypes.LapsCompleted:
                    {
                        return telemetry.Player.LapsCompleted.ToString();
                    }
                case TelemetryValueTypes.LapXOfY:
                    {
                        // A lap total of zero or less means the session is not lap-limited, so
                        // only the current lap number is shown.
                        if (telemetry.SessionInfo.SessionNumLaps > 0)
                            return $"{telemetry.Player.CurrentLapNum} / {telemetry.SessionInfo.SessionNumLaps}";

                        // For example, with SessionNumLaps at 0 and the player on lap 5, this
                        // returns "5" instead of "5 / 0".
                        return telemetry.Player.CurrentLapNum.ToString();
                    }
                case TelemetryValueTypes.LapTime:
                    {
                        // These three pass false to ToLapTimeString, so no invalid-lap styling
                        // applies here. The CurrentLap_, LastLap_ and BestLap_ cases further down
                        // pass each lap's own Invalid flag.
                        return telemetry.Player.CurrentLapTime.ToLapTimeString(false);
                    }
                case TelemetryValueTypes.LastLapTime:
                    {
                        // LastLap and SessionBestLap are dereferenced without a null check here.
                        // The LastLap_ and BestLap_ cases below do check them and return "".
                        return telemetry.Player.LastLap.LapTime.ToLapTimeString(false);
                    }
                // The time comes from the session-best lap record, the same SessionBestLap object
                // that every BestLap_ case reads.
                case TelemetryValueTypes.FastestLapTime:
                    {
                        return telemetry.Player.SessionBestLap.LapTime.ToLapTimeString(false);
                    }
                // This reads LapNumber from that same record, so FastestLapTime and
                // FastestLapNumber always describe one lap.
                case TelemetryValueTypes.FastestLapNumber:
                    {
                        return telemetry.Player.SessionBestLap.LapNumber.ToString();
                    }
                case TelemetryValueTypes.DriverAheadDelta:
                    {
                        // A negative lap delta means the car ahead is at least a lap up. The lap
                        // count is shown with a minus sign instead of a time, so -2 renders as "-2
                        // laps".
                        if (telemetry.Player.DeltaDriverAheadLaps < 0)
                        {
                            // The lap count goes through Math.Abs and takes its single minus sign
                            // from the literal, so a delta of -1 gives "-1 laps" and never a
                            // doubled sign.
                            return ("-" + Math.Abs(telemetry.Player.DeltaDriverAheadLaps) + " laps");
                        }

                        // A positive time gap to the car ahead is negated, so the gap reads as
                        // time behind. For example, 1.234 becomes -1.234 before formatting. A zero
                        // gap gives an empty string.
                        if (telemetry.Player.DeltaDriverAhead > 0)
                            return (-telemetry.Player.DeltaDriverAhead).ToGapTimeString();

                        // A time gap of zero or less with no lap deficit ends here, so a tie or a
                        // missing gap leaves the widget blank.
                        return "";
                    }
                // The name is returned exactly as the frame holds it, with no "" fallback of the
                // kind the tyre-name cases use.
                case TelemetryValueTypes.DriverAheadName:
                    {
                        return telemetry.Player.DriverAheadName;
                    }
                case TelemetryValueTypes.DriverBehindDelta:
                    {
                        // This mirrors DriverAheadDelta with the signs flipped. A positive lap
                        // delta shows as "+N laps", and a negative time gap is negated so it reads
                        // as a positive margin, for example -0.8 becomes 0.8.
                        if (telemetry.Player.DeltaDriverBehindLaps > 0)
                        {
                            // The lap count is already positive at this point, so Math.Abs leaves
                            // it unchanged and the plus sign comes from the literal; 2 gives "+2
                            // laps".
                            return ("+" + Math.Abs(telemetry.Player.DeltaDriverBehindLaps) + " laps");
                        }

                        // A time gap is only reached when there is no lap difference, because the
                        // lap test above returns first.
                        if (telemetry.Player.DeltaDriverBehind < 0)
                            return (-telemetry.Player.DeltaDriverBehind).ToGapTimeString();

                        // A time gap of zero or more with no lap lead falls through to blank.
                        return "";
                    }
                // Returned unchanged, like DriverAheadName, with no fallback for a missing name.
                case TelemetryValueTypes.DriverBehindName:
                    {
                        return telemetry.Player.DriverBehindName;
                    }
                // The reference delta is formatted as given, with no sign flip, so unlike the two
                // driver gaps its sign comes straight from ReferenceDeltaTime.
                case TelemetryValueTypes.ReferenceLapDelta:
                    {
                        return telemetry.Player.ReferenceDeltaTime.ToGapTimeString();
                    }
                case TelemetryValueTypes.LapProgressPct:
                    {
                        // This is the only case that checks Player for null. The 2 passed to
                        // ToPercentString sets the precision shown for lap progress, while the
                        // other percentages use the defaults.
                        if (telemetry.Player != null)
                            return telemetry.Player.LapProgressPct.ToPercentString(bInvertValue, true, 2);

                        // With no player object the lap progress widget is left blank.
                        return "";
                    }
                // The session type's enum name is upper-cased with the invariant culture, so the
                // text is the same whatever the user's locale is.
                case TelemetryValueTypes.SessionName:
                    {
                        return telemetry.SessionInfo.SessionType.ToString().ToUpperInvariant();  
                    }
                case TelemetryValueTypes.SessionNameShort:
                    {
                        // This takes the first four characters of the upper-cased session type
                        // name to make the short label.
                        return telemetry.SessionInfo.SessionType.ToString().ToUpperInvariant().Substring(0, 4);
                    }
                // Time remaining and time elapsed both go through ToSessionTimeString, so the two
                // widgets read in one clock format.
                case TelemetryValueTypes.SessionTimeRemaining:
                    {
                        return telemetry.SessionInfo.SessionTimeRemaining.ToSessionTimeString();
                    }
                // ElapsedSessionTime is taken from SessionInfo, the same object as the time
                // remaining above.
                case TelemetryValueTypes.SessionTimeElapsed:
                    {
                        return telemetry.SessionInfo.ElapsedSessionTime.ToSessionTimeString();
                    }
                // The lap total is shown as stored, so a session with no lap limit shows its zero
                // or negative total here; only the X-of-Y, remaining and progress cases test it.
                case TelemetryValueTypes.SessionNumLaps:
                    {
                        return telemetry.SessionInfo.SessionNumLaps.ToString();
                    }
                // The player count is shown as stored, with no guard for zero.
                case TelemetryValueTypes.SessionNumPlayers:
                    {
                        return telemetry.SessionInfo.SessionNumPlayers.ToString();
                    }
                case TelemetryValueTypes.SessionLapsRemaining:
                    {
                        // Laps remaining counts whole completed laps only, so a 20-lap race with
                        // 12 laps done shows 8 for the whole of lap 13. "--" covers sessions that
                        // are not lap-limited.
                        if (telemetry.SessionInfo.SessionNumLaps > 0)
                            return (telemetry.SessionInfo.SessionNumLaps - telemetry.Player.LapsCompleted).ToString();

                        // A non-positive lap total shows "--" in the text form, while the raw
                        // method returns 0 for the same session.
                        return "--";
                    }
                case TelemetryValueTypes.SessionDistanceTravelled:
                    {
                        // Distance covered this session is the spread between the highest and
                        // lowest odometer readings seen. Kilometres are multiplied by 1000 so the
                        // value is in the same unit that TrackLength is given to ToKm and ToMi.
                        // For example, 45.2 km minus 32.9 km gives 12.3, which becomes 12300.
                        var lDistanceTravelled = (telemetry.Car.Maximums.OdometerKM - telemetry.Car.Minimums.OdometerKM) * 1000;

                        // The distance unit follows the speed setting, because there is no
                        // separate distance setting.
                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            // Both branches pass 1 as the precision argument, the same as
                            // TrackLength and FullTrackName use for the track length.
                            return lDistanceTravelled.ToMi(1).ToString();
                        }
                        return lDistanceTravelled.ToKm(1).ToString();
                    }
                // SessionProgress reuses the formulas of SessionTimeRemaining and LapXOfY, so
                // those cases and this one must change together.
                case TelemetryValueTypes.SessionProgress:
                    {
                        // Time-based sessions show the time remaining. Lap-based sessions show
                        // "lap / total", and sessions with neither show just the lap number. The
                        // checks run in this order, so a session flagged as time-based never shows
                        // laps even if it has a lap total.
                        if (telemetry.SessionInfo.IsTimeBasedSession)
                            return telemetry.SessionInfo.SessionTimeRemaining.ToSessionTimeString();

                        if (telemetry.SessionInfo.SessionNumLaps > 0)
                            return $"{telemetry.Player.CurrentLapNum} / {telemetry.SessionInfo.SessionNumLaps}";

                        // For example, a practice session with no time flag and no lap total on
                        // lap 3 shows "3".
                        return telemetry.Player.CurrentLapNum.ToString();
                    }
                case TelemetryValueTypes.FullCarName:
                    {
                        // The short class name is added after a space only when it is present, so
                        // a car without a class does not get a trailing space.
                        return telemetry.Car.CarName + (String.IsNullOrEmpty(telemetry.Car.ClassShortName) ? String.Empty : " " + telemetry.Car.ClassShortName);
                    }
                // CarName, ClassName and ClassShortName are returned unchanged, with no fallback
                // when a field is empty.
                case TelemetryValueTypes.CarName:
                    {
                        return telemetry.Car.CarName;
                    }
                // ClassName is the long class name; FullCarName uses ClassShortName instead.
                case TelemetryValueTypes.CarClass:
                    {
                        return telemetry.Car.ClassName;
                    }
                // The short class name is also the part that FullCarName appends after the car
                // name.
                case TelemetryValueTypes.CarClassShort:
                    {
                        return telemetry.Car.ClassShortName;
                    }
                case TelemetryValueTypes.FullTrackName:
                    {
                        // The variation name is only added when present. The length is always
                        // added, followed by the distance unit label, and uses the speed setting
                        // in the same way as TrackLength below.
                        return telemetry.Track.TrackName + (String.IsNullOrEmpty(telemetry.Track.VariationName) ? String.Empty : " " + telemetry.Track.VariationName) +
                                " " + (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? telemetry.Track.TrackLength.ToMi(1) : telemetry.Track.TrackLength.ToKm(1)) + " " + ComponentFactory.UOM_DistanceString;
                    }
                // The name and variation are returned on their own here, without the joining and
                // length text added in FullTrackName.
                case TelemetryValueTypes.TrackName:
                    {
                        return telemetry.Track.TrackName;
                    }
                // An empty variation name is returned as it is, which FullTrackName would have
                // left out.
                case TelemetryValueTypes.TrackVariation:
                    {
                        return telemetry.Track.VariationName;
                    }
                case TelemetryValueTypes.TrackLength:
                    {
                        // The test here is inverted compared with the Speed case, but the mapping
                        // is the same: imperial shows miles and anything else shows kilometres.
                        if (ComponentFactory.UOM_Speed != SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            // One decimal place in either unit, the same precision as the length
                            // built into FullTrackName.
                            return telemetry.Track.TrackLength.ToKm(1).ToString();
                        }

                        return telemetry.Track.TrackLength.ToMi(1).ToString();
                    }
                // Steering is the first of the percentage cases that IsPercentageValueType lists;
                // each passes bInvertValue to ToPercentString and uses its default precision.
                case TelemetryValueTypes.SteeringAnglePct:
                    {
                        return telemetry.Car.SteeringPct.ToPercentString(bInvertValue);
                    }
                // Throttle, brake and clutch follow the same pattern as steering, each reading its
                // own field on Car.
                case TelemetryValueTypes.ThrottlePct:
                    {
                        return telemetry.Car.ThrottlePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.BrakePct:
                    {
                        return telemetry.Car.BrakePct.ToPercentString(bInvertValue);
                    }
                // Clutch uses the same formatter, so inverting applies here in the same way as for
                // the pedals above.
                case TelemetryValueTypes.ClutchPct:
                    {
                        return telemetry.Car.ClutchPct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.AmbientTemp:
                    {
                        // Ambient and track temperatures depend on the game reporting them.
                        // Without the Temperatures capability the value would be a meaningless
                        // zero, so "--" is shown instead.
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.Temperatures))
                            return "--";

                        // The test is for not-Imperial, so Celsius is used for Metric and for any
                        // other value of the temperature setting.
                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.SessionInfo.AmbientTempC.ToDegC().ToString();
                        }

                        // The Fahrenheit branch converts from the same Celsius field, so only one
                        // source value exists per temperature.
                        return telemetry.SessionInfo.AmbientTempC.ToDegF().ToString();
                    }
                // Track temperature uses the same Temperatures capability gate as AmbientTemp, and
                // TrackTempC is read from SessionInfo, not from Track.
                case TelemetryValueTypes.TrackTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.Temperatures))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            // Celsius for every temperature setting other than Imperial, as in
                            // AmbientTemp.
                            return telemetry.SessionInfo.TrackTempC.ToDegC().ToString();
                        }

                        return telemetry.SessionInfo.TrackTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.WaterTemp:
                    {
                        // Water and oil temperatures have no capability check, so they are always
                        // shown even when the game does not supply them.
                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.WaterTempC.ToDegC().ToString();
                        }

                        // Fahrenheit is converted from the same WaterTempC field.
                        return telemetry.Car.WaterTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.WaterPressure:
                    {
                        // The branch is chosen by the pressure setting, with whole PSI or bar to
                        // two decimals. The same mapping is repeated for oil, fuel and every tyre
                        // pressure, so any change must be made in all of them together.
                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return telemetry.Car.WaterPressureKPA.ToPSI(0).ToString();
                        }

                        return telemetry.Car.WaterPressureKPA.ToBar(2).ToString();
                    }
                // Oil temperature is read from Car like water temperature and has no capability
                // gate.
                case TelemetryValueTypes.OilTemp:
                    {
                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.OilTempC.ToDegC().ToString();
                        }

                        // Fahrenheit is converted from the same OilTempC field.
                        return telemetry.Car.OilTempC.ToDegF().ToString();
                    }
                // Oil pressure uses the same unit mapping and precision as WaterPressure.
                case TelemetryValueTypes.OilPressure:
                    {
                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return telemetry.Car.OilPressureKPA.ToPSI(0).ToString();
                        }

                        // Bar to two decimals for Metric and for any other pressure setting value.
                        return telemetry.Car.OilPressureKPA.ToBar(2).ToString();
                    }
                case TelemetryValueTypes.FuelLevel:
                    {
                        // Below 99.95 the level gets one decimal place. At 99.95 or above it is
                        // shown with none, so the text never reads "100.0" and stays at most four
                        // characters wide. For example, 99.94 shows 99.9 and 99.95 shows 100.
                        if (telemetry.Car.FuelLevel < 99.95m)
                            return telemetry.Car.FuelLevel.ToLitres(1).ToString();

                        return telemetry.Car.FuelLevel.ToLitres(0).ToString();
                    }
                // FuelLevelPct is a percentage of the tank, while FuelLevel above is a volume, and
                // only this one takes the invert flag.
                case TelemetryValueTypes.FuelLevelPct:
                    {
                        return telemetry.Car.FuelLevelPct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.FuelMix:
                    {
                        // An Unknown mix shows nothing instead of the enum name.
                        if (telemetry.Car.FuelMix == FuelMix.Unknown)
                            return "";

                        // Every other mix is shown by its enum member name through ToString.
                        return telemetry.Car.FuelMix.ToString();
                    }
                // Fuel pressure follows the same mapping and precision as water and oil pressure.
                case TelemetryValueTypes.FuelPressure:
                    {
                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return telemetry.Car.FuelPressureKPA.ToPSI(0).ToString();
                        }

                        return telemetry.Car.FuelPressureKPA.ToBar(2).ToString();
                    }
                case TelemetryValueTypes.FuelUseLapAvg:
                    {
                        // A usage of zero or less means no consumption has been measured yet, so
                        // "--" is shown instead of "0".
                        if (telemetry.Player.FuelUseLPerLapAvg <= 0)
                            return "--";

                        // Usage is given in litres to two decimals for any fuel setting, unlike
                        // the lap-record fuel cases further down, which switch to US gallons when
                        // imperial is chosen.
                        return telemetry.Player.FuelUseLPerLapAvg.ToLitres(2).ToString();
                    }
                // The last-lap figure uses the same zero-or-less guard and the same two-decimal
                // litre format as the average.
                case TelemetryValueTypes.FuelUseLapLast:
                    {
                        if (telemetry.Player.FuelUseLPerLapLast <= 0)
                            return "--";

                        return telemetry.Player.FuelUseLPerLapLast.ToLitres(2).ToString();
                    }
                // The per-minute average uses the same guard, measured in litres per minute
                // instead of per lap.
                case TelemetryValueTypes.FuelUseMinAvg:
                    {
                        if (telemetry.Player.FuelUseLPerMinAvg <= 0)
                            return "--";

                        return telemetry.Player.FuelUseLPerMinAvg.ToLitres(2).ToString();
                    }
                // Same as above, for the most recent per-minute figure.
                case TelemetryValueTypes.FuelUseMinLast:
                    {
                        if (telemetry.Player.FuelUseLPerMinLast <= 0)
                            return "--";

                        return telemetry.Player.FuelUseLPerMinLast.ToLitres(2).ToString();
                    }
                case TelemetryValueTypes.FuelLapsToEmptyAvg:
                    {
                        // This guard also protects the division below from a zero divisor. Laps to
                        // empty is the fuel left divided by the average per lap, to one decimal
                        // place. For example, 25 L at 3.2 L per lap gives 7.8125, shown as 7.8.
                        if (telemetry.Player.FuelUseLPerLapAvg <= 0)
                            return "--";

                        // Math.Round on a decimal rounds midpoints to the even neighbour by
                        // default, so a result of exactly 7.25 shows as 7.2 and 7.35 as 7.4.
                        return Math.Round((telemetry.Car.FuelLevel / telemetry.Player.FuelUseLPerLapAvg), 1).ToString();
                    }
                case TelemetryValueTypes.FuelLapsToEmptyLast:
                    {
                        // This is the same calculation as the average case, using the last lap's
                        // usage instead.
                        if (telemetry.Player.FuelUseLPerLapLast <= 0)
                            return "--";

                        // For example, 25 L at 4 L on the last lap gives 6.25, which rounds to
                        // 6.2.
                        return Math.Round((telemetry.Car.FuelLevel / telemetry.Player.FuelUseLPerLapLast), 1).ToString();
                    }
                case TelemetryValueTypes.FuelMinsToEmptyAvg:
                    {
                        // Fuel divided by litres per minute gives minutes, and multiplying by 60
                        // gives the seconds that ToSessionTimeString expects. For example, 20 L at
                        // 2 L per minute gives 10 minutes, which is 600 seconds.
                        if (telemetry.Player.FuelUseLPerMinAvg <= 0)
                            return "--";

                        // The product is passed on unrounded, and ToSessionTimeString takes it as
                        // a count of seconds.
                        return ((telemetry.Car.FuelLevel / telemetry.Player.FuelUseLPerMinAvg) * 60).ToSessionTimeString();
                    }
                case TelemetryValueTypes.FuelMinsToEmptyLast:
                    {
                        if (telemetry.Player.FuelUseLPerMinLast <= 0)
                            return "--";

                        // For example, 15 L at 3 L per minute on the last figure gives 5 minutes,
                        // passed on as 300 seconds.
                        return ((telemetry.Car.FuelLevel / telemetry.Player.FuelUseLPerMinLast) * 60).ToSessionTimeString();
                    }
                case TelemetryValueTypes.FuelTargetUsageToFinish:
                    {
                        // Target usage is the rate that would use up exactly the fuel left by the
                        // end of the session. An empty tank shows "--" instead of a zero target.
                        if (telemetry.Car.FuelLevel <= 0)
                            return "--";

                        // The time-based test comes first, so a session with a time limit never
                        // reaches the lap formula even if it also has a lap total.
                        if (telemetry.SessionInfo.IsTimeBasedSession)
                        {
                            // Time remaining is in seconds, so dividing it by 60 gives minutes.
                            // For example, 30 L with 1800 s left gives 30 / 30 = 1.00 L per
                            // minute.
                            if (telemetry.SessionInfo.SessionTimeRemaining <= 0)
                                return "--";

                            // The guard above keeps time remaining above zero before it is scaled
                            // to minutes, and the " L / Min" label is fixed text that does not
                            // follow the fuel setting.
                            return (telemetry.Car.FuelLevel / (telemetry.SessionInfo.SessionTimeRemaining / 60)).ToLitres(2) + " L / Min";
                        }
                        else
                        {
                            // Laps remaining includes the part of the current lap still to run,
                            // using progress as 0 to 100. For example, a 20-lap race with 12 laps
                            // done and 50 % progress gives 20 - 12.5 = 7.5 laps, and 30 L / 7.5 =
                            // 4.00 L per lap. Sessions without a lap total give 0, which is caught
                            // below.
                            decimal lLapsRemaining = telemetry.SessionInfo.SessionNumLaps <= 0 ? 0 : ((decimal)telemetry.SessionInfo.SessionNumLaps) - ((decimal)telemetry.Player.LapsCompleted + (telemetry.Player.LapProgressPct / 100));

                            // Zero or negative laps left, for example after the finish, would
                            // divide by zero or give a negative target, so "--" is shown instead.
                            if (lLapsRemaining <= 0)
                                return "--";

                            // The result is litres per lap to two decimals, with a fixed " L /
                            // Lap" label appended.
                            return (telemetry.Car.FuelLevel / lLapsRemaining).ToLitres(2) + " L / Lap";
                        }
                    }
                case TelemetryValueTypes.Horsepower:
                    {
                        // Casting to int truncates instead of rounding, so 349.9 hp shows as 349.
                        return ((int)telemetry.Car.HorsePower).ToString();
                    }
                // Torque is truncated to an int in the same way as horsepower, and it takes no
                // unit setting.
                case TelemetryValueTypes.Torque:
                    {
                        return ((int)telemetry.Car.TorqueNM).ToString();
                    }
                // The odometer is rounded to one decimal in kilometres for every speed setting,
                // and a midpoint rounds to the even neighbour.
                case TelemetryValueTypes.Odometer:
                    {
                        return Math.Round(telemetry.Car.OdometerKM, 1).ToString();
                    }
                // The gear-change count is passed through with no guard.
                case TelemetryValueTypes.GearChanges:
                    {
                        return telemetry.Car.NumGearChanges.ToString();
                    }
                // Top speed is shown to one decimal, where the live Speed case uses none.
                case TelemetryValueTypes.TopSpeed:
                    {
                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return telemetry.Car.TopSpeedKPH.ToMPH(1).ToString();
                        }

                        return telemetry.Car.TopSpeedKPH.ToKPH(1).ToString();
                    }
                case TelemetryValueTypes.PitLaneSpeedLimitKPH:
                    {
                        // A limit of zero or less means the game gave no pit limit, so "--" is
                        // shown.
                        if (telemetry.SessionInfo.PitLaneSpeedLimitKPH > 0)
                        {
                            // The inner test is written as not-Imperial, but the mapping matches
                            // Speed: kilometres per hour unless the setting is imperial.
                            if (ComponentFactory.UOM_Speed != SyreBex.Enums.UOM_Method_Speed.Imperial)
                            {
                                return telemetry.SessionInfo.PitLaneSpeedLimitKPH.ToKPH(0).ToString();
                            }

                            // Whole miles per hour, the same precision as the live Speed readout.
                            return telemetry.SessionInfo.PitLaneSpeedLimitKPH.ToMPH(0).ToString();
                        }

                        return "--";
                    }
                case TelemetryValueTypes.PitstopRejoinPosition:
                    {
                        // The pit-stop rejoin and window values use zero or less to mean not
                        // available, and show as blank.
                        if (telemetry.SessionInfo.PitstopRejoinPosition > 0)
                            return telemetry.SessionInfo.PitstopRejoinPosition.ToString();

                        return "";
                    }
                // The same greater-than-zero guard as PitstopRejoinPosition, then formatted as an
                // ordinal.
                case TelemetryValueTypes.PitstopRejoinPositionOrdinal:
                    {
                        if (telemetry.SessionInfo.PitstopRejoinPosition > 0)
                            return telemetry.SessionInfo.PitstopRejoinPosition.ToOrdinal();

                        return "";
                    }
                // An ideal lap of zero or less leaves the widget blank.
                case TelemetryValueTypes.PitstopWindowIdealLap:
                    {
                        if (telemetry.SessionInfo.PitstopWindowIdealLap > 0)
                            return telemetry.SessionInfo.PitstopWindowIdealLap.ToString();

                        return "";
                    }
                // A latest lap of zero or less also leaves the widget blank.
                case TelemetryValueTypes.PitstopWindowLatestLap:
                    {
                        if (telemetry.SessionInfo.PitstopWindowLatestLap > 0)
                            return telemetry.SessionInfo.PitstopWindowLatestLap.ToString();

                        return "";
                    }
                // Tyre age is shown with no guard, so a zero age prints as 0.
                case TelemetryValueTypes.TyreAgeSinceLastPitstop:
                    {
                        return telemetry.Player.TyreAge.ToString();
                    }
                // Damage percentages take the invert flag like the pedal percentages and use the
                // default precision.
                case TelemetryValueTypes.DamageAeroPct:
                    {
                        return telemetry.Car.DamageAeroPct.ToPercentString(bInvertValue);
                    }
                // Engine damage reads its own field with the same formatting as aero damage.
                case TelemetryValueTypes.DamageEnginePct:
                    {
                        return telemetry.Car.DamageEnginePct.ToPercentString(bInvertValue);
                    }
                // Transmission damage also uses the default percentage formatting.
                case TelemetryValueTypes.DamageTransmissionPct:
                    {
                        return telemetry.Car.DamageTransmissionPct.ToPercentString(bInvertValue);
                    }
                // These cases return the unit label strings, so a widget can show the unit next to
                // a number.
                case TelemetryValueTypes.UOM_Fuel:
                    {
                        // These labels come from ComponentFactory, so they change with the same
                        // settings that choose the conversions in the cases above.
                        return ComponentFactory.UOM_FuelString;
                    }
                // The pressure label follows the pressure setting that also picks PSI or bar.
                case TelemetryValueTypes.UOM_Pressure:
                    {
                        return ComponentFactory.UOM_PressureString;
                    }
                // The speed label follows the speed setting, which also picks the distance unit
                // for track length and distance travelled.
                case TelemetryValueTypes.UOM_Speed:
                    {
                        return ComponentFactory.UOM_SpeedString;
                    }
                // The temperature label follows the same setting as the Celsius or Fahrenheit
                // choice.
                case TelemetryValueTypes.UOM_Temperature:
                    {
                        return ComponentFactory.UOM_TemperatureString;
                    }
                // The front-left block sets the pattern that the other three corners repeat:
                // temperatures gated by TyreTemp or BrakeTemp, pressures gated by TyrePressure,
                // wear percentages ungated and names defaulted to "".
                case TelemetryValueTypes.FL_TyreTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.FrontLeft.TyreTempC.ToDegC().ToString();
                        }

                        // Fahrenheit is converted from the same TyreTempC field.
                        return telemetry.Car.FrontLeft.TyreTempC.ToDegF().ToString();
                    }
                // Tyre pressures use one decimal of PSI, where water, oil and fuel pressures use
                // whole PSI; bar stays at two decimals in both.
                case TelemetryValueTypes.FL_TyrePressure:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return "--";

                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return telemetry.Car.FrontLeft.TyrePressureKPA.ToPSI(1).ToString();
                        }

                        return telemetry.Car.FrontLeft.TyrePressureKPA.ToBar(2).ToString();
                    }
                // Wear percentages have no capability gate, so the field is shown as the frame
                // holds it.
                case TelemetryValueTypes.FL_TyreWearPct:
                    {
                        return telemetry.Car.FrontLeft.TyreWearPct.ToPercentString(bInvertValue);
                    }
                // Brake temperatures use their own BrakeTemp flag, which is separate from
                // TyreTemp.
                case TelemetryValueTypes.FL_BrakeTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.FrontLeft.BrakeTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.FrontLeft.BrakeTempC.ToDegF().ToString();
                    }
                // The brake wear widget reads the BrakeDamagePct field of the corner.
                case TelemetryValueTypes.FL_BrakeWearPct:
                    {
                        return telemetry.Car.FrontLeft.BrakeDamagePct.ToPercentString(bInvertValue);
                    }
                // The suspension wear widget reads the SuspensionDamagePct field of the corner.
                case TelemetryValueTypes.FL_SuspensionWearPct:
                    {
                        return telemetry.Car.FrontLeft.SuspensionDamagePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.FL_TyreSurfaceTemp:
                    {
                        // A surface temperature of exactly zero is treated as not reported and
                        // shows "--", even when the game has the TyreTemp capability. The plain
                        // tyre temperature has no zero check. The raw methods only check the
                        // capability.
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp) || telemetry.Car.FrontLeft.TyreSurfaceTempC == 0)
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.FrontLeft.TyreSurfaceTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.FrontLeft.TyreSurfaceTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.FL_TyreName:
                    {
                        // A missing tyre name becomes "" so callers never get null back.
                        return telemetry.Car.FrontLeft.TyreName ?? "";
                    }
                // Front-right repeats the front-left cases on Car.FrontRight, with the same gates,
                // precisions and zero test.
                case TelemetryValueTypes.FR_TyreTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.FrontRight.TyreTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.FrontRight.TyreTempC.ToDegF().ToString();
                    }
                // Gated by TyrePressure, with one decimal of PSI or two decimals of bar.
                case TelemetryValueTypes.FR_TyrePressure:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return "--";

                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return telemetry.Car.FrontRight.TyrePressureKPA.ToPSI(1).ToString();
                        }

                        return telemetry.Car.FrontRight.TyrePressureKPA.ToBar(2).ToString();
                    }
                // Front-right tyre wear, ungated and taking the invert flag.
                case TelemetryValueTypes.FR_TyreWearPct:
                    {
                        return telemetry.Car.FrontRight.TyreWearPct.ToPercentString(bInvertValue);
                    }
                // Gated by BrakeTemp, then Celsius unless the temperature setting is imperial.
                case TelemetryValueTypes.FR_BrakeTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.FrontRight.BrakeTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.FrontRight.BrakeTempC.ToDegF().ToString();
                    }
                // Front-right brake wear from BrakeDamagePct.
                case TelemetryValueTypes.FR_BrakeWearPct:
                    {
                        return telemetry.Car.FrontRight.BrakeDamagePct.ToPercentString(bInvertValue);
                    }
                // Front-right suspension wear from SuspensionDamagePct.
                case TelemetryValueTypes.FR_SuspensionWearPct:
                    {
                        return telemetry.Car.FrontRight.SuspensionDamagePct.ToPercentString(bInvertValue);
                    }
                // A zero surface temperature shows "--" here as on the front-left corner.
                case TelemetryValueTypes.FR_TyreSurfaceTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp) || telemetry.Car.FrontRight.TyreSurfaceTempC == 0)
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.FrontRight.TyreSurfaceTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.FrontRight.TyreSurfaceTempC.ToDegF().ToString();
                    }
                // A missing front-right tyre name becomes "".
                case TelemetryValueTypes.FR_TyreName:
                    {
                        return telemetry.Car.FrontRight.TyreName ?? "";
                    }
                // Rear-left repeats the same pattern on Car.RearLeft.
                case TelemetryValueTypes.RL_TyreTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.RearLeft.TyreTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.RearLeft.TyreTempC.ToDegF().ToString();
                    }
                // Rear-left pressure, gated by TyrePressure, with the same precisions as the front
                // corners.
                case TelemetryValueTypes.RL_TyrePressure:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return "--";

                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return telemetry.Car.RearLeft.TyrePressureKPA.ToPSI(1).ToString();
                        }

                        return telemetry.Car.RearLeft.TyrePressureKPA.ToBar(2).ToString();
                    }
                // Rear-left tyre wear, ungated and taking the invert flag.
                case TelemetryValueTypes.RL_TyreWearPct:
                    {
                        return telemetry.Car.RearLeft.TyreWearPct.ToPercentString(bInvertValue);
                    }
                // Rear-left brake temperature, gated by BrakeTemp.
                case TelemetryValueTypes.RL_BrakeTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.RearLeft.BrakeTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.RearLeft.BrakeTempC.ToDegF().ToString();
                    }
                // Rear-left brake wear from BrakeDamagePct.
                case TelemetryValueTypes.RL_BrakeWearPct:
                    {
                        return telemetry.Car.RearLeft.BrakeDamagePct.ToPercentString(bInvertValue);
                    }
                // Rear-left suspension wear from SuspensionDamagePct.
                case TelemetryValueTypes.RL_SuspensionWearPct:
                    {
                        return telemetry.Car.RearLeft.SuspensionDamagePct.ToPercentString(bInvertValue);
                    }
                // Rear-left surface temperature, with the same zero test as the other corners.
                case TelemetryValueTypes.RL_TyreSurfaceTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp) || telemetry.Car.RearLeft.TyreSurfaceTempC == 0)
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.RearLeft.TyreSurfaceTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.RearLeft.TyreSurfaceTempC.ToDegF().ToString();
                    }
                // A missing rear-left tyre name becomes "".
                case TelemetryValueTypes.RL_TyreName:
                    {
                        return telemetry.Car.RearLeft.TyreName ?? "";
                    }
                // Rear-right repeats the same pattern on Car.RearRight and is the last corner.
                case TelemetryValueTypes.RR_TyreTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.RearRight.TyreTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.RearRight.TyreTempC.ToDegF().ToString();
                    }
                // Rear-right pressure, gated by TyrePressure.
                case TelemetryValueTypes.RR_TyrePressure:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return "--";

                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return telemetry.Car.RearRight.TyrePressureKPA.ToPSI(1).ToString();
                        }

                        return telemetry.Car.RearRight.TyrePressureKPA.ToBar(2).ToString();
                    }
                // Rear-right tyre wear, ungated and taking the invert flag.
                case TelemetryValueTypes.RR_TyreWearPct:
                    {
                        return telemetry.Car.RearRight.TyreWearPct.ToPercentString(bInvertValue);
                    }
                // Rear-right brake temperature, gated by BrakeTemp.
                case TelemetryValueTypes.RR_BrakeTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.RearRight.BrakeTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.RearRight.BrakeTempC.ToDegF().ToString();
                    }
                // Rear-right brake wear from BrakeDamagePct.
                case TelemetryValueTypes.RR_BrakeWearPct:
                    {
                        return telemetry.Car.RearRight.BrakeDamagePct.ToPercentString(bInvertValue);
                    }
                // Rear-right suspension wear from SuspensionDamagePct.
                case TelemetryValueTypes.RR_SuspensionWearPct:
                    {
                        return telemetry.Car.RearRight.SuspensionDamagePct.ToPercentString(bInvertValue);
                    }
                // Rear-right surface temperature, with the same zero test as the other corners.
                case TelemetryValueTypes.RR_TyreSurfaceTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp) || telemetry.Car.RearRight.TyreSurfaceTempC == 0)
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return telemetry.Car.RearRight.TyreSurfaceTempC.ToDegC().ToString();
                        }

                        return telemetry.Car.RearRight.TyreSurfaceTempC.ToDegF().ToString();
                    }
                // A missing rear-right tyre name becomes "".
                case TelemetryValueTypes.RR_TyreName:
                    {
                        return telemetry.Car.RearRight.TyreName ?? "";
                    }
                case TelemetryValueTypes.CurrentLap_LapNumber:
                    {
                        // Every CurrentLap_, LastLap_ and BestLap_ case returns "" when that lap
                        // record does not exist yet, for example before the first lap is finished.
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.LapNumber.ToString();
                    }
                case TelemetryValueTypes.CurrentLap_LapTime:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        // The lap's own Invalid flag is passed so invalid lap and sector times can
                        // be marked as invalid.
                        return lLastLapInfo.LapTime.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // The sector times pass the same lap-level Invalid flag as the lap time, so all
                // three sectors of a lap share one validity.
                case TelemetryValueTypes.CurrentLap_Sector1Time:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.Sector1Time.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // Sector 2 follows the same null check and formatting as sector 1.
                case TelemetryValueTypes.CurrentLap_Sector2Time:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.Sector2Time.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // Sector 3 follows the same null check and formatting as sector 1.
                case TelemetryValueTypes.CurrentLap_Sector3Time:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.Sector3Time.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                case TelemetryValueTypes.CurrentLap_TyreSymbol:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        // A missing tyre symbol also becomes "".
                        return lLastLapInfo.TyreSymbol?.Symbol ?? "";
                    }
                // Lap-record speeds use one decimal, like TopSpeed, and follow the speed setting.
                case TelemetryValueTypes.CurrentLap_MinSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return lLastLapInfo.MinSpeedKPH.ToMPH(1).ToString();
                        }

                        return lLastLapInfo.MinSpeedKPH.ToKPH(1).ToString();
                    }
                // The lap's average speed has the same unit mapping and precision as its minimum.
                case TelemetryValueTypes.CurrentLap_AvgSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return lLastLapInfo.AvgSpeedKPH.ToMPH(1).ToString();
                        }

                        return lLastLapInfo.AvgSpeedKPH.ToKPH(1).ToString();
                    }
                // The lap's maximum speed has the same unit mapping and precision as its minimum.
                case TelemetryValueTypes.CurrentLap_MaxSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return lLastLapInfo.MaxSpeedKPH.ToMPH(1).ToString();
                        }

                        return lLastLapInfo.MaxSpeedKPH.ToKPH(1).ToString();
                    }
                // RPM figures from the lap record are shown as plain numbers with no unit setting.
                case TelemetryValueTypes.CurrentLap_MaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.MaxRPM.ToString();
                    }
                // The maximum RPM reached in the top gear is shown as a plain number.
                case TelemetryValueTypes.CurrentLap_TopGearMaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TopGearMaxRPM.ToString();
                    }
                // The top gear is shown as a number through ToString, not through ToGearString as
                // the live gear is.
                case TelemetryValueTypes.CurrentLap_TopGear:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TopGear.ToString();
                    }
                // The full-throttle share goes through the percentage formatter with the invert
                // flag, although this type is not among those listed by IsPercentageValueType.
                case TelemetryValueTypes.CurrentLap_LapPctFullThrottle:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.LapPctFullThrottle.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.CurrentLap_FuelUsageLPerLap:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        // Lap fuel figures follow the fuel setting, showing US gallons when
                        // imperial and litres otherwise, both to two decimals.
                        if (ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial)
                        {
                            return lLastLapInfo.FuelUsageLPerLap.ToUSGallons(2).ToString();
                        }

                        return lLastLapInfo.FuelUsageLPerLap.ToLitres(2).ToString();
                    }
                // Per-minute usage follows the same fuel setting and two-decimal precision as
                // per-lap usage.
                case TelemetryValueTypes.CurrentLap_FuelUsageLPerMin:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial)
                        {
                            return lLastLapInfo.FuelUsageLPerMin.ToUSGallons(2).ToString();
                        }

                        return lLastLapInfo.FuelUsageLPerMin.ToLitres(2).ToString();
                    }
                // The LastLap_ cases repeat the CurrentLap_ ones with Player.LastLap as the
                // record, and each keeps its own null check.
                case TelemetryValueTypes.LastLap_LapNumber:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.LapNumber.ToString();
                    }
                // Lap time with the last lap's own Invalid flag.
                case TelemetryValueTypes.LastLap_LapTime:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.LapTime.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // Sector 1 of the last lap, using that lap's Invalid flag.
                case TelemetryValueTypes.LastLap_Sector1Time:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.Sector1Time.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // Sector 2 of the last lap, using that lap's Invalid flag.
                case TelemetryValueTypes.LastLap_Sector2Time:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.Sector2Time.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // Sector 3 of the last lap, using that lap's Invalid flag.
                case TelemetryValueTypes.LastLap_Sector3Time:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.Sector3Time.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // The last lap's tyre symbol, or "" when either the lap or its symbol is missing.
                case TelemetryValueTypes.LastLap_TyreSymbol:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TyreSymbol?.Symbol ?? "";
                    }
                // Last-lap minimum speed, to one decimal in the chosen unit.
                case TelemetryValueTypes.LastLap_MinSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return lLastLapInfo.MinSpeedKPH.ToMPH(1).ToString();
                        }

                        return lLastLapInfo.MinSpeedKPH.ToKPH(1).ToString();
                    }
                // Last-lap average speed, to one decimal in the chosen unit.
                case TelemetryValueTypes.LastLap_AvgSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return lLastLapInfo.AvgSpeedKPH.ToMPH(1).ToString();
                        }

                        return lLastLapInfo.AvgSpeedKPH.ToKPH(1).ToString();
                    }
                // Last-lap maximum speed, to one decimal in the chosen unit.
                case TelemetryValueTypes.LastLap_MaxSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return lLastLapInfo.MaxSpeedKPH.ToMPH(1).ToString();
                        }

                        return lLastLapInfo.MaxSpeedKPH.ToKPH(1).ToString();
                    }
                // Last-lap maximum RPM as a plain number.
                case TelemetryValueTypes.LastLap_MaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.MaxRPM.ToString();
                    }
                // Last-lap top-gear maximum RPM as a plain number.
                case TelemetryValueTypes.LastLap_TopGearMaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TopGearMaxRPM.ToString();
                    }
                // Last-lap top gear as a plain number.
                case TelemetryValueTypes.LastLap_TopGear:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TopGear.ToString();
                    }
                // Last-lap full-throttle share, taking the invert flag.
                case TelemetryValueTypes.LastLap_LapPctFullThrottle:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.LapPctFullThrottle.ToPercentString(bInvertValue);
                    }
                // Last-lap fuel per lap, in US gallons when imperial and litres otherwise.
                case TelemetryValueTypes.LastLap_FuelUsageLPerLap:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial)
                        {
                            return lLastLapInfo.FuelUsageLPerLap.ToUSGallons(2).ToString();
                        }

                        return lLastLapInfo.FuelUsageLPerLap.ToLitres(2).ToString();
                    }
                // Last-lap fuel per minute, with the same mapping.
                case TelemetryValueTypes.LastLap_FuelUsageLPerMin:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial)
                        {
                            return lLastLapInfo.FuelUsageLPerMin.ToUSGallons(2).ToString();
                        }

                        return lLastLapInfo.FuelUsageLPerMin.ToLitres(2).ToString();
                    }
                // The BestLap_ cases repeat the same fields with Player.SessionBestLap as the
                // record, the object that FastestLapTime and FastestLapNumber read.
                case TelemetryValueTypes.BestLap_LapNumber:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.LapNumber.ToString();
                    }
                // Best lap time with the best lap's own Invalid flag.
                case TelemetryValueTypes.BestLap_LapTime:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.LapTime.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // Sector 1 of the best lap, using that lap's Invalid flag.
                case TelemetryValueTypes.BestLap_Sector1Time:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.Sector1Time.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // Sector 2 of the best lap, using that lap's Invalid flag.
                case TelemetryValueTypes.BestLap_Sector2Time:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.Sector2Time.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // Sector 3 of the best lap, using that lap's Invalid flag.
                case TelemetryValueTypes.BestLap_Sector3Time:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.Sector3Time.ToLapTimeString(lLastLapInfo.Invalid);
                    }
                // The best lap's tyre symbol, or "" when either is missing.
                case TelemetryValueTypes.BestLap_TyreSymbol:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TyreSymbol?.Symbol ?? "";
                    }
                // Best-lap minimum speed, to one decimal in the chosen unit.
                case TelemetryValueTypes.BestLap_MinSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return lLastLapInfo.MinSpeedKPH.ToMPH(1).ToString();
                        }

                        return lLastLapInfo.MinSpeedKPH.ToKPH(1).ToString();
                    }
                // Best-lap average speed, to one decimal in the chosen unit.
                case TelemetryValueTypes.BestLap_AvgSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return lLastLapInfo.AvgSpeedKPH.ToMPH(1).ToString();
                        }

                        return lLastLapInfo.AvgSpeedKPH.ToKPH(1).ToString();
                    }
                // Best-lap maximum speed, to one decimal in the chosen unit.
                case TelemetryValueTypes.BestLap_MaxSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return lLastLapInfo.MaxSpeedKPH.ToMPH(1).ToString();
                        }

                        return lLastLapInfo.MaxSpeedKPH.ToKPH(1).ToString();
                    }
                // Best-lap maximum RPM as a plain number.
                case TelemetryValueTypes.BestLap_MaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.MaxRPM.ToString();
                    }
                // Best-lap top-gear maximum RPM as a plain number.
                case TelemetryValueTypes.BestLap_TopGearMaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TopGearMaxRPM.ToString();
                    }
                // Best-lap top gear as a plain number.
                case TelemetryValueTypes.BestLap_TopGear:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TopGear.ToString();
                    }
                // Best-lap full-throttle share, taking the invert flag.
                case TelemetryValueTypes.BestLap_LapPctFullThrottle:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.LapPctFullThrottle.ToPercentString(bInvertValue);
                    }
                // Best-lap fuel per lap, in US gallons when imperial and litres otherwise.
                case TelemetryValueTypes.BestLap_FuelUsageLPerLap:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial)
                        {
                            return lLastLapInfo.FuelUsageLPerLap.ToUSGallons(2).ToString();
                        }

                        return lLastLapInfo.FuelUsageLPerLap.ToLitres(2).ToString();
                    }
                // Best-lap fuel per minute, with the same mapping.
                case TelemetryValueTypes.BestLap_FuelUsageLPerMin:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        if (ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial)
                        {
                            return lLastLapInfo.FuelUsageLPerMin.ToUSGallons(2).ToString();
                        }

                        return lLastLapInfo.FuelUsageLPerMin.ToLitres(2).ToString();
                    }
                default:
                    // Value types this method does not handle return an empty string.
                    return String.Empty;
            }
        }

        /// <summary>
        /// Text for one value taken from a stored CarMetric sample instead of the live frame. It
        /// only covers the types listed in HasCarMetrics, and everything else falls through to "".
        /// A null sample gives "". The capabilities must be passed in because a CarMetric sample
        /// carries none.
        /// </summary>
        public static string GetValueText_CarMetric(CarMetric metric, TelemetryValueTypes valueType, GameCapabilities gameCapabilities, Boolean bInvertValue = false)
        {
            // The null test runs once before the switch, so no case below needs a guard of its own
            // for the sample itself.
            if(metric == null)
                return String.Empty;

            switch (valueType)
            {
                // Speed, RPM and Gear mirror the live cases but read the sample's own fields, with
                // the same rounding.
                case TelemetryValueTypes.Speed:
                    {
                        if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                        {
                            return metric.SpeedKPH.ToMPH(0).ToString();
                        }

                        return metric.SpeedKPH.ToKPH(0).ToString();
                    }
                case TelemetryValueTypes.RPM:
                    {
                        return metric.RPM.ToString();
                    }
                case TelemetryValueTypes.Gear:
                    {
                        return metric.Gear.ToGearString();
                    }
                // The percentage cases here take the invert flag exactly as the live method does.
                case TelemetryValueTypes.SteeringAnglePct:
                    {
                        return metric.SteeringPct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.ThrottlePct:
                    {
                        return metric.ThrottlePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.BrakePct:
                    {
                        return metric.BrakePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.ClutchPct:
                    {
                        return metric.ClutchPct.ToPercentString(bInvertValue);
                    }
                // Water and oil temperature have no capability gate here either, matching the live
                // method.
                case TelemetryValueTypes.WaterTemp:
                    {
                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.WaterTempC.ToDegC().ToString();
                        }

                        return metric.WaterTempC.ToDegF().ToString();
                    }
                // The pressure mapping matches the live WaterPressure case: whole PSI or bar to
                // two decimals.
                case TelemetryValueTypes.WaterPressure:
                    {
                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return metric.WaterPressureKPA.ToPSI(0).ToString();
                        }

                        return metric.WaterPressureKPA.ToBar(2).ToString();
                    }
                // Oil temperature from the sample, Celsius unless the setting is imperial.
                case TelemetryValueTypes.OilTemp:
                    {
                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.OilTempC.ToDegC().ToString();
                        }

                        return metric.OilTempC.ToDegF().ToString();
                    }
                // Oil pressure with the same mapping as water pressure.
                case TelemetryValueTypes.OilPressure:
                    {
                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return metric.OilPressureKPA.ToPSI(0).ToString();
                        }

                        return metric.OilPressureKPA.ToBar(2).ToString();
                    }
                case TelemetryValueTypes.FuelLevel:
                    {
                        // This uses the same 99.95 threshold as the live FuelLevel case, so a
                        // sample and the live value format identically.
                        if (metric.FuelLevel < 99.95m)
                            return metric.FuelLevel.ToLitres(1).ToString();

                        return metric.FuelLevel.ToLitres(0).ToString();
                    }
                // Fuel percentage from the sample, taking the invert flag.
                case TelemetryValueTypes.FuelLevelPct:
                    {
                        return metric.FuelLevelPct.ToPercentString(bInvertValue);
                    }
                // As in the live case, an Unknown mix shows blank.
                case TelemetryValueTypes.FuelMix:
                    {
                        if (metric.FuelMix == FuelMix.Unknown)
                            return "";

                        return metric.FuelMix.ToString();
                    }
                // Fuel pressure with the same mapping as the other pressures.
                case TelemetryValueTypes.FuelPressure:
                    {
                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return metric.FuelPressureKPA.ToPSI(0).ToString();
                        }

                        return metric.FuelPressureKPA.ToBar(2).ToString();
                    }
                // Horsepower and torque are truncated to ints, as in the live cases.
                case TelemetryValueTypes.Horsepower:
                    {
                        return ((int)metric.HorsePower).ToString();
                    }
                case TelemetryValueTypes.Torque:
                    {
                        return ((int)metric.TorqueNM).ToString();
                    }
                // The odometer is rounded to one decimal in kilometres.
                case TelemetryValueTypes.Odometer:
                    {
                        return Math.Round(metric.OdometerKM, 1).ToString();
                    }
                // Damage percentages from the sample take the invert flag.
                case TelemetryValueTypes.DamageAeroPct:
                    {
                        return metric.DamageAeroPct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.DamageEnginePct:
                    {
                        return metric.DamageEnginePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.DamageTransmissionPct:
                    {
                        return metric.DamageTransmissionPct.ToPercentString(bInvertValue);
                    }
                // The corner gates use the gameCapabilities argument in place of the live frame's
                // capabilities, with the same flags per field.
                case TelemetryValueTypes.FL_TyreTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.FrontLeft.TyreTempC.ToDegC().ToString();
                        }

                        return metric.FrontLeft.TyreTempC.ToDegF().ToString();
                    }
                // Pressure uses one decimal of PSI or two of bar, the same as the live tyre
                // pressures.
                case TelemetryValueTypes.FL_TyrePressure:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return "--";

                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return metric.FrontLeft.TyrePressureKPA.ToPSI(1).ToString();
                        }

                        return metric.FrontLeft.TyrePressureKPA.ToBar(2).ToString();
                    }
                // Wear is ungated, as in the live method.
                case TelemetryValueTypes.FL_TyreWearPct:
                    {
                        return metric.FrontLeft.TyreWearPct.ToPercentString(bInvertValue);
                    }
                // Brake temperature is gated by BrakeTemp.
                case TelemetryValueTypes.FL_BrakeTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.FrontLeft.BrakeTempC.ToDegC().ToString();
                        }

                        return metric.FrontLeft.BrakeTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.FL_BrakeWearPct:
                    {
                        return metric.FrontLeft.BrakeDamagePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.FL_SuspensionWearPct:
                    {
                        return metric.FrontLeft.SuspensionDamagePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.FL_TyreSurfaceTemp:
                    {
                        // As in the live case, a zero surface temperature counts as not reported.
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp) || metric.FrontLeft.TyreSurfaceTempC == 0)
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.FrontLeft.TyreSurfaceTempC.ToDegC().ToString();
                        }

                        return metric.FrontLeft.TyreSurfaceTempC.ToDegF().ToString();
                    }
                // Front-right from the sample, with the same gates and precisions as front-left.
                case TelemetryValueTypes.FR_TyreTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.FrontRight.TyreTempC.ToDegC().ToString();
                        }

                        return metric.FrontRight.TyreTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.FR_TyrePressure:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return "--";

                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return metric.FrontRight.TyrePressureKPA.ToPSI(1).ToString();
                        }

                        return metric.FrontRight.TyrePressureKPA.ToBar(2).ToString();
                    }
                case TelemetryValueTypes.FR_TyreWearPct:
                    {
                        return metric.FrontRight.TyreWearPct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.FR_BrakeTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.FrontRight.BrakeTempC.ToDegC().ToString();
                        }

                        return metric.FrontRight.BrakeTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.FR_BrakeWearPct:
                    {
                        return metric.FrontRight.BrakeDamagePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.FR_SuspensionWearPct:
                    {
                        return metric.FrontRight.SuspensionDamagePct.ToPercentString(bInvertValue);
                    }
                // The zero surface temperature test applies on this corner too.
                case TelemetryValueTypes.FR_TyreSurfaceTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp) || metric.FrontRight.TyreSurfaceTempC == 0)
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.FrontRight.TyreSurfaceTempC.ToDegC().ToString();
                        }

                        return metric.FrontRight.TyreSurfaceTempC.ToDegF().ToString();
                    }
                // Rear-left from the sample, with the same pattern.
                case TelemetryValueTypes.RL_TyreTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.RearLeft.TyreTempC.ToDegC().ToString();
                        }

                        return metric.RearLeft.TyreTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.RL_TyrePressure:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return "--";

                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return metric.RearLeft.TyrePressureKPA.ToPSI(1).ToString();
                        }

                        return metric.RearLeft.TyrePressureKPA.ToBar(2).ToString();
                    }
                case TelemetryValueTypes.RL_TyreWearPct:
                    {
                        return metric.RearLeft.TyreWearPct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.RL_BrakeTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.RearLeft.BrakeTempC.ToDegC().ToString();
                        }

                        return metric.RearLeft.BrakeTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.RL_BrakeWearPct:
                    {
                        return metric.RearLeft.BrakeDamagePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.RL_SuspensionWearPct:
                    {
                        return metric.RearLeft.SuspensionDamagePct.ToPercentString(bInvertValue);
                    }
                // The zero test also applies to the rear-left surface temperature.
                case TelemetryValueTypes.RL_TyreSurfaceTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp) || metric.RearLeft.TyreSurfaceTempC == 0)
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.RearLeft.TyreSurfaceTempC.ToDegC().ToString();
                        }

                        return metric.RearLeft.TyreSurfaceTempC.ToDegF().ToString();
                    }
                // Rear-right from the sample, with the same pattern.
                case TelemetryValueTypes.RR_TyreTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.RearRight.TyreTempC.ToDegC().ToString();
                        }

                        return metric.RearRight.TyreTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.RR_TyrePressure:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return "--";

                        if (ComponentFactory.UOM_Pressure == SyreBex.Enums.UOM_Method_Pressure.Imperial)
                        {
                            return metric.RearRight.TyrePressureKPA.ToPSI(1).ToString();
                        }

                        return metric.RearRight.TyrePressureKPA.ToBar(2).ToString();
                    }
                case TelemetryValueTypes.RR_TyreWearPct:
                    {
                        return metric.RearRight.TyreWearPct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.RR_BrakeTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.RearRight.BrakeTempC.ToDegC().ToString();
                        }

                        return metric.RearRight.BrakeTempC.ToDegF().ToString();
                    }
                case TelemetryValueTypes.RR_BrakeWearPct:
                    {
                        return metric.RearRight.BrakeDamagePct.ToPercentString(bInvertValue);
                    }
                case TelemetryValueTypes.RR_SuspensionWearPct:
                    {
                        return metric.RearRight.SuspensionDamagePct.ToPercentString(bInvertValue);
                    }
                // The zero test also applies to the rear-right surface temperature.
                case TelemetryValueTypes.RR_TyreSurfaceTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp) || metric.RearRight.TyreSurfaceTempC == 0)
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.RearRight.TyreSurfaceTempC.ToDegC().ToString();
                        }

                        return metric.RearRight.TyreSurfaceTempC.ToDegF().ToString();
                    }
                default:
                    // Any type outside the sample's set, including lap, session and name types,
                    // gives an empty string.
                    return String.Empty;
            }
        }


        /// <summary>
        /// Text for the ambient and track temperatures from a stored session sample. Those are the
        /// only types covered, matching HasSessionInfoMetrics, and any other type gives "".
        /// </summary>
        public static string GetValueText_SessionInfoMetric(SessionInfoMetric metric, TelemetryValueTypes valueType, GameCapabilities gameCapabilities, Boolean bInvertValue = false)
        {
            // A null sample returns before the switch, so the capability argument is not consulted
            // at all.
            if (metric == null)
                return String.Empty;

            switch (valueType)
            {
                // The same capability gate and unit mapping as the live AmbientTemp case, read
                // from the sample's field.
                case TelemetryValueTypes.AmbientTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.Temperatures))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.AmbientTempC.ToDegC().ToString();
                        }

                        return metric.AmbientTempC.ToDegF().ToString();
                    }
                // The same mapping for track temperature, read from the sample's field.
                case TelemetryValueTypes.TrackTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.Temperatures))
                            return "--";

                        if (ComponentFactory.UOM_Temperature != SyreBex.Enums.UOM_Method_Temperature.Imperial)
                        {
                            return metric.TrackTempC.ToDegC().ToString();
                        }

                        return metric.TrackTempC.ToDegF().ToString();
                    }
                default:
                    // Any other type gives an empty string, as in the other sample methods.
                    return String.Empty;
            }
        }

        /// <summary>
        /// Raw value for one type, for use by gauges and charts. The result type changes from case
        /// to case and may be decimal, int, ushort, byte, sbyte or string. Callers should go
        /// through RawToDecimal, which returns null for the string cases. Units and rounding match
        /// the text method.
        /// </summary>
        public static Object GetRawValue_Current(Telemetry telemetry, TelemetryValueTypes valueType, Boolean bInvertValue = false)
        {
            // Each case returns the number without ToString, so a gauge gets the value with the
            // same rounding arguments as the text method, boxed as the type that expression
            // produces.
            switch (valueType)
            {
                // The ternary tests for Imperial, so every other speed setting gives kilometres
                // per hour.
                case TelemetryValueTypes.Speed:
                    {
                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            telemetry.Car.SpeedKPH.ToMPH(0) : 
                            telemetry.Car.SpeedKPH.ToKPH(0);
                    }
                case TelemetryValueTypes.RPM:
                    {
                        return telemetry.Car.RPM;
                    }
                // The gear is boxed as its field stands, without ToGearString, so a gauge sees the
                // number and not its text form.
                case TelemetryValueTypes.Gear:
                    {
                        return telemetry.Car.Gear;
                    }
                // The suggested gear is returned even when it equals the current gear; the next
                // case hides that.
                case TelemetryValueTypes.SuggestedGear:
                    {
                        return telemetry.Car.SuggestedGear;
                    }
                case TelemetryValueTypes.SuggestedGearWhenDifferent:
                    {
                        // Returns zero when there is no positive suggestion or it equals the
                        // current gear. The zero is cast to sbyte to match the type of the gear
                        // values, so consumers see one type. Unlike the text method, this also
                        // hides a suggestion of zero or less.
                        if (telemetry.Car.SuggestedGear <= 0 || telemetry.Car.SuggestedGear == telemetry.Car.Gear)
                            return (sbyte)0;

                        return telemetry.Car.SuggestedGear;
                    }
                // The position is returned as a number, for gauges or comparisons.
                case TelemetryValueTypes.Position:
                    {
                        return telemetry.Player.CurrentPosition;
                    }
                // Ordinal and XOfY have no numeric form. The ordinal returns the bare position,
                // and the X-of-Y cases return the same strings as the text method.
                case TelemetryValueTypes.PositionOrdinal:
                    {
                        return telemetry.Player.CurrentPosition;
                    }
                // Returned as a string, so RawToDecimal gives null and a gauge receives no number
                // for it.
                case TelemetryValueTypes.PositionXOfY:
                    {
                        if (telemetry.SessionInfo.SessionNumPlayers > 1)
                            return $"{telemetry.Player.CurrentPosition} / {telemetry.SessionInfo.SessionNumPlayers}";

                        return telemetry.Player.CurrentPosition.ToString();
                    }
                // The lap number is returned unformatted.
                case TelemetryValueTypes.LapNumber:
                    {
                        return telemetry.Player.CurrentLapNum;
                    }
                // LapsCompleted is returned as its field type.
                case TelemetryValueTypes.LapsCompleted:
                    {
                        return telemetry.Player.LapsCompleted;
                    }
                // Returned as a string like PositionXOfY, so RawToDecimal gives null for it.
                case TelemetryValueTypes.LapXOfY:
                    {
                        if (telemetry.SessionInfo.SessionNumLaps > 0)
                            return $"{telemetry.Player.CurrentLapNum} / {telemetry.SessionInfo.SessionNumLaps}";

                        return telemetry.Player.CurrentLapNum.ToString();
                    }
                // The unformatted number that ToLapTimeString turns into text in the text method.
                case TelemetryValueTypes.LapTime:
                    {
                        return telemetry.Player.CurrentLapTime;
                    }
                // The last lap's time, read from Player.LastLap.
                case TelemetryValueTypes.LastLapTime:
                    {
                        return telemetry.Player.LastLap.LapTime;
                    }
                // The session-best lap's time, read from the same record as the BestLap_ cases.
                case TelemetryValueTypes.FastestLapTime:
                    {
                        return telemetry.Player.SessionBestLap.LapTime;
                    }
                // The lap number of that same best-lap record.
                case TelemetryValueTypes.FastestLapNumber:
                    {
                        return telemetry.Player.SessionBestLap.LapNumber;
                    }
                case TelemetryValueTypes.DriverAheadDelta:
                    {
                        if (telemetry.Player.DeltaDriverAheadLaps < 0)
                        {
                            // This keeps the sign used in the text form. A car ahead returns minus
                            // the number of laps or minus the time gap, and having no gap returns
                            // 0.
                            return -Math.Abs(telemetry.Player.DeltaDriverAheadLaps);
                        }

                        if (telemetry.Player.DeltaDriverAhead > 0)
                            return -telemetry.Player.DeltaDriverAhead;

                        // A boxed decimal zero is returned when no gap applies.
                        return 0m;
                    }
                // Driver names are strings, so RawToDecimal gives null for them.
                case TelemetryValueTypes.DriverAheadName:
                    {
                        return telemetry.Player.DriverAheadName;
                    }
                case TelemetryValueTypes.DriverBehindDelta:
                    {
                        if (telemetry.Player.DeltaDriverBehindLaps > 0)
                        {
                            // A car behind returns a positive number of laps or a positive time
                            // gap, mirroring DriverAheadDelta.
                            return Math.Abs(telemetry.Player.DeltaDriverBehindLaps);
                        }

                        if (telemetry.Player.DeltaDriverBehind < 0)
                            return -telemetry.Player.DeltaDriverBehind;

                        // A boxed decimal zero for the no-gap case, as in DriverAheadDelta.
                        return 0m;
                    }
                case TelemetryValueTypes.DriverBehindName:
                    {
                        return telemetry.Player.DriverBehindName;
                    }
                // The reference delta is returned as is, with no sign change.
                case TelemetryValueTypes.ReferenceLapDelta:
                    {
                        return telemetry.Player.ReferenceDeltaTime;
                    }
                case TelemetryValueTypes.LapProgressPct:
                    {
                        // The progress value is given by ToPercentValue without an int cast,
                        // unlike the other percentages below. The fallback is an int 0.
                        if (telemetry.Player != null)
                            return telemetry.Player.LapProgressPct.ToPercentValue(bInvertValue);

                        return 0;
                    }
                // Session names are strings, so RawToDecimal gives null for them.
                case TelemetryValueTypes.SessionName:
                    {
                        return telemetry.SessionInfo.SessionType.ToString().ToUpperInvariant(); 
                    }
                case TelemetryValueTypes.SessionNameShort:
                    {
                        return telemetry.SessionInfo.SessionType.ToString().ToUpperInvariant().Substring(0, 4);
                    }
                // Time remaining is returned in its raw unit, which the text method formats with
                // ToSessionTimeString.
                case TelemetryValueTypes.SessionTimeRemaining:
                    {
                        return telemetry.SessionInfo.SessionTimeRemaining;
                    }
                // Elapsed time is returned in its raw unit as well.
                case TelemetryValueTypes.SessionTimeElapsed:
                    {
                        return telemetry.SessionInfo.ElapsedSessionTime;
                    }
                // The lap total is returned unguarded, so a session with no lap limit returns its
                // zero or negative value.
                case TelemetryValueTypes.SessionNumLaps:
                    {
                        return telemetry.SessionInfo.SessionNumLaps;
                    }
                // The player count is returned unguarded.
                case TelemetryValueTypes.SessionNumPlayers:
                    {
                        return telemetry.SessionInfo.SessionNumPlayers;
                    }
                case TelemetryValueTypes.SessionLapsRemaining:
                    {
                        if (telemetry.SessionInfo.SessionNumLaps > 0)
                            return telemetry.SessionInfo.SessionNumLaps - telemetry.Player.LapsCompleted;

                        // This returns 0 for sessions that are not lap-limited, where the text
                        // method shows "--".
                        return 0;
                    }
                // The same odometer spread as the text case, returned without formatting.
                case TelemetryValueTypes.SessionDistanceTravelled:
                    {
                        var lDistanceTravelled = (telemetry.Car.Maximums.OdometerKM - telemetry.Car.Minimums.OdometerKM) * 1000;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? lDistanceTravelled.ToMi(1) : lDistanceTravelled.ToKm(1);
                    }
                case TelemetryValueTypes.SessionProgress:
                    {
                        // Session progress has no single number, so the same text as the display
                        // method is returned.
                        if (telemetry.SessionInfo.IsTimeBasedSession)
                            return telemetry.SessionInfo.SessionTimeRemaining.ToSessionTimeString();

                        if (telemetry.SessionInfo.SessionNumLaps > 0)
                            return $"{telemetry.Player.CurrentLapNum} / {telemetry.SessionInfo.SessionNumLaps}";

                        return telemetry.Player.CurrentLapNum.ToString();
                    }
                // The car and track name cases return the same strings as the text method, so they
                // give no number through RawToDecimal.
                case TelemetryValueTypes.FullCarName:
                    {
                        return telemetry.Car.CarName + (String.IsNullOrEmpty(telemetry.Car.ClassShortName) ? String.Empty : " " + telemetry.Car.ClassShortName);
                    }
                case TelemetryValueTypes.CarName:
                    {
                        return telemetry.Car.CarName;
                    }
                case TelemetryValueTypes.CarClass:
                    {
                        return telemetry.Car.ClassName;
                    }
                case TelemetryValueTypes.CarClassShort:
                    {
                        return telemetry.Car.ClassShortName;
                    }
                case TelemetryValueTypes.FullTrackName:
                    {
                        return telemetry.Track.TrackName + (String.IsNullOrEmpty(telemetry.Track.VariationName) ? String.Empty : " " + telemetry.Track.VariationName) +
                                " " + (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? telemetry.Track.TrackLength.ToMi(1) : telemetry.Track.TrackLength.ToKm(1)) + " " + ComponentFactory.UOM_DistanceString;
                    }
                case TelemetryValueTypes.TrackName:
                    {
                        return telemetry.Track.TrackName;
                    }
                case TelemetryValueTypes.TrackVariation:
                    {
                        return telemetry.Track.VariationName;
                    }
                // The same unit mapping as the text TrackLength, written as a ternary.
                case TelemetryValueTypes.TrackLength:
                    {
                        return (ComponentFactory.UOM_Speed != SyreBex.Enums.UOM_Method_Speed.Imperial ? telemetry.Track.TrackLength.ToKm(1) : telemetry.Track.TrackLength.ToMi(1)); 
                    }
                case TelemetryValueTypes.SteeringAnglePct:
                    {
                        // Percentages are truncated to whole ints for gauges. For example, 73.9 %
                        // becomes 73.
                        return ((int)telemetry.Car.SteeringPct.ToPercentValue(bInvertValue));
                    }
                // Throttle, brake and clutch are truncated to whole ints in the same way as
                // steering.
                case TelemetryValueTypes.ThrottlePct:
                    {
                        return ((int)telemetry.Car.ThrottlePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.BrakePct:
                    {
                        return ((int)telemetry.Car.BrakePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.ClutchPct:
                    {
                        return ((int)telemetry.Car.ClutchPct.ToPercentValue(bInvertValue));
                    }

                case TelemetryValueTypes.AmbientTemp:
                    {
                        // Missing capabilities give 0m here instead of "--", so a gauge reads
                        // zero.
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.Temperatures))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.SessionInfo.AmbientTempC.ToDegF() : 
                            telemetry.SessionInfo.AmbientTempC.ToDegC();
                    }
                case TelemetryValueTypes.TrackTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.Temperatures))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.SessionInfo.TrackTempC.ToDegF() : 
                            telemetry.SessionInfo.TrackTempC.ToDegC();
                    }
                // Water temperature has no capability gate here either; the ternary tests Imperial
                // directly where the text tests not-Imperial, and both reach the same result.
                case TelemetryValueTypes.WaterTemp:
                    {
                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.WaterTempC.ToDegF() : 
                            telemetry.Car.WaterTempC.ToDegC();
                    }
                case TelemetryValueTypes.WaterPressure:
                    {
                        // The branch order matches the text method, so raw and text values for a
                        // pressure always agree.
                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            telemetry.Car.WaterPressureKPA.ToBar(2) : 
                            telemetry.Car.WaterPressureKPA.ToPSI(0);
                    }
                // Oil temperature with the same mapping as water temperature.
                case TelemetryValueTypes.OilTemp:
                    {
                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.OilTempC.ToDegF() : 
                            telemetry.Car.OilTempC.ToDegC();
                    }
                // Oil pressure with the same mapping as water pressure.
                case TelemetryValueTypes.OilPressure:
                    {
                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            telemetry.Car.OilPressureKPA.ToBar(2) : 
                            telemetry.Car.OilPressureKPA.ToPSI(0);
                    }
                case TelemetryValueTypes.FuelLevel:
                    {
                        // This uses the same threshold as the text form, written as the opposite
                        // comparison.
                        return telemetry.Car.FuelLevel >= 99.95m ? telemetry.Car.FuelLevel.ToLitres(0) : telemetry.Car.FuelLevel.ToLitres(1);
                    }
                // The fuel percentage is truncated to a whole int like the other percentages.
                case TelemetryValueTypes.FuelLevelPct:
                    {
                        return ((int)telemetry.Car.FuelLevelPct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.FuelMix:
                    {
                        // The fuel mix is given as its enum number, so Unknown comes out as the
                        // number of that member and not as blank.
                        return (int)telemetry.Car.FuelMix;
                    }
                // Fuel pressure with the same mapping as the other pressures.
                case TelemetryValueTypes.FuelPressure:
                    {
                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            telemetry.Car.FuelPressureKPA.ToBar(2) : 
                            telemetry.Car.FuelPressureKPA.ToPSI(0);
                    }
                case TelemetryValueTypes.FuelUseLapAvg:
                    {
                        // Missing consumption data gives 0m, and the fuel divisions below are
                        // guarded by the same checks.
                        if (telemetry.Player.FuelUseLPerLapAvg <= 0)
                            return 0m; 

                        return telemetry.Player.FuelUseLPerLapAvg.ToLitres(2);
                    }
                // The last-lap usage, with the same guard returning 0m.
                case TelemetryValueTypes.FuelUseLapLast:
                    {
                        if (telemetry.Player.FuelUseLPerLapLast <= 0)
                            return 0m;

                        return telemetry.Player.FuelUseLPerLapLast.ToLitres(2);
                    }
                // The per-minute average, with the same guard.
                case TelemetryValueTypes.FuelUseMinAvg:
                    {
                        if (telemetry.Player.FuelUseLPerMinAvg <= 0)
                            return 0m;

                        return telemetry.Player.FuelUseLPerMinAvg.ToLitres(2);
                    }
                // The last per-minute figure, with the same guard.
                case TelemetryValueTypes.FuelUseMinLast:
                    {
                        if (telemetry.Player.FuelUseLPerMinLast <= 0)
                            return 0m;

                        return telemetry.Player.FuelUseLPerMinLast.ToLitres(2);
                    }
                case TelemetryValueTypes.FuelLapsToEmptyAvg:
                    {
                        if (telemetry.Player.FuelUseLPerLapAvg <= 0)
                            return 0m;

                        // Rounded to one decimal like the text, with midpoints going to the even
                        // neighbour.
                        return Math.Round((telemetry.Car.FuelLevel / telemetry.Player.FuelUseLPerLapAvg), 1);
                    }
                case TelemetryValueTypes.FuelLapsToEmptyLast:
                    {
                        if (telemetry.Player.FuelUseLPerLapLast <= 0)
                            return 0m;

                        // The same division for the last-lap usage.
                        return Math.Round((telemetry.Car.FuelLevel / telemetry.Player.FuelUseLPerLapLast), 1);
                    }
                case TelemetryValueTypes.FuelMinsToEmptyAvg:
                    {
                        if (telemetry.Player.FuelUseLPerMinAvg <= 0)
                            return 0m;

                        // This returns seconds as a decimal and is not rounded, unlike the
                        // laps-to-empty values.
                        return ((telemetry.Car.FuelLevel / telemetry.Player.FuelUseLPerMinAvg) * 60);
                    }
                case TelemetryValueTypes.FuelMinsToEmptyLast:
                    {
                        if (telemetry.Player.FuelUseLPerMinLast <= 0)
                            return 0m;

                        // Seconds to empty from the last per-minute figure, unrounded.
                        return ((telemetry.Car.FuelLevel / telemetry.Player.FuelUseLPerMinLast) * 60);
                    }
                case TelemetryValueTypes.FuelTargetUsageToFinish:
                    {
                        // These zeros are int and the computed results are decimal, so callers
                        // must not rely on one boxed type.
                        if (telemetry.Car.FuelLevel <= 0)
                            return 0;

                        // The time-based branch is tested first, as in the text method.
                        if (telemetry.SessionInfo.IsTimeBasedSession)
                        {
                            if (telemetry.SessionInfo.SessionTimeRemaining <= 0)
                                return 0;

                            // The same rate as the text method, returned without the " L / Min"
                            // label.
                            return (telemetry.Car.FuelLevel / (telemetry.SessionInfo.SessionTimeRemaining / 60)).ToLitres(2);
                        }
                        else
                        {
                            // This is the same laps-remaining formula as the text method. For
                            // example, 20 - (12 + 50/100) = 7.5.
                            decimal lLapsRemaining = telemetry.SessionInfo.SessionNumLaps <= 0 ? 0 : ((decimal)telemetry.SessionInfo.SessionNumLaps) - ((decimal)telemetry.Player.LapsCompleted + (telemetry.Player.LapProgressPct / 100));

                            if (lLapsRemaining <= 0)
                                return 0;

                            // Litres per lap to two decimals, without the " L / Lap" label.
                            return (telemetry.Car.FuelLevel / lLapsRemaining).ToLitres(2);
                        }
                    }
                // Horsepower truncated to an int, as in the text case.
                case TelemetryValueTypes.Horsepower:
                    {
                        return ((int)telemetry.Car.HorsePower);
                    }
                case TelemetryValueTypes.Torque:
                    {
                        return ((int)telemetry.Car.TorqueNM);
                    }
                // The odometer is rounded to one decimal in kilometres.
                case TelemetryValueTypes.Odometer:
                    {
                        return Math.Round(telemetry.Car.OdometerKM, 1);
                    }
                // The gear-change count is passed through.
                case TelemetryValueTypes.GearChanges:
                    {
                        return telemetry.Car.NumGearChanges;
                    }
                // Top speed to one decimal in the chosen unit.
                case TelemetryValueTypes.TopSpeed:
                    {
                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            telemetry.Car.TopSpeedKPH.ToMPH(1) : 
                            telemetry.Car.TopSpeedKPH.ToKPH(1);
                    }
                case TelemetryValueTypes.PitLaneSpeedLimitKPH:
                    {
                        // This returns the raw limit in km/h, with no unit conversion and no check
                        // for zero.
                        return telemetry.SessionInfo.PitLaneSpeedLimitKPH;
                    }
                // The pit values pass through without the greater-than-zero test used by the text
                // cases, so zero or less reaches the caller as a number.
                case TelemetryValueTypes.PitstopRejoinPosition:
                    {
                        return telemetry.SessionInfo.PitstopRejoinPosition;
                    }
                // The ordinal type returns the bare rejoin position, since an ordinal has no
                // numeric form.
                case TelemetryValueTypes.PitstopRejoinPositionOrdinal:
                    {
                        return telemetry.SessionInfo.PitstopRejoinPosition;
                    }
                // The ideal pit lap is returned as is.
                case TelemetryValueTypes.PitstopWindowIdealLap:
                    {
                        return telemetry.SessionInfo.PitstopWindowIdealLap;
                    }
                // The latest pit lap is returned as is.
                case TelemetryValueTypes.PitstopWindowLatestLap:
                    {
                        return telemetry.SessionInfo.PitstopWindowLatestLap;
                    }
                // Tyre age is returned as is.
                case TelemetryValueTypes.TyreAgeSinceLastPitstop:
                    {
                        return telemetry.Player.TyreAge;
                    }
                // Damage percentages are truncated to whole ints.
                case TelemetryValueTypes.DamageAeroPct:
                    {
                        return ((int)telemetry.Car.DamageAeroPct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.DamageEnginePct:
                    {
                        return ((int)telemetry.Car.DamageEnginePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.DamageTransmissionPct:
                    {
                        return ((int)telemetry.Car.DamageTransmissionPct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.UOM_Fuel:
                    {
                        // The unit labels are returned as strings, so RawToDecimal gives null for
                        // them.
                        return ComponentFactory.UOM_FuelString.ToString();
                    }
                // The pressure label as a string.
                case TelemetryValueTypes.UOM_Pressure:
                    {
                        return ComponentFactory.UOM_PressureString.ToString();
                    }
                // The speed label as a string.
                case TelemetryValueTypes.UOM_Speed:
                    {
                        return ComponentFactory.UOM_SpeedString.ToString();
                    }
                // The temperature label as a string.
                case TelemetryValueTypes.UOM_Temperature:
                    {
                        return ComponentFactory.UOM_TemperatureString.ToString();
                    }
                // Corner temperatures give 0m when the capability is missing, where the text gives
                // "--", and the same shape repeats for all four corners.
                case TelemetryValueTypes.FL_TyreTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.FrontLeft.TyreTempC.ToDegF() : 
                            telemetry.Car.FrontLeft.TyreTempC.ToDegC();
                    }
                // Pressures use one decimal of PSI or two of bar, matching the text tyre
                // pressures.
                case TelemetryValueTypes.FL_TyrePressure:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return 0m;

                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            telemetry.Car.FrontLeft.TyrePressureKPA.ToBar(2) : 
                            telemetry.Car.FrontLeft.TyrePressureKPA.ToPSI(1);
                    }
                // Wear percentages are truncated to whole ints and have no capability gate.
                case TelemetryValueTypes.FL_TyreWearPct:
                    {
                        return ((int)telemetry.Car.FrontLeft.TyreWearPct.ToPercentValue(bInvertValue));
                    }
                // Brake temperature is gated by BrakeTemp and gives 0m without it.
                case TelemetryValueTypes.FL_BrakeTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.FrontLeft.BrakeTempC.ToDegF() : 
                            telemetry.Car.FrontLeft.BrakeTempC.ToDegC();
                    }
                // Brake wear is truncated to a whole int.
                case TelemetryValueTypes.FL_BrakeWearPct:
                    {
                        return ((int)telemetry.Car.FrontLeft.BrakeDamagePct.ToPercentValue(bInvertValue));
                    }
                // Suspension wear is truncated to a whole int.
                case TelemetryValueTypes.FL_SuspensionWearPct:
                    {
                        return ((int)telemetry.Car.FrontLeft.SuspensionDamagePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.FL_TyreSurfaceTemp:
                    {
                        // Unlike the text form, a zero surface temperature is passed through as a
                        // number.
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.FrontLeft.TyreSurfaceTempC.ToDegF() : 
                            telemetry.Car.FrontLeft.TyreSurfaceTempC.ToDegC();
                    }
                // Tyre names are strings, so RawToDecimal gives null for them.
                case TelemetryValueTypes.FL_TyreName:
                    {
                        return telemetry.Car.FrontLeft.TyreName ?? "";
                    }
                // Front-right repeats the front-left raw pattern on Car.FrontRight.
                case TelemetryValueTypes.FR_TyreTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.FrontRight.TyreTempC.ToDegF() : 
                            telemetry.Car.FrontRight.TyreTempC.ToDegC();
                    }
                // Front-right pressure, gated by TyrePressure.
                case TelemetryValueTypes.FR_TyrePressure:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return 0m;

                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            telemetry.Car.FrontRight.TyrePressureKPA.ToBar(2) : 
                            telemetry.Car.FrontRight.TyrePressureKPA.ToPSI(1);
                    }
                // Front-right tyre wear as a whole int.
                case TelemetryValueTypes.FR_TyreWearPct:
                    {
                        return ((int)telemetry.Car.FrontRight.TyreWearPct.ToPercentValue(bInvertValue));
                    }
                // Front-right brake temperature, gated by BrakeTemp.
                case TelemetryValueTypes.FR_BrakeTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.FrontRight.BrakeTempC.ToDegF() : 
                            telemetry.Car.FrontRight.BrakeTempC.ToDegC();
                    }
                // Front-right brake wear as a whole int.
                case TelemetryValueTypes.FR_BrakeWearPct:
                    {
                        return ((int)telemetry.Car.FrontRight.BrakeDamagePct.ToPercentValue(bInvertValue));
                    }
                // Front-right suspension wear as a whole int.
                case TelemetryValueTypes.FR_SuspensionWearPct:
                    {
                        return ((int)telemetry.Car.FrontRight.SuspensionDamagePct.ToPercentValue(bInvertValue));
                    }
                // Front-right surface temperature with no zero test, as on front-left.
                case TelemetryValueTypes.FR_TyreSurfaceTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m; 

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.FrontRight.TyreSurfaceTempC.ToDegF() : 
                            telemetry.Car.FrontRight.TyreSurfaceTempC.ToDegC();
                    }
                // The front-right tyre name, or "".
                case TelemetryValueTypes.FR_TyreName:
                    {
                        return telemetry.Car.FrontRight.TyreName ?? "";
                    }
                // Rear-left repeats the same raw pattern on Car.RearLeft.
                case TelemetryValueTypes.RL_TyreTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;                     

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.RearLeft.TyreTempC.ToDegF() : 
                            telemetry.Car.RearLeft.TyreTempC.ToDegC();
                    }
                // Rear-left pressure, gated by TyrePressure.
                case TelemetryValueTypes.RL_TyrePressure:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return 0m;

                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            telemetry.Car.RearLeft.TyrePressureKPA.ToBar(2) : 
                            telemetry.Car.RearLeft.TyrePressureKPA.ToPSI(1);
                    }
                // Rear-left tyre wear as a whole int.
                case TelemetryValueTypes.RL_TyreWearPct:
                    {
                        return ((int)telemetry.Car.RearLeft.TyreWearPct.ToPercentValue(bInvertValue));
                    }
                // Rear-left brake temperature, gated by BrakeTemp.
                case TelemetryValueTypes.RL_BrakeTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return 0m; 

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.RearLeft.BrakeTempC.ToDegF() : 
                            telemetry.Car.RearLeft.BrakeTempC.ToDegC();
                    }
                // Rear-left brake wear as a whole int.
                case TelemetryValueTypes.RL_BrakeWearPct:
                    {
                        return ((int)telemetry.Car.RearLeft.BrakeDamagePct.ToPercentValue(bInvertValue));
                    }
                // Rear-left suspension wear as a whole int.
                case TelemetryValueTypes.RL_SuspensionWearPct:
                    {
                        return ((int)telemetry.Car.RearLeft.SuspensionDamagePct.ToPercentValue(bInvertValue));
                    }
                // Rear-left surface temperature with no zero test.
                case TelemetryValueTypes.RL_TyreSurfaceTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m; 

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.RearLeft.TyreSurfaceTempC.ToDegF() : 
                            telemetry.Car.RearLeft.TyreSurfaceTempC.ToDegC();
                    }
                // The rear-left tyre name, or "".
                case TelemetryValueTypes.RL_TyreName:
                    {
                        return telemetry.Car.RearLeft.TyreName ?? "";
                    }
                // Rear-right repeats the same raw pattern on Car.RearRight.
                case TelemetryValueTypes.RR_TyreTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m; 

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.RearRight.TyreTempC.ToDegF() : 
                            telemetry.Car.RearRight.TyreTempC.ToDegC();
                    }
                // Rear-right pressure, gated by TyrePressure.
                case TelemetryValueTypes.RR_TyrePressure:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return 0m;

                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            telemetry.Car.RearRight.TyrePressureKPA.ToBar(2) : 
                            telemetry.Car.RearRight.TyrePressureKPA.ToPSI(1);
                    }
                // Rear-right tyre wear as a whole int.
                case TelemetryValueTypes.RR_TyreWearPct:
                    {
                        return ((int)telemetry.Car.RearRight.TyreWearPct.ToPercentValue(bInvertValue));
                    }
                // Rear-right brake temperature, gated by BrakeTemp.
                case TelemetryValueTypes.RR_BrakeTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return 0m; 

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.RearRight.BrakeTempC.ToDegF() : 
                            telemetry.Car.RearRight.BrakeTempC.ToDegC();
                    }
                // Rear-right brake wear as a whole int.
                case TelemetryValueTypes.RR_BrakeWearPct:
                    {
                        return ((int)telemetry.Car.RearRight.BrakeDamagePct.ToPercentValue(bInvertValue));
                    }
                // Rear-right suspension wear as a whole int.
                case TelemetryValueTypes.RR_SuspensionWearPct:
                    {
                        return ((int)telemetry.Car.RearRight.SuspensionDamagePct.ToPercentValue(bInvertValue));
                    }
                // Rear-right surface temperature with no zero test.
                case TelemetryValueTypes.RR_TyreSurfaceTemp:
                    {
                        if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m; 

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            telemetry.Car.RearRight.TyreSurfaceTempC.ToDegF() : 
                            telemetry.Car.RearRight.TyreSurfaceTempC.ToDegC();
                    }
                // The rear-right tyre name, or "".
                case TelemetryValueTypes.RR_TyreName:
                    {
                        return telemetry.Car.RearRight.TyreName ?? "";
                    }
                case TelemetryValueTypes.CurrentLap_LapNumber:
                    {
                        // Missing-lap fallbacks use zeros whose types match each field, such as
                        // 0m, (ushort)0 or (byte)0, so a boxed value keeps its usual type where
                        // the field type is known.
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.LapNumber; 
                    }
                // The raw lap time is returned without the Invalid flag, so a gauge cannot tell an
                // invalid lap from a valid one.
                case TelemetryValueTypes.CurrentLap_LapTime:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.LapTime;
                    }
                // Sector times are returned in the same raw form as the lap time.
                case TelemetryValueTypes.CurrentLap_Sector1Time:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;  

                        return lLastLapInfo.Sector1Time;
                    }
                case TelemetryValueTypes.CurrentLap_Sector2Time:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.Sector2Time;
                    }
                case TelemetryValueTypes.CurrentLap_Sector3Time:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.Sector3Time;
                    }
                // The tyre symbol is a string, so RawToDecimal gives null for it.
                case TelemetryValueTypes.CurrentLap_TyreSymbol:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TyreSymbol?.Symbol ?? "";
                    }
                // Lap-record speeds use one decimal in the chosen unit, as in the text method.
                case TelemetryValueTypes.CurrentLap_MinSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            lLastLapInfo.MinSpeedKPH.ToMPH(1) : 
                            lLastLapInfo.MinSpeedKPH.ToKPH(1);
                    }
                case TelemetryValueTypes.CurrentLap_AvgSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            lLastLapInfo.AvgSpeedKPH.ToMPH(1) : 
                            lLastLapInfo.AvgSpeedKPH.ToKPH(1);
                    }
                case TelemetryValueTypes.CurrentLap_MaxSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            lLastLapInfo.MaxSpeedKPH.ToMPH(1) : 
                            lLastLapInfo.MaxSpeedKPH.ToKPH(1);
                    }
                // RPM figures fall back to a ushort zero when there is no lap record.
                case TelemetryValueTypes.CurrentLap_MaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return (ushort)0;

                        return lLastLapInfo.MaxRPM;
                    }
                case TelemetryValueTypes.CurrentLap_TopGearMaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return (ushort)0;

                        return lLastLapInfo.TopGearMaxRPM;
                    }
                case TelemetryValueTypes.CurrentLap_TopGear:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return (byte)0;

                        return lLastLapInfo.TopGear;
                    }
                // The full-throttle share is returned through ToPercentValue with no int cast.
                case TelemetryValueTypes.CurrentLap_LapPctFullThrottle:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return (byte)0;

                        return lLastLapInfo.LapPctFullThrottle.ToPercentValue(bInvertValue);
                    }
                // Lap fuel usage follows the fuel setting, giving US gallons or litres to two
                // decimals.
                case TelemetryValueTypes.CurrentLap_FuelUsageLPerLap:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial ? 
                            lLastLapInfo.FuelUsageLPerLap.ToUSGallons(2) : 
                            lLastLapInfo.FuelUsageLPerLap.ToLitres(2);
                    }
                case TelemetryValueTypes.CurrentLap_FuelUsageLPerMin:
                    {
                        var lLastLapInfo = telemetry.Player.CurrentLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial ? 
                            lLastLapInfo.FuelUsageLPerMin.ToUSGallons(2) : 
                            lLastLapInfo.FuelUsageLPerMin.ToLitres(2);
                    }
                // RawToDecimal accepts int, decimal, ushort and byte alike, so each of the zero
                // fallbacks in these lap cases converts to 0.
                case TelemetryValueTypes.LastLap_LapNumber:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0;

                        return lLastLapInfo.LapNumber;
                    }
                // The LastLap_ raw cases repeat the CurrentLap_ ones on Player.LastLap.
                case TelemetryValueTypes.LastLap_LapTime:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.LapTime;
                    }
                case TelemetryValueTypes.LastLap_Sector1Time:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.Sector1Time;
                    }
                case TelemetryValueTypes.LastLap_Sector2Time:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.Sector2Time;
                    }
                case TelemetryValueTypes.LastLap_Sector3Time:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.Sector3Time;
                    }
                // The last lap's tyre symbol, or "".
                case TelemetryValueTypes.LastLap_TyreSymbol:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TyreSymbol?.Symbol ?? "";
                    }
                // Last-lap minimum speed in the chosen unit.
                case TelemetryValueTypes.LastLap_MinSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            lLastLapInfo.MinSpeedKPH.ToMPH(1) : 
                            lLastLapInfo.MinSpeedKPH.ToKPH(1);
                    }
                // Last-lap average speed in the chosen unit.
                case TelemetryValueTypes.LastLap_AvgSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            lLastLapInfo.AvgSpeedKPH.ToMPH(1) : 
                            lLastLapInfo.AvgSpeedKPH.ToKPH(1);
                    }
                // Last-lap maximum speed in the chosen unit.
                case TelemetryValueTypes.LastLap_MaxSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            lLastLapInfo.MaxSpeedKPH.ToMPH(1) : 
                            lLastLapInfo.MaxSpeedKPH.ToKPH(1);
                    }
                // Last-lap maximum RPM, or a ushort zero.
                case TelemetryValueTypes.LastLap_MaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return (ushort)0;

                        return lLastLapInfo.MaxRPM;
                    }
                // Last-lap top-gear maximum RPM, or a ushort zero.
                case TelemetryValueTypes.LastLap_TopGearMaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return (ushort)0;

                        return lLastLapInfo.TopGearMaxRPM;
                    }
                case TelemetryValueTypes.LastLap_TopGear:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return (ushort)0;

                        return lLastLapInfo.TopGear;
                    }
                // Last-lap full-throttle share through ToPercentValue.
                case TelemetryValueTypes.LastLap_LapPctFullThrottle:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return (byte)0;

                        return lLastLapInfo.LapPctFullThrottle.ToPercentValue(bInvertValue);
                    }
                // Last-lap fuel per lap in the chosen fuel unit.
                case TelemetryValueTypes.LastLap_FuelUsageLPerLap:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial ? 
                            lLastLapInfo.FuelUsageLPerLap.ToUSGallons(2) : 
                            lLastLapInfo.FuelUsageLPerLap.ToLitres(2);
                    }
                // Last-lap fuel per minute in the chosen fuel unit.
                case TelemetryValueTypes.LastLap_FuelUsageLPerMin:
                    {
                        var lLastLapInfo = telemetry.Player.LastLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial ? 
                            lLastLapInfo.FuelUsageLPerMin.ToUSGallons(2) : 
                            lLastLapInfo.FuelUsageLPerMin.ToLitres(2);
                    }
                // The BestLap_ raw cases repeat the same fields on Player.SessionBestLap.
                case TelemetryValueTypes.BestLap_LapNumber:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0;

                        return lLastLapInfo.LapNumber;
                    }
                // Best lap time, returned raw without the Invalid flag.
                case TelemetryValueTypes.BestLap_LapTime:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.LapTime;
                    }
                case TelemetryValueTypes.BestLap_Sector1Time:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.Sector1Time;
                    }
                case TelemetryValueTypes.BestLap_Sector2Time:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.Sector2Time;
                    }
                case TelemetryValueTypes.BestLap_Sector3Time:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return lLastLapInfo.Sector3Time;
                    }
                // The best lap's tyre symbol, or "".
                case TelemetryValueTypes.BestLap_TyreSymbol:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return "";

                        return lLastLapInfo.TyreSymbol?.Symbol ?? "";
                    }
                // Best-lap minimum speed in the chosen unit.
                case TelemetryValueTypes.BestLap_MinSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            lLastLapInfo.MinSpeedKPH.ToMPH(1) : 
                            lLastLapInfo.MinSpeedKPH.ToKPH(1);
                    }
                case TelemetryValueTypes.BestLap_AvgSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            lLastLapInfo.AvgSpeedKPH.ToMPH(1) : 
                            lLastLapInfo.AvgSpeedKPH.ToKPH(1);
                    }
                case TelemetryValueTypes.BestLap_MaxSpeedKPH:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            lLastLapInfo.MaxSpeedKPH.ToMPH(1) : 
                            lLastLapInfo.MaxSpeedKPH.ToKPH(1);
                    }
                // Best-lap maximum RPM, or a ushort zero.
                case TelemetryValueTypes.BestLap_MaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return (ushort)0;

                        return lLastLapInfo.MaxRPM;
                    }
                case TelemetryValueTypes.BestLap_TopGearMaxRPM:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return (ushort)0;

                        return lLastLapInfo.TopGearMaxRPM;
                    }
                // Best-lap top gear, or a byte zero.
                case TelemetryValueTypes.BestLap_TopGear:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return (byte)0;

                        return lLastLapInfo.TopGear;
                    }
                // Best-lap full-throttle share through ToPercentValue.
                case TelemetryValueTypes.BestLap_LapPctFullThrottle:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return (byte)0;

                        return lLastLapInfo.LapPctFullThrottle.ToPercentValue(bInvertValue);
                    }
                // Best-lap fuel per lap in the chosen fuel unit.
                case TelemetryValueTypes.BestLap_FuelUsageLPerLap:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial ? 
                            lLastLapInfo.FuelUsageLPerLap.ToUSGallons(2) : 
                            lLastLapInfo.FuelUsageLPerLap.ToLitres(2);
                    }
                // Best-lap fuel per minute in the chosen fuel unit.
                case TelemetryValueTypes.BestLap_FuelUsageLPerMin:
                    {
                        var lLastLapInfo = telemetry.Player.SessionBestLap;
                        if (lLastLapInfo == null)
                            return 0m;

                        return ComponentFactory.UOM_Fuel == SyreBex.Enums.UOM_Method_Fuel.Imperial ? 
                            lLastLapInfo.FuelUsageLPerMin.ToUSGallons(2) : 
                            lLastLapInfo.FuelUsageLPerMin.ToLitres(2);
                    }
                default:
                    // Types without a raw form return an empty string, which RawToDecimal turns
                    // into null.
                    return String.Empty;
            }
        }

        /// <summary>
        /// Raw values from a stored CarMetric sample, for charting history. These follow the same
        /// cases and units as GetRawValue_Current. A null sample gives an empty string, not zero,
        /// so a missing sample plots as no value instead of a zero.
        /// </summary>
        public static Object GetRawValue_CarMetric(CarMetric metric, TelemetryValueTypes valueType, GameCapabilities gameCapabilities, Boolean bInvertValue = false)
        {
            if (metric == null)
                return String.Empty;

            switch (valueType)
            {
                // Speed from the sample, with the same rounding and unit mapping as the live raw
                // case.
                case TelemetryValueTypes.Speed:
                    {
                        return ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? 
                            metric.SpeedKPH.ToMPH(0) : 
                            metric.SpeedKPH.ToKPH(0);
                    }
                case TelemetryValueTypes.RPM:
                    {
                        return metric.RPM;
                    }
                // The sample's gear is returned as a number, without ToGearString.
                case TelemetryValueTypes.Gear:
                    {
                        return metric.Gear;
                    }

                // Percentages from the sample are truncated to whole ints.
                case TelemetryValueTypes.SteeringAnglePct:
                    {
                        return ((int)metric.SteeringPct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.ThrottlePct:
                    {
                        return ((int)metric.ThrottlePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.BrakePct:
                    {
                        return ((int)metric.BrakePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.ClutchPct:
                    {
                        return ((int)metric.ClutchPct.ToPercentValue(bInvertValue));
                    }
                // Water temperature from the sample, with no capability gate.
                case TelemetryValueTypes.WaterTemp:
                    {
                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.WaterTempC.ToDegF() : 
                            metric.WaterTempC.ToDegC();
                    }
                // Water pressure from the sample, with whole PSI or bar to two decimals.
                case TelemetryValueTypes.WaterPressure:
                    {
                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            metric.WaterPressureKPA.ToBar(2) : 
                            metric.WaterPressureKPA.ToPSI(0);
                    }
                case TelemetryValueTypes.OilTemp:
                    {
                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.OilTempC.ToDegF() : 
                            metric.OilTempC.ToDegC();
                    }
                case TelemetryValueTypes.OilPressure:
                    {
                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            metric.OilPressureKPA.ToBar(2) : 
                            metric.OilPressureKPA.ToPSI(0);
                    }
                // The same 99.95 threshold as the other fuel level cases.
                case TelemetryValueTypes.FuelLevel:
                    {
                        return metric.FuelLevel >= 99.95m ? metric.FuelLevel.ToLitres(0) : metric.FuelLevel.ToLitres(1);
                    }
                case TelemetryValueTypes.FuelLevelPct:
                    {
                        return ((int)metric.FuelLevelPct.ToPercentValue(bInvertValue));
                    }
                // The sample's fuel mix is returned as its enum number.
                case TelemetryValueTypes.FuelMix:
                    {
                        return (int)metric.FuelMix;
                    }
                case TelemetryValueTypes.FuelPressure:
                    {
                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            metric.FuelPressureKPA.ToBar(2) : 
                            metric.FuelPressureKPA.ToPSI(0);
                    }
                case TelemetryValueTypes.Horsepower:
                    {
                        return ((int)metric.HorsePower);
                    }
                case TelemetryValueTypes.Torque:
                    {
                        return ((int)metric.TorqueNM);
                    }
                // The sample's odometer is rounded to one decimal.
                case TelemetryValueTypes.Odometer:
                    {
                        return Math.Round(metric.OdometerKM, 1);
                    }
                case TelemetryValueTypes.DamageAeroPct:
                    {
                        return ((int)metric.DamageAeroPct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.DamageEnginePct:
                    {
                        return ((int)metric.DamageEnginePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.DamageTransmissionPct:
                    {
                        return ((int)metric.DamageTransmissionPct.ToPercentValue(bInvertValue));
                    }
                // Corner temperatures from the sample give 0m without the capability; this shape
                // repeats for every corner below.
                case TelemetryValueTypes.FL_TyreTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.FrontLeft.TyreTempC.ToDegF() : 
                            metric.FrontLeft.TyreTempC.ToDegC();
                    }
                // Tyre pressure from the sample, gated by TyrePressure.
                case TelemetryValueTypes.FL_TyrePressure:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return 0m;

                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            metric.FrontLeft.TyrePressureKPA.ToBar(2) : 
                            metric.FrontLeft.TyrePressureKPA.ToPSI(1);
                    }
                case TelemetryValueTypes.FL_TyreWearPct:
                    {
                        return ((int)metric.FrontLeft.TyreWearPct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.FL_BrakeTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.FrontLeft.BrakeTempC.ToDegF() : 
                            metric.FrontLeft.BrakeTempC.ToDegC();
                    }
                case TelemetryValueTypes.FL_BrakeWearPct:
                    {
                        return ((int)metric.FrontLeft.BrakeDamagePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.FL_SuspensionWearPct:
                    {
                        return ((int)metric.FrontLeft.SuspensionDamagePct.ToPercentValue(bInvertValue));
                    }
                // The surface temperature from the sample has no zero test, as in the live raw
                // case.
                case TelemetryValueTypes.FL_TyreSurfaceTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.FrontLeft.TyreSurfaceTempC.ToDegF() : 
                            metric.FrontLeft.TyreSurfaceTempC.ToDegC();
                    }
                // Front-right from the sample.
                case TelemetryValueTypes.FR_TyreTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m; 

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.FrontRight.TyreTempC.ToDegF() : 
                            metric.FrontRight.TyreTempC.ToDegC();
                    }
                case TelemetryValueTypes.FR_TyrePressure:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return 0m;

                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            metric.FrontRight.TyrePressureKPA.ToBar(2) : 
                            metric.FrontRight.TyrePressureKPA.ToPSI(1);
                    }
                case TelemetryValueTypes.FR_TyreWearPct:
                    {
                        return ((int)metric.FrontRight.TyreWearPct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.FR_BrakeTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.FrontRight.BrakeTempC.ToDegF() : 
                            metric.FrontRight.BrakeTempC.ToDegC();
                    }
                case TelemetryValueTypes.FR_BrakeWearPct:
                    {
                        return ((int)metric.FrontRight.BrakeDamagePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.FR_SuspensionWearPct:
                    {
                        return ((int)metric.FrontRight.SuspensionDamagePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.FR_TyreSurfaceTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.FrontRight.TyreSurfaceTempC.ToDegF() : 
                            metric.FrontRight.TyreSurfaceTempC.ToDegC();
                    }
                // Rear-left from the sample.
                case TelemetryValueTypes.RL_TyreTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.RearLeft.TyreTempC.ToDegF() : 
                            metric.RearLeft.TyreTempC.ToDegC();
                    }
                case TelemetryValueTypes.RL_TyrePressure:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return 0m;

                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            metric.RearLeft.TyrePressureKPA.ToBar(2) : 
                            metric.RearLeft.TyrePressureKPA.ToPSI(1);
                    }
                case TelemetryValueTypes.RL_TyreWearPct:
                    {
                        return ((int)metric.RearLeft.TyreWearPct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.RL_BrakeTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.RearLeft.BrakeTempC.ToDegF() : 
                            metric.RearLeft.BrakeTempC.ToDegC();
                    }
                case TelemetryValueTypes.RL_BrakeWearPct:
                    {
                        return ((int)metric.RearLeft.BrakeDamagePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.RL_SuspensionWearPct:
                    {
                        return ((int)metric.RearLeft.SuspensionDamagePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.RL_TyreSurfaceTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.RearLeft.TyreSurfaceTempC.ToDegF() : 
                            metric.RearLeft.TyreSurfaceTempC.ToDegC();
                    }
                // Rear-right from the sample.
                case TelemetryValueTypes.RR_TyreTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.RearRight.TyreTempC.ToDegF() : 
                            metric.RearRight.TyreTempC.ToDegC();
                    }
                case TelemetryValueTypes.RR_TyrePressure:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyrePressure))
                            return 0m;

                        return ComponentFactory.UOM_Pressure != SyreBex.Enums.UOM_Method_Pressure.Imperial ? 
                            metric.RearRight.TyrePressureKPA.ToBar(2) : 
                            metric.RearRight.TyrePressureKPA.ToPSI(1);
                    }
                case TelemetryValueTypes.RR_TyreWearPct:
                    {
                        return ((int)metric.RearRight.TyreWearPct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.RR_BrakeTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.RearRight.BrakeTempC.ToDegF() : 
                            metric.RearRight.BrakeTempC.ToDegC();
                    }
                case TelemetryValueTypes.RR_BrakeWearPct:
                    {
                        return ((int)metric.RearRight.BrakeDamagePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.RR_SuspensionWearPct:
                    {
                        return ((int)metric.RearRight.SuspensionDamagePct.ToPercentValue(bInvertValue));
                    }
                case TelemetryValueTypes.RR_TyreSurfaceTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.TyreTemp))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.RearRight.TyreSurfaceTempC.ToDegF() : 
                            metric.RearRight.TyreSurfaceTempC.ToDegC();
                    }
                default:
                    // Types a sample cannot supply give an empty string, which RawToDecimal turns
                    // into null.
                    return String.Empty;
            }
        }


        /// <summary>
        /// Raw ambient or track temperature from a stored session sample. A null sample or any
        /// other type gives an empty string, and a missing Temperatures capability gives 0m.
        /// </summary>
        public static Object GetRawValue_SessionInfoMetric(SessionInfoMetric metric, TelemetryValueTypes valueType, GameCapabilities gameCapabilities, Boolean bInvertValue = false)
        {
            if (metric == null)
                return String.Empty;

            switch (valueType)
            {
                // The same capability gate and unit mapping as the live raw AmbientTemp case, read
                // from the sample.
                case TelemetryValueTypes.AmbientTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.Temperatures))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.AmbientTempC.ToDegF() : 
                            metric.AmbientTempC.ToDegC();
                    }
                // The same mapping for track temperature from the sample.
                case TelemetryValueTypes.TrackTemp:
                    {
                        if (!gameCapabilities.HasFlag(GameCapabilities.Temperatures))
                            return 0m;

                        return ComponentFactory.UOM_Temperature == SyreBex.Enums.UOM_Method_Temperature.Imperial ? 
                            metric.TrackTempC.ToDegF() : 
                            metric.TrackTempC.ToDegC();
                    }
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Lists the types that a CarMetric sample can supply. It must stay in step with the cases
        /// in GetValueText_CarMetric and GetRawValue_CarMetric, or those types will come back as
        /// empty strings.
        /// </summary>
        public static Boolean HasCarMetrics(TelemetryValueTypes valueType)
        {
            // Stacked case labels with no statements between them all share the single return true
            // at the end of the list.
            switch (valueType)
            {
                // Driver input values: speed, engine speed, gear and the four control percentages.
                case TelemetryValueTypes.Speed:
                case TelemetryValueTypes.RPM:
                case TelemetryValueTypes.Gear:
                case TelemetryValueTypes.SteeringAnglePct:
                case TelemetryValueTypes.ThrottlePct:
                case TelemetryValueTypes.BrakePct:
                case TelemetryValueTypes.ClutchPct:

                // Engine, fuel and damage values, grouped apart from the driver inputs.
                case TelemetryValueTypes.WaterTemp:
                case TelemetryValueTypes.WaterPressure:
                case TelemetryValueTypes.OilTemp:
                case TelemetryValueTypes.OilPressure:
                case TelemetryValueTypes.FuelLevel:
                case TelemetryValueTypes.FuelLevelPct:
                case TelemetryValueTypes.FuelPressure:
                case TelemetryValueTypes.Horsepower:
                case TelemetryValueTypes.Torque:
                case TelemetryValueTypes.Odometer:
                case TelemetryValueTypes.FuelMix:
                case TelemetryValueTypes.DamageAeroPct:
                case TelemetryValueTypes.DamageEnginePct:
                case TelemetryValueTypes.DamageTransmissionPct:

                // The seven front-left values; each corner below repeats the same seven, and tyre
                // names are not in the list.
                case TelemetryValueTypes.FL_TyreTemp:
                case TelemetryValueTypes.FL_TyrePressure:
                case TelemetryValueTypes.FL_TyreWearPct:
                case TelemetryValueTypes.FL_BrakeTemp:
                case TelemetryValueTypes.FL_BrakeWearPct:
                case TelemetryValueTypes.FL_SuspensionWearPct:
                case TelemetryValueTypes.FL_TyreSurfaceTemp:

                // The seven front-right values.
                case TelemetryValueTypes.FR_TyreTemp:
                case TelemetryValueTypes.FR_TyrePressure:
                case TelemetryValueTypes.FR_TyreWearPct:
                case TelemetryValueTypes.FR_BrakeTemp:
                case TelemetryValueTypes.FR_BrakeWearPct:
                case TelemetryValueTypes.FR_SuspensionWearPct:
                case TelemetryValueTypes.FR_TyreSurfaceTemp:

                // The seven rear-left values.
                case TelemetryValueTypes.RL_TyreTemp:
                case TelemetryValueTypes.RL_TyrePressure:
                case TelemetryValueTypes.RL_TyreWearPct:
                case TelemetryValueTypes.RL_BrakeTemp:
                case TelemetryValueTypes.RL_BrakeWearPct:
                case TelemetryValueTypes.RL_SuspensionWearPct:
                case TelemetryValueTypes.RL_TyreSurfaceTemp:

                // The seven rear-right values.
                case TelemetryValueTypes.RR_TyreTemp:
                case TelemetryValueTypes.RR_TyrePressure:
                case TelemetryValueTypes.RR_TyreWearPct:
                case TelemetryValueTypes.RR_BrakeTemp:
                case TelemetryValueTypes.RR_BrakeWearPct:
                case TelemetryValueTypes.RR_SuspensionWearPct:
                case TelemetryValueTypes.RR_TyreSurfaceTemp:
                    return true;
                default:
                    // Lap, session, name and unit-label types are not in a car sample.
                    return false;
            }
        }

        /// <summary>
        /// Lists the types that a SessionInfoMetric sample can supply, matching the two
        /// session-metric methods.
        /// </summary>
        public static Boolean HasSessionInfoMetrics(TelemetryValueTypes valueType)
        {
            // Only the two session temperatures are held in a session sample.
            switch (valueType)
            {
                case TelemetryValueTypes.AmbientTemp:
                case TelemetryValueTypes.TrackTemp:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Lists the types whose value is a percentage. These are the only types where bInvertValue
        /// has any effect.
        /// </summary>
        public static Boolean IsPercentageValueType(TelemetryValueTypes valueType)
        {
            // Stacked labels share the single return true, and any type not listed gives false.
            switch (valueType)
            {
                // Lap progress is the only entry here that is not a car or corner value.
                case TelemetryValueTypes.LapProgressPct:
                case TelemetryValueTypes.SteeringAnglePct:
                case TelemetryValueTypes.ThrottlePct:
                case TelemetryValueTypes.BrakePct:
                case TelemetryValueTypes.ClutchPct:
                
                // Fuel and damage percentages.
                case TelemetryValueTypes.FuelLevelPct:
                case TelemetryValueTypes.DamageAeroPct:
                case TelemetryValueTypes.DamageEnginePct:
                case TelemetryValueTypes.DamageTransmissionPct:
                
                // The three wear percentages of each corner follow.
                case TelemetryValueTypes.FL_TyreWearPct:
                case TelemetryValueTypes.FL_BrakeWearPct:
                case TelemetryValueTypes.FL_SuspensionWearPct:
                
                case TelemetryValueTypes.FR_TyreWearPct:
                case TelemetryValueTypes.FR_BrakeWearPct:
                case TelemetryValueTypes.FR_SuspensionWearPct:
                
                case TelemetryValueTypes.RL_TyreWearPct:
                case TelemetryValueTypes.RL_BrakeWearPct:
                case TelemetryValueTypes.RL_SuspensionWearPct:
                
                case TelemetryValueTypes.RR_TyreWearPct:
                case TelemetryValueTypes.RR_BrakeWearPct:
                case TelemetryValueTypes.RR_SuspensionWearPct:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Inverting only applies to percentages, so this just defers to IsPercentageValueType.
        /// </summary>
        public static Boolean CanInvertValueType(TelemetryValueTypes valueType)
        {
            // Inverting is allowed for exactly the types that IsPercentageValueType returns true
            // for.
            return IsPercentageValueType(valueType);
        }

        /// <summary>
        /// Converts any boxed number from the raw methods into a decimal. Strings, null and other
        /// types give null, and callers treat that as no numeric value.
        /// </summary>
        public static decimal? RawToDecimal(object rawValue)
        {
            // Each case matches the exact boxed type and unboxes to it before converting, because
            // an unbox must name the boxed type; unboxing a boxed int straight to decimal would
            // throw an InvalidCastException.
            switch (rawValue)
            {
                case decimal _:
                    {
                        // A boxed decimal only needs unboxing.
                        return (decimal)rawValue;
                    }
                case float _:
                    {
                        // Converting a float or double that is NaN, infinite or outside decimal's
                        // range to decimal throws an OverflowException.
                        return (decimal)(float)rawValue;
                    }
                case int _:
                    {
                        // Integer types convert to decimal exactly, so no precision is lost in
                        // these cases.
                        return (decimal)(int)rawValue;
                    }
                case ushort _:
                    {
                        return (decimal)(ushort)rawValue;
                    }
                case byte _:
                    {
                        return (decimal)(byte)rawValue;
                    }
                case sbyte _:
                    {
                        return (decimal)(sbyte)rawValue;
                    }
                case short _:
                    {
                        return (decimal)(short)rawValue;
                    }
                case uint _:
                    {
                        return (decimal)(uint)rawValue;
                    }
                case long _:
                    {
                        return (decimal)(long)rawValue;
                    }
                case ulong _:
                    {
                        // A ulong fits in decimal's range, so this conversion cannot overflow.
                        return (decimal)(ulong)rawValue;
                    }
                case double _:
                    {
                        // Double converts like float and can throw an OverflowException for the
                        // same kinds of value.
                        return (decimal)(double)rawValue;
                    }
                default:
                    {
                        // Strings, null and any type not listed give null, which is how the string
                        // results of the raw methods come out as no number.
                        return null;
                    }
            }
        }
    }
}
