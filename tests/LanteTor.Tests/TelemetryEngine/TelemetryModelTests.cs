/*
 * Drives the telemetry model the way lap-data readers do and checks the derived results. These
 * include lap and sector timing with session, personal and theoretical bests. They also include
 * gaps and names by race position, and per-lap speed, gear, RPM, throttle and fuel statistics from
 * the player's car. All three tests feed their frames through UpdateRaceStatistics, and two of
 * them do so through the LapData helper.
 */
using TelemetryEngine.Telemetry;
using Xunit;

namespace LanteTor.Tests.TelemetryModel
{
    /// <summary>
    /// Drives the model as the TelemetryInterfaces lap-data readers do (F1 LapData, ACC): set the driver's values,
    /// close the previous lap on the first sector-1 update of a new lap, record sectors on sector
    /// changes, then UpdateRaceStatistics.
    /// </summary>
    public class TelemetryModelTests
    {
        /// <summary>
        /// The lap and sector changes are computed before the driver's fields are overwritten.
        /// Assigning first would hide every change. A sector-1 update on a new lap after lap 1
        /// closes the previous lap with lastLapTime. Any change into sector 2 or 3 records the time
        /// of the sector just left.
        /// </summary>
        static void LapData(Telemetry t, Driver d, int lap, byte sector, decimal lapTime, decimal lastLapTime = 0,
            decimal sectorTime = 0, bool invalid = false, int position = 1, bool inPits = false)
        {
            bool bLapChange = d.CurrentLapNum != lap;
            bool bSectorChange = d.CurrentSectorNum != sector;
            d.CurrentPosition = position;
            d.CurrentLapNum = lap;
            d.CurrentSectorNum = sector;
            d.CurrentLapTime = lapTime;
            d.CurrentLapInvalid = invalid;
            d.InPits = inPits;
            if (bLapChange || bSectorChange)
            {
                if (sector == 1 && bLapChange && lap > 1)
                    d.UpdatePreviousLap(lastLapTime, position, null, null, true);
                else if (sector > 1)
                    d.UpdateCurrentLapSectorTime(lap, sector - 1, (byte)position, sectorTime, invalid, inPits);
            }

            // RaceOrder is zero-based, so position 1 goes in slot 0.
            t.RaceOrder[position - 1] = d;
            t.UpdateRaceStatistics();
        }

        [Fact]
        public void LapAndSectorTimingKeepsSessionAndTheoreticalBests()
        {
            var t = new Telemetry();
            var d = t.GetOrCreateDriver("0", "Lewis Hamilton", true);

            // lap 1: 30 + 31 + 28 = 89; lap 2: 29 + 30 + 29.5 = 88.5; lap 3 is faster but invalid
            LapData(t, d, 1, 1, 10M);
            LapData(t, d, 1, 2, 35M, sectorTime: 30M);
            LapData(t, d, 1, 3, 65M, sectorTime: 31M);
            LapData(t, d, 2, 1, 0.5M, lastLapTime: 89M);
            LapData(t, d, 2, 2, 35M, sectorTime: 29M);
            LapData(t, d, 2, 3, 65M, sectorTime: 30M);
            LapData(t, d, 3, 1, 0.5M, lastLapTime: 88.5M);
            LapData(t, d, 3, 2, 35M, sectorTime: 28M, invalid: true);
            LapData(t, d, 3, 3, 65M, sectorTime: 29M, invalid: true);
            LapData(t, d, 4, 1, 0.5M, lastLapTime: 85M);

            Assert.Same(d, t.Player);
            Assert.Equal("HAM", d.DriverNameShort);
            // The lap 1 sector 3 time is derived: 89 − 30 − 31 = 28.
            Assert.Equal(28M, d.GetLapInfoIfExists(1).Sector3Time);
            Assert.Equal(3, d.LastLap.LapNumber);
            Assert.True(d.LastLap.Invalid);
            Assert.Equal(85M, d.LastLap.LapTime);
            Assert.Equal(3, d.LapsCompleted);
            // RaceTime is the completed laps (89, 88.5, 85) plus the current lap's 0.5.
            Assert.Equal(89M + 88.5M + 85M + 0.5M, d.RaceTime);
            // Lap 3 is invalid, so lap 2 is the session best, with sector 3 of 88.5 − 29 − 30 =
            // 29.5.
            Assert.Equal((2, 88.5M, 29.5M), (d.SessionBestLap.LapNumber, d.SessionBestLap.LapTime, d.SessionBestLap.Sector3Time));
            Assert.Equal(88.5M, d.PersonalBestLap.LapTime);
            // Best valid sectors: 29 and 30 from lap 2 and 28 from lap 1, giving 87. The invalid
            // lap 3 sectors (28, 29) are ignored.
            Assert.Equal((29M, 30M, 28M, 87M), (d.TheoreticalBestLap.Sector1Time, d.TheoreticalBestLap.Sector2Time,
                d.TheoreticalBestLap.Sector3Time, d.TheoreticalBestLap.LapTime));

            // the game's own best lap time (ACC) points back at the lap holding that time
            d.UpdateSessionBestLapFromLapTimeOnly(89M, false);
            // A lap time of 89 matches lap 1, so the session best moves to lap 1 with its sector 1
            // time of 30.
            Assert.Equal((1, 30M), (d.SessionBestLap.LapNumber, d.SessionBestLap.Sector1Time));
        }

