/*
 * Turns each telemetry update of the player's car into tuning figures. Update sorts a sample into
 * a corner phase and feeds tyre slip and suspension travel into per-lap groups, a best-per-RPM
 * dyno curve and a running oscillation counter. Per-lap slip groups sit in a concurrent dictionary
 * keyed by lap number. When the lap number rises, CloseLap stamps the finished lap's time and
 * rebuilds the average, minimum and fastest slip groups and the springs aggregates. Each sample's
 * time comes from the change in the current lap time, so the last lap time, travel-limit flags and
 * oscillation average carry over between calls.
 */
using System;
using System.Collections.Concurrent;
using TelemetryEngine.Telemetry;

namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// What the tuning pages show, gathered from the player's car on every update
    /// (Telemetry.UpdateRaceStatistics): tyre slip and suspension travel per lap and corner phase,
    /// the dyno curve, and suspension oscillation counts.
    /// </summary>
    public class TuningResults
    {
        /// <summary>
        /// Steering from which the car counts as cornering, and pedal travel from which a pedal
        /// counts as pressed, hard pressed, or (for the slip source) floored.
        /// </summary>
        private const decimal CorneringSteerPct = 10M;
        /// <summary>
        /// A pedal at 10 % counts as pressed. Throttle at 50 % while steering makes a corner exit.
        /// 90 % throttle or 80 % brake marks a hard phase, 90 % on either pedal makes the slip the
        /// driver's, and the dyno records only at 99 % throttle.
        /// </summary>
        private const decimal PedalPct = 10M;
        private const decimal CornerExitThrottlePct = 50M;
        private const decimal HardThrottlePct = 90M;
        private const decimal HardBrakePct = 80M;
        private const decimal DriverPedalPct = 90M;
        private const decimal FullThrottlePct = 99M;
        /// <summary>
        /// Longer gaps between updates (pauses, rewinds) add no time.
        /// </summary>
        private const decimal MaxSampleSec = 0.5M;
        /// <summary>
        /// After a wheel leaves the ground (travel at full extension) oscillations are not counted
        /// for this long, so the landing does not count.
        /// </summary>
        private const decimal OTGCooldownSec = 1M;
        /// <summary>
        /// Travel (share of range) the mean of the four wheels must move past its running average
        /// to count as a swing, and how fast that average follows.
        /// </summary>
        private const float OscillationBand = 0.01F;
        private const float OscillationMeanRate = 0.05F;
        /// <summary>
        /// Updates per oscillation window; every call of UpdateOscillations counts toward it,
        /// including calls during the cooldown.
        /// </summary>
        private const int OscillationWindowSamples = 100;

        /// <summary>
        /// Entries are only ever added here, so laps numbered past the current one can remain after
        /// a rewind; CloseLap filters them by key.
        /// </summary>
        private readonly ConcurrentDictionary<int, TuningSlipGroup> _slipLaps = new ConcurrentDictionary<int, TuningSlipGroup>();
        /// <summary>
        /// Reused on every UpdateSprings call: the travel of the inside front, outside front,
        /// inside rear and outside rear wheels in percent.
        /// </summary>
        private readonly float[] _travelPct = new float[4];
        /// <summary>
        /// Whether each wheel position was at full travel on the previous sample, so a wheel that
        /// stays there is counted once.
        /// </summary>
        private readonly bool[] _bAtTravelLimit = new bool[4];
        /// <summary>
        /// The previous update's lap number and lap time, used to measure dt; both are 0 before the
        /// first update.
        /// </summary>
        private int _iLapNum;
        private decimal _dblLastLapTime;
        private decimal _dblCooldownSec;
        /// <summary>
        /// Detector state: whether the running average has a starting value, whether the mean is
        /// taken as above the band, and the running average.
        /// </summary>
        private bool _bOscillationSeeded;
        private bool _bOscillationAbove;
        private float _fOscillationMean;
        /// <summary>
        /// Updates in the current window, swings counted in it, windows completed, and swings
        /// summed over those windows.
        /// </summary>
        private int _iWindowSamples;
        private int _iWindowCount;
        private int _iWindows;
        private int _iWindowsTotal;

        /// <summary>
        /// CloseLap replaces these with new objects. SlipFastest is not a copy but the fastest
        /// lap's own entry in _slipLaps.
        /// </summary>
        public TuningSlipGroup SlipAverages { get; set; } = new TuningSlipGroup();
        public TuningSlipGroup SlipMinimums { get; set; } = new TuningSlipGroup();
        public TuningSlipGroup SlipFastest { get; set; } = new TuningSlipGroup();
        public TuningSpringsResults Springs { get; set; } = new TuningSpringsResults();

        /// <summary>
        /// Best horsepower and torque seen at full throttle, per RPM step (index = RPM / step).
        /// </summary>
        public decimal[] DynoHP { get; set; } = new decimal[0];
        public decimal[] DynoTorqueNM { get; set; } = new decimal[0];
        /// <summary>
        /// Width of one dyno bin in RPM, e.g. 6130 RPM falls in bin 24 at 250.
        /// </summary>
        public int DynoRPMInterval { get; set; } = 250;
        public int MaxRPM { get; set; }
        public decimal PeakHorsePower { get; set; }
        public int PeakHorsePowerRPM { get; set; }
        public decimal PeakTorqueNM { get; set; }
        public int PeakTorqueRPM { get; set; }

        /// <summary>
        /// Swings of the suspension (the mean travel of the four wheels) over the session, per
        /// second, per metre, and per window of 100 updates: the average, highest and lowest count
        /// of the windows completed, and the last one's.
        /// </summary>
        public int OscillationsCount { get; set; }
        public decimal OscillationsTotalElapsedSec { get; set; }
        public decimal OscillationsTotalDistanceM { get; set; }
        public decimal OscillationsPerSec { get; set; }
        public decimal OscillationsPerMeter { get; set; }
        public decimal OscillationsPer100Samples { get; set; }
        public decimal OscillationsPer100AvgMax { get; set; }
        public decimal OscillationsPer100AvgMin { get; set; }
        public int OscillationsPer100LastPeakCount { get; set; }
        /// <summary>
        /// True for a second after a wheel left the ground; oscillations are not counted meanwhile.
        /// </summary>
        public bool OTGCooldownActive { get; set; }

        /// <summary>
        /// The slip figures of a lap, empty until it is driven.
        /// </summary>
        public TuningSlipGroup SlipValuesGroupForLap(int lapNum)
        {
            // A lap not yet stored is added empty, so reading any lap number creates its entry.
            // That entry keeps lap time 0 and is skipped by CloseLap. If two callers race,
            // GetOrAdd returns the group that was stored.
            if (!_slipLaps.TryGetValue(lapNum, out var group))
            {
                group = _slipLaps.GetOrAdd(lapNum, new TuningSlipGroup());
            }

            return group;
        }

        /// <summary>
        /// Adds one update of the player's car. When the player starts a new lap the lap before is
        /// closed with its lap time and the aggregates over the laps completed are worked out again.
        /// </summary>
        internal void Update(Driver player, Car car)
        {
            var lapNum = player.CurrentLapNum;
            var lapTime = player.CurrentLapTime;
            // Seconds since the previous update, e.g. 12.30 − 12.28 gives 0.02 s, which is 20 ms
            // of slip time.
            var dt = lapTime - _dblLastLapTime;
            if (lapNum != _iLapNum)
            {
                // Only a forward step from a real lap closes the lap before. A step back, as after
                // a restart, just switches laps without aggregating.
                if (_iLapNum > 0 && lapNum > _iLapNum)
                {
                    // When no lap info is recorded this passes 0, and CloseLap then keeps the
                    // running time left in the groups.
                    CloseLap(_iLapNum, player.GetLapInfoIfExists(_iLapNum)?.LapTime ?? 0M);
                }

                _iLapNum = lapNum;
                // The current lap time restarts with the lap, so the new lap's first sample covers
                // the time since the lap began.
                dt = lapTime;
            }

            _dblLastLapTime = lapTime;
            // Runs before the dt check, so the dyno also learns from samples that add no time.
            UpdateDyno(car);
            // Steps of zero or less (pauses, rewinds) and gaps over 0.5 s are dropped from slip,
            // springs and oscillations.
            if (dt <= 0 || dt > MaxSampleSec)
            {
                return;
            }

            var phase = GetPhase(car);
            // Positive steering counts as a right-hander, which makes the right wheels the inside
            // ones. At exactly 0 the left wheels count as inside.
            var bRightHander = car.SteeringPct > 0;
            var insideFront = bRightHander ? car.FrontRight : car.FrontLeft;
            var outsideFront = bRightHander ? car.FrontLeft : car.FrontRight;
            var insideRear = bRightHander ? car.RearRight : car.RearLeft;
            var outsideRear = bRightHander ? car.RearLeft : car.RearRight;

            // Straight samples with neither pedal at 10 % fall in no phase and add no slip.
            if (phase != TuningPhases.None)
            {
                UpdateSlip(SlipValuesGroupForLap(lapNum), lapTime, phase, car, dt * 1000M, insideFront, outsideFront, insideRear, outsideRear);
            }

            // When all four travel ratios are exactly 0, no springs or oscillation data is
            // gathered. One non-zero wheel is enough.
            if (insideFront.FM7_SpringTravelRatio != 0 || outsideFront.FM7_SpringTravelRatio != 0
                || insideRear.FM7_SpringTravelRatio != 0 || outsideRear.FM7_SpringTravelRatio != 0)
            {
                UpdateSprings(Springs.SpringsGroupForLap(lapNum), lapTime, phase, insideFront, outsideFront, insideRear, outsideRear);
                UpdateOscillations(car, dt);
            }
        }

        /// <summary>
        /// Steering of 10 % either way makes a corner phase. Within it, a brake at 10 % wins over
        /// the throttle, e.g. steer −25 %, brake 0, throttle 60 % gives CornerExit. On a straight,
        /// brake is tested before throttle and the hard limits before the plain ones, so 85 % brake
        /// gives HardBraking whatever the throttle.
        /// </summary>
        private static TuningPhases GetPhase(Car car)
        {
            if (Math.Abs(car.SteeringPct) >= CorneringSteerPct)
            {
                return car.BrakePct >= PedalPct ? TuningPhases.CornerEntry
                    : car.ThrottlePct >= CornerExitThrottlePct ? TuningPhases.CornerExit
                    : TuningPhases.MidCorner;
            }

            return car.BrakePct >= HardBrakePct ? TuningPhases.HardBraking
                : car.BrakePct >= PedalPct ? TuningPhases.Braking
                : car.ThrottlePct >= HardThrottlePct ? TuningPhases.HardAcceleration
                : car.ThrottlePct >= PedalPct ? TuningPhases.Acceleration
                : TuningPhases.None;
        }

        /// <summary>
        /// A locked wheel counts as slipping here, although IsTyreSlipping alone leaves it out.
        /// </summary>
        private static bool IsSlipping(Wheel wheel) => wheel.TyreIsLocked || wheel.IsTyreSlipping;

        private static void UpdateSlip(TuningSlipGroup group, decimal lapTime, TuningPhases phase, Car car, decimal ms,
            Wheel insideFront, Wheel outsideFront, Wheel insideRear, Wheel outsideRear)
        {
            var bIF = IsSlipping(insideFront);
            var bOF = IsSlipping(outsideFront);
            var bIR = IsSlipping(insideRear);
            var bOR = IsSlipping(outsideRear);

            // slip at full pedal or with a locked wheel is the driver's; one driven rear wheel
            // spinning alone under power is the differential's; the rest is the chassis'
            var source = car.BrakePct >= DriverPedalPct || car.ThrottlePct >= DriverPedalPct
                || insideFront.TyreIsLocked || outsideFront.TyreIsLocked || insideRear.TyreIsLocked || outsideRear.TyreIsLocked
                ? TuningSlipSources.Driver
                : car.ThrottlePct > 0 && bIR != bOR ? TuningSlipSources.Differential
                : TuningSlipSources.Chassis;

            // Unspecified takes every sample, and each other source takes only its own. The lap
            // time is stamped on every source before the skip, so all of them carry the running
            // lap time.
            for (var s = TuningSlipSources.Unspecified; s <= TuningSlipSources.Driver; s++)
            {
                var data = group.Get(s);
                data.LapTime = lapTime;
                if (s != TuningSlipSources.Unspecified && s != source)
                {
                    continue;
                }

                var slip = data.GetPhase(phase);
                // In corners each axle is split into inside, outside or both. Slip angles go only
                // to Unspecified, as one absolute value per sample that is not weighted by time.
                if (phase == TuningPhases.CornerEntry || phase == TuningPhases.MidCorner || phase == TuningPhases.CornerExit)
                {
                    AddAxle(slip, bIF, bOF, TuningSlipPhase.IF, TuningSlipPhase.OF, TuningSlipPhase.BF, ms);
                    AddAxle(slip, bIR, bOR, TuningSlipPhase.IR, TuningSlipPhase.OR, TuningSlipPhase.BR, ms);
                    if (s == TuningSlipSources.Unspecified)
                    {
                        slip.AddAngle(TuningSlipPhase.IF, (decimal)Math.Abs(insideFront.TyreSlipAngle));
                        slip.AddAngle(TuningSlipPhase.OF, (decimal)Math.Abs(outsideFront.TyreSlipAngle));
                        slip.AddAngle(TuningSlipPhase.IR, (decimal)Math.Abs(insideRear.TyreSlipAngle));
                        slip.AddAngle(TuningSlipPhase.OR, (decimal)Math.Abs(outsideRear.TyreSlipAngle));
                    }
                }
                else
                {
                    // On straights only the both-tyres slots are used, and an axle counts if
                    // either of its tyres slips.
                    if (bIF || bOF)
                    {
                        slip.AddDuration(TuningSlipPhase.BF, ms);
                    }

                    if (bIR || bOR)
                    {
                        slip.AddDuration(TuningSlipPhase.BR, ms);
                    }
                }
            }
        }

        /// <summary>
        /// When both tyres slip only the both slot fills, so the inside and outside figures mean
        /// that tyre slipping alone.
        /// </summary>
        private static void AddAxle(TuningSlipPhase slip, bool bInside, bool bOutside, int inside, int outside, int both, decimal ms)
        {
            if (bInside && bOutside)
            {
                slip.AddDuration(both, ms);
            }
            else if (bInside)
            {
                slip.AddDuration(inside, ms);
            }
            else if (bOutside)
            {
                slip.AddDuration(outside, ms);
            }
        }

        private void UpdateSprings(TuningSpringsGroup group, decimal lapTime, TuningPhases phase,
            Wheel insideFront, Wheel outsideFront, Wheel insideRear, Wheel outsideRear)
        {
            // The lap time is stamped on every call, even for samples with no phase.
            group.All.LapTime = lapTime;
            group.NoRumble.LapTime = lapTime;
            var bOnRumble = false;
            for (var i = 0; i < _travelPct.Length; i++)
            {
                var wheel = i == TuningSpringPhase.IF ? insideFront : i == TuningSpringPhase.OF ? outsideFront
                    : i == TuningSpringPhase.IR ? insideRear : outsideRear;
                _travelPct[i] = wheel.FM7_SpringTravelRatio * 100F;
                // One wheel on a kerb keeps the whole sample out of NoRumble's phase figures,
                // while its travel-limit count leaves out only that wheel.
                bOnRumble |= wheel.IsOnRumbleStrip;

                // counted once each time the wheel reaches full compression
                var bAtLimit = wheel.FM7_SpringTravelRatio >= 1F;
                // Counts only on the rising edge: a wheel that stays at ratio 1 or more counts
                // once, until it drops below 1. The flags persist across laps.
                if (bAtLimit && !_bAtTravelLimit[i])
                {
                    group.All.AddTravelLimitReached(i);
                    if (!wheel.IsOnRumbleStrip)
                    {
                        group.NoRumble.AddTravelLimitReached(i);
                    }
                }

                _bAtTravelLimit[i] = bAtLimit;
            }

            // Travel-limit counts are already taken by this point, so they include samples with no
            // phase.
            if (phase == TuningPhases.None)
            {
                return;
            }

            group.All.GetPhase(phase).Add(_travelPct);
            if (!bOnRumble)
            {
                group.NoRumble.GetPhase(phase).Add(_travelPct);
            }
        }

        private void UpdateOscillations(Car car, decimal dt)
        {
            var fl = car.FrontLeft.FM7_SpringTravelRatio;
            var fr = car.FrontRight.FM7_SpringTravelRatio;
            var rl = car.RearLeft.FM7_SpringTravelRatio;
            var rr = car.RearRight.FM7_SpringTravelRatio;

            // Any wheel at or below ratio 0 (fully extended) restarts the 1 s cooldown. Otherwise
            // the cooldown runs down by dt and stops at 0, e.g. after 50 updates of 0.02 s.
            _dblCooldownSec = fl <= 0 || fr <= 0 || rl <= 0 || rr <= 0 ? OTGCooldownSec : Math.Max(0M, _dblCooldownSec - dt);
            OTGCooldownActive = _dblCooldownSec > 0;
            // Time and distance build up even during the cooldown. Speed in km/h divided by 3.6
            // gives m/s, e.g. 180 km/h for 0.02 s adds 1 m.
            OscillationsTotalElapsedSec += dt;
            OscillationsTotalDistanceM += car.SpeedKPH / 3.6M * dt;

            var mean = (fl + fr + rl + rr) / 4F;
            if (!OTGCooldownActive)
            {
                // Seeding the average from the first sample outside cooldown, rather than from 0,
                // keeps that first sample from counting as a swing.
                if (!_bOscillationSeeded)
                {
                    _fOscillationMean = mean;
                    _bOscillationSeeded = true;
                }

                // The average moves 5 % toward each sample and is updated before the test. E.g. an
                // average of 0.400 and a mean of 0.420 give 0.401, and 0.420 is past 0.411, so a
                // swing counts.
                _fOscillationMean += (mean - _fOscillationMean) * OscillationMeanRate;
                // A swing counts when the mean crosses above the band. The detector re-arms only
                // after the mean falls below the band, so jitter within ±0.01 counts nothing.
                if (!_bOscillationAbove && mean > _fOscillationMean + OscillationBand)
                {
                    _bOscillationAbove = true;
                    OscillationsCount++;
                    _iWindowCount++;
                }
                else if (mean < _fOscillationMean - OscillationBand)
                {
                    _bOscillationAbove = false;
                }
            }

            // Every 100 calls close a window; the first window sets both extremes. E.g. windows of
            // 3, 5 and 4 swings give a maximum of 5, a minimum of 3 and an average of 4.
            if (++_iWindowSamples == OscillationWindowSamples)
            {
                OscillationsPer100AvgMax = _iWindows == 0 ? _iWindowCount : Math.Max(OscillationsPer100AvgMax, _iWindowCount);
                OscillationsPer100AvgMin = _iWindows == 0 ? _iWindowCount : Math.Min(OscillationsPer100AvgMin, _iWindowCount);
                OscillationsPer100LastPeakCount = _iWindowCount;
                _iWindows++;
                _iWindowsTotal += _iWindowCount;
                OscillationsPer100Samples = (decimal)_iWindowsTotal / _iWindows;
                _iWindowSamples = 0;
                _iWindowCount = 0;
            }

            // The rates are worked out afresh on each call, and stay 0 until some time or distance
            // has built up.
            OscillationsPerSec = OscillationsTotalElapsedSec > 0 ? OscillationsCount / OscillationsTotalElapsedSec : 0M;
            OscillationsPerMeter = OscillationsTotalDistanceM > 0 ? OscillationsCount / OscillationsTotalDistanceM : 0M;
        }

        private void UpdateDyno(Car car)
        {
            // MaxRPM only grows, and the current revs count toward it, so the bin index below
            // always fits the arrays.
            var maxRPM = Math.Max(MaxRPM, Math.Max((int)car.MaxRPM, (int)car.RPM));
            if (maxRPM != MaxRPM || DynoHP.Length == 0)
            {
                MaxRPM = maxRPM;
                // E.g. 8000 RPM at 250 per bin gives 33 bins, covering 0 to 8000.
                var steps = MaxRPM / DynoRPMInterval + 1;
                // The existing bins are copied over, so the curve survives the growth and only the
                // new bins start at 0.
                DynoHP = Resized(DynoHP, steps);
                DynoTorqueNM = Resized(DynoTorqueNM, steps);
            }

            if (car.ThrottlePct < FullThrottlePct)
            {
                return;
            }

            // Integer division picks the bin, e.g. 6130 / 250 gives 24.
            var step = car.RPM / DynoRPMInterval;
            DynoHP[step] = Math.Max(DynoHP[step], car.HorsePower);
            DynoTorqueNM[step] = Math.Max(DynoTorqueNM[step], car.TorqueNM);
            if (car.HorsePower > PeakHorsePower)
            {
                PeakHorsePower = car.HorsePower;
                PeakHorsePowerRPM = car.RPM;
            }

            if (car.TorqueNM > PeakTorqueNM)
            {
                PeakTorqueNM = car.TorqueNM;
                PeakTorqueRPM = car.RPM;
            }
        }

        private static decimal[] Resized(decimal[] values, int length)
        {
            var resized = new decimal[length];
            // Entries past the old length stay 0.
            Array.Copy(values, resized, Math.Min(values.Length, length));
            return resized;
        }

        /// <summary>
        /// Closes a lap with its lap time (0 keeps the last running time) and works out the slip
        /// and springs aggregates over the laps completed.
        /// </summary>
        private void CloseLap(int lapNum, decimal lapTime)
        {
            // A lap time of 0 leaves in place the running time that the lap's last samples
            // stamped.
            if (lapTime > 0)
            {
                var slip = SlipValuesGroupForLap(lapNum);
                for (var s = TuningSlipSources.Unspecified; s <= TuningSlipSources.Driver; s++)
                {
                    slip.Get(s).LapTime = lapTime;
                }

                var springs = Springs.SpringsGroupForLap(lapNum);
                springs.All.LapTime = lapTime;
                springs.NoRumble.LapTime = lapTime;
            }

            // New groups are built first and assigned only at the end, so readers never see a
            // half-built aggregate.
            var averages = new TuningSlipGroup();
            var minimums = new TuningSlipGroup();
            TuningSlipGroup fastest = null;
            var iLaps = 0;
            foreach (var lap in _slipLaps)
            {
                // Skips laps numbered after the one being closed, and laps without a positive
                // time, such as entries that were only read.
                if (lap.Key > lapNum || lap.Value.Get(TuningSlipSources.Unspecified).LapTime <= 0)
                {
                    continue;
                }

                for (var s = TuningSlipSources.Unspecified; s <= TuningSlipSources.Driver; s++)
                {
                    // The first lap counted sets both groups. E.g. laps of 90 s and 92 s give an
                    // average of 91 s and a minimum of 90 s.
                    averages.Get(s).Combine(lap.Value.Get(s), iLaps == 0, false);
                    minimums.Get(s).Combine(lap.Value.Get(s), iLaps == 0, true);
                }

                // The fastest lap is the one with the lowest Unspecified lap time; on a tie, the
                // lap met first stays.
                if (fastest == null || lap.Value.Get(TuningSlipSources.Unspecified).LapTime < fastest.Get(TuningSlipSources.Unspecified).LapTime)
                {
                    fastest = lap.Value;
                }

                iLaps++;
            }

            // With no lap counted, the fresh groups stay empty and nothing is divided.
            for (var s = TuningSlipSources.Unspecified; s <= TuningSlipSources.Driver && iLaps > 0; s++)
            {
                averages.Get(s).Divide(iLaps);
            }

            SlipAverages = averages;
            SlipMinimums = minimums;
            SlipFastest = fastest ?? new TuningSlipGroup();
            Springs.Aggregate(lapNum + 1);
        }
    }
}