        [Fact]
        public void RaceStatisticsGiveGapsAndNamesByPosition()
        {
            var t = new Telemetry();
            t.Track.TrackLength = 1000M;
            // Every car is timed at 10 m per second into its lap, so a gap of 200 m reads as 20 s.
            Driver Car(string name, int position, int lap, decimal distance, decimal lastLapTime)
            {
                var d = t.GetOrCreateDriver(name, name, false);
                d.CurrentPosition = position;
                d.CurrentLapNum = lap;
                d.LapDistanceM = distance;
                d.CurrentLapTime = distance / 10M;
                if (lastLapTime > 0)
                    d.GetOrCreateLapInfo(lap - 1).UpdateTiming(0, lastLapTime, 0, 0, 0);
                return d;
            }

            // given out of order, as ACC fills RaceOrder; C is a lap down on B
            var c = Car("C", 3, 1, 900M, 0M);
            var a = Car("A", 1, 3, 500M, 100M);
            var b = Car("B", 2, 3, 300M, 100M);
            t.RaceOrder[0] = c;
            t.RaceOrder[1] = a;
            t.RaceOrder[2] = b;
            t.UpdateRaceStatistics();

            // A leads and has no one ahead. B is 500 − 300 = 200 m back, giving −20 s.
            Assert.Equal(("", "B", 0M, -20M), (a.DriverAheadName, a.DriverBehindName, a.DeltaDriverAhead, a.DeltaDriverBehind));
            Assert.Equal(("A", "C", 20M, 20M), (b.DriverAheadName, b.DriverBehindName, b.DeltaDriverAhead, b.DeltaRaceLeader));
            // B covers 2 × 1000 + 300 = 2300 m against C's 900 m. The 1400 m gap gives 140 s and
            // one whole lap.
            Assert.Equal((-140M, 1M), (b.DeltaDriverBehind, b.DeltaDriverBehindLaps));
            // C trails A's 2500 m by 1600 m, which is 160 s.
            Assert.Equal((140M, -1M, 160M), (c.DeltaDriverAhead, c.DeltaDriverAheadLaps, c.DeltaRaceLeader));
            // No driver was created as the player.
            Assert.Null(t.Player);
        }

        [Fact]
        public void PerLapStatisticsComeFromThePlayersCar()
        {
            var t = new Telemetry();
            var d = t.GetOrCreateDriver("0", "Me", true);
            d.Car = t.Car;
            // Every frame is a sector-1 update, so a new lap number closes the previous lap with
            // 90 s.
            void Frame(int lap, decimal lapTime, decimal kph, sbyte gear, ushort rpm, decimal throttle, decimal fuel, bool inPits = false)
            {
                t.Car.SpeedKPH = kph;
                t.Car.Gear = gear;
                t.Car.RPM = rpm;
                t.Car.ThrottlePct = throttle;
                t.Car.FuelLevel = fuel;
                LapData(t, d, lap, 1, lapTime, lastLapTime: 90M, inPits: inPits);
            }

            Frame(1, 1M, 60M, 2, 5000, 100M, 50M, inPits: true);
            Frame(1, 10M, 150M, 4, 8000, 50M, 49.5M);
            Frame(2, 1M, 100M, 3, 6000, 100M, 49M);
            Frame(2, 30M, 200M, 5, 7000, 100M, 48M);
            Frame(2, 60M, 250M, 5, 7500, 0M, 47M);
            Frame(2, 80M, 80M, 2, 4000, 0M, 46.5M);
            Frame(3, 1M, 90M, 2, 4500, 100M, 46.4M);

            var lap = d.LastLap;
            // Lap 2's four frames give speeds 100, 200, 250 and 80, so the minimum is 80, the
            // maximum 250 and the average 630 / 4 = 157.5.
            Assert.Equal((80M, 250M, 157.5M), (lap.MinSpeedKPH, lap.MaxSpeedKPH, lap.AvgSpeedKPH));
            // Throttle is at 100 in two of the four frames, which gives 50 percent. Gear 5 peaks
            // at 7500 RPM.
            Assert.Equal((5, (ushort)7500, (ushort)7500, 50), (lap.TopGear, lap.TopGearMaxRPM, lap.MaxRPM, lap.LapPctFullThrottle));
            // Fuel falls from 49 at lap 2's first frame to 46.5 at its last. Over the 90 s lap,
            // 2.5 L × 60 / 90 gives the per-minute figure.
            Assert.Equal((2.5M, 2.5M * 60M / 90M), (lap.FuelUsageLPerLap, lap.FuelUsageLPerMin));
            // The average equals the last lap's value, so lap 1's 0.5 L does not enter it.
            Assert.Equal((2.5M, 2.5M), (d.FuelUseLPerLapLast, d.FuelUseLPerLapAvg));
            // Lap 1 began in the pits, so it is a pit-out lap.
            Assert.Equal((true, false, false), (d.GetLapInfoIfExists(1).PitOut, lap.PitOut, lap.PitIn));
            Assert.Equal(2, d.TyreAge);
            // The car's minimums and maximums span every frame, including the 60 km/h pit frame.
            Assert.Equal((60M, 250M), (t.Car.Minimums.SpeedKPH, t.Car.Maximums.SpeedKPH));
        }
    }
}
