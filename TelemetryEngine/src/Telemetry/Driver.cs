using System;
using System.Collections.Concurrent;

namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// One driver in the session: position, lap and sector timing, lap history and the race
    /// figures worked out by Telemetry.UpdateRaceStatistics. Times are in seconds.
    /// </summary>
    public class Driver
    {
        /// <summary>
        /// The lap history. Dashboards read it while the reader writes it, so it is a concurrent one.
        /// </summary>
        private readonly ConcurrentDictionary<int, LapInfo> _laps = new ConcurrentDictionary<int, LapInfo>();
        /// <summary>
        /// Stands in as CurrentLap or LastLap while there is no such lap.
        /// </summary>
        private readonly LapInfo _noLap = new LapInfo();
        private int _iSampledLapNum;
        private bool _bSampledFromLapStart;
        private int _iFuelLaps;
        private decimal _dblFuelPerLapSum;
        private decimal _dblFuelPerMinSum;

        public Driver(string driverID, string driverName, bool isPlayer)
        {
            DriverID = driverID;
            DriverName = "";
            DriverNameShort = "";
            UpdateDriverName(driverName);
            IsPlayer = isPlayer;
        }

        /// <summary>
        /// The key of the driver in Telemetry.Drivers.
        /// </summary>
        internal string DriverID { get; }

        public string DriverName { get; set; }
        /// <summary>
        /// Up to three capitals from the driver's last name, e.g. "HAM".
        /// </summary>
        public string DriverNameShort { get; set; }
        public bool IsPlayer { get; set; }
        /// <summary>
        /// The driver's car. A new driver has a car of its own; the player's reader may set it to
        /// Telemetry.Car.
        /// </summary>
        public Car Car { get; set; } = new Car();
        public RaceStates RaceState { get; set; }
        public Flags Flag { get; set; }
        public bool InPits { get; set; }
        public bool HasLeftSession { get; set; }
        /// <summary>
        /// True once the driver's race state says the race is over for them (finished, completed).
        /// </summary>
        public bool IsFinished { get; set; }
        public int StartingPosition { get; set; }
        public int CurrentPosition { get; set; }
        public int PenaltySeconds { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        /// <summary>
        /// The lap being driven, from 1.
        /// </summary>
        public int CurrentLapNum { get; set; }
        public byte CurrentSectorNum { get; set; }
        public decimal CurrentLapTime { get; set; }
        public bool CurrentLapInvalid { get; set; }
        public decimal CurrentSector1Time { get; set; }
        public decimal CurrentSector2Time { get; set; }
        public decimal CurrentSector3Time { get; set; }
        public decimal LapDistanceM { get; set; }
        public decimal LapProgressPct { get; set; }
        public decimal StintDistanceM { get; set; }
        public decimal ReferenceDeltaTime { get; set; }
        public decimal ReferenceSplitTime { get; set; }
        /// <summary>
        /// Laps completed: the lap being driven less one.
        /// </summary>
        public int LapsCompleted { get; set; }
        /// <summary>
        /// Time driven in the race: the completed laps, plus the lap being driven until finished.
        /// </summary>
        public decimal RaceTime { get; set; }

        /// <summary>
        /// Seconds to the car ahead (0 or more), and laps it is ahead (0 or less).
        /// </summary>
        public decimal DeltaDriverAhead { get; set; }
        public decimal DeltaDriverAheadLaps { get; set; }
        public string DriverAheadName { get; set; } = "";
        /// <summary>
        /// Seconds to the car behind (0 or less), and laps it is behind (0 or more).
        /// </summary>
        public decimal DeltaDriverBehind { get; set; }
        public decimal DeltaDriverBehindLaps { get; set; }
        public string DriverBehindName { get; set; } = "";
        /// <summary>
        /// Seconds behind the race leader.
        /// </summary>
        public decimal DeltaRaceLeader { get; set; }

        /// <summary>
        /// Fuel used in the last lap completed, and the average over the laps completed, per lap
        /// and per minute (litres). Laps not driven from their start are left out.
        /// </summary>
        public decimal FuelUseLPerLapLast { get; set; }
        public decimal FuelUseLPerLapAvg { get; set; }
        public decimal FuelUseLPerMinLast { get; set; }
        public decimal FuelUseLPerMinAvg { get; set; }
        /// <summary>
        /// Laps completed since the driver was last in the pits.
        /// </summary>
        public int TyreAge { get; set; }

        /// <summary>
        /// The lap being driven: the history entry for CurrentLapNum; an empty lap (LapNumber 0)
        /// until the lap has an entry.
        /// </summary>
        public LapInfo CurrentLap => GetLapInfoIfExists(CurrentLapNum) ?? _noLap;
        /// <summary>
        /// The lap before the one being driven; an empty lap (LapNumber 0) until there is one.
        /// </summary>
        public LapInfo LastLap => GetLapInfoIfExists(CurrentLapNum - 1) ?? _noLap;
        /// <summary>
        /// The fastest valid lap of the session (LapNumber 0 until there is one).
        /// </summary>
        public LapInfo SessionBestLap { get; set; } = new LapInfo();
        public LapInfo PersonalBestLap { get; set; } = new LapInfo();
        /// <summary>
        /// The best of each sector, and their sum.
        /// </summary>
        public LapInfo TheoreticalBestLap { get; set; } = new LapInfo();

        /// <summary>
        /// The history entry of a lap, made empty the first time it is asked for.
        /// </summary>
        public LapInfo GetOrCreateLapInfo(int lapNum)
        {
            if (!_laps.TryGetValue(lapNum, out var lap))
            {
                lap = _laps.GetOrAdd(lapNum, new LapInfo(lapNum));
            }

            return lap;
        }

        /// <summary>
        /// The history entry of a lap, or null if there is none.
        /// </summary>
        public LapInfo GetLapInfoIfExists(int lapNum)
        {
            return _laps.TryGetValue(lapNum, out var lap) ? lap : null;
        }

        /// <summary>
        /// Sets the name, and the short name made from it. An empty name is ignored.
        /// </summary>
        public void UpdateDriverName(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                return;
            }

            DriverName = name;
            var words = name.Trim().Split(' ');
            var lastName = words[words.Length - 1];
            DriverNameShort = (lastName.Length > 3 ? lastName.Substring(0, 3) : lastName).ToUpperInvariant();
        }

        /// <summary>
        /// Closes the lap before CurrentLapNum with the time the game reports for it. Call it after
        /// setting CurrentLapNum to the new lap; calling it again with the same values changes
        /// nothing. A time or position of 0 keeps the one held; sector times given override those
        /// gathered, and sector 3 is worked out from the lap time when sectors 1 and 2 are known.
        /// With bUpdateBestLaps a valid lap faster than the session, personal or theoretical best
        /// becomes the new best.
        /// </summary>
        public void UpdatePreviousLap(decimal lapTime, int position, decimal? sector1Time = null, decimal? sector2Time = null, bool bUpdateBestLaps = true)
        {
            if (CurrentLapNum <= 1)
            {
                return;
            }

            var lap = GetOrCreateLapInfo(CurrentLapNum - 1);
            if (lapTime > 0)
            {
                lap.LapTime = lapTime;
            }

            if (position > 0)
            {
                lap.Position = position;
            }

            if (sector1Time > 0)
            {
                lap.Sector1Time = sector1Time.Value;
            }

            if (sector2Time > 0)
            {
                lap.Sector2Time = sector2Time.Value;
            }

            if (lap.Sector3Time <= 0 && lap.Sector1Time > 0 && lap.Sector2Time > 0 && lap.LapTime > lap.Sector1Time + lap.Sector2Time)
            {
                lap.Sector3Time = lap.LapTime - lap.Sector1Time - lap.Sector2Time;
            }

            if (bUpdateBestLaps)
            {
                UpdateBestLaps(lap);
            }
        }

        /// <summary>
        /// Records a sector of a lap as the driver completes it: completedSectorNum (1 to 3) gets
        /// sectorTime (0 is no time). An invalid lap stays invalid; a position above 0 is kept as
        /// the lap's; being in the pits marks the lap as an out-lap or in-lap.
        /// </summary>
        public void UpdateCurrentLapSectorTime(int lapNum, int completedSectorNum, byte position, decimal sectorTime, bool lapInvalid, bool inPits)
        {
            var lap = GetOrCreateLapInfo(lapNum);
            if (sectorTime > 0)
            {
                switch (completedSectorNum)
                {
                    case 1:
                        lap.Sector1Time = sectorTime;
                        break;
                    case 2:
                        lap.Sector2Time = sectorTime;
                        break;
                    case 3:
                        lap.Sector3Time = sectorTime;
                        break;
                }
            }

            if (lapInvalid)
            {
                lap.Invalid = true;
            }

            if (position > 0)
            {
                lap.Position = position;
            }

            lap.NotePits(inPits);
        }

        /// <summary>
        /// Sets the session best lap as the game reports it, even when slower than the one held
        /// (the game may have struck a lap off). The figures of the lap come from the history when
        /// it holds that lap. bIsOfficial marks the timing as confirmed. The personal and
        /// theoretical bests follow when beaten.
        /// </summary>
        public void UpdateSessionBestLap(ushort lapNumber, decimal lapTime, decimal sector1, decimal sector2, decimal sector3, bool bIsOfficial = true)
        {
            var lap = GetLapInfoIfExists(lapNumber);
            if (lap != null)
            {
                SessionBestLap.CopyFrom(lap);
            }

            SessionBestLap.LapNumber = lapNumber;
            SessionBestLap.UpdateTiming(0, lapTime, sector1, sector2, sector3, false);
            SessionBestLap.LapResultOfficial = bIsOfficial;

            if (PersonalBestLap.LapTime <= 0 || lapTime < PersonalBestLap.LapTime)
            {
                PersonalBestLap.CopyFrom(SessionBestLap);
            }

            TheoreticalBestLap.UpdateTimingAsTheoreticalBest(sector1, sector2, sector3);
        }

        /// <summary>
        /// Sets the session best lap from the game's best time alone. The lap of the history with
        /// that time gives the lap number, sectors and figures; without one only the time is kept.
        /// A time of 0 is ignored.
        /// </summary>
        public void UpdateSessionBestLapFromLapTimeOnly(decimal lapTime, bool bIsOfficial = false)
        {
            if (lapTime <= 0)
            {
                return;
            }

            LapInfo match = null;
            foreach (var lap in _laps)
            {
                if (lap.Value.LapTime == lapTime && (match == null || lap.Key < match.LapNumber))
                {
                    match = lap.Value;
                }
            }

            if (match != null)
            {
                SessionBestLap.CopyFrom(match);
                SessionBestLap.Invalid = false;
            }
            else
            {
                SessionBestLap.CopyFrom(_noLap);
                SessionBestLap.LapTime = lapTime;
            }

            SessionBestLap.LapResultOfficial = bIsOfficial;

            if (PersonalBestLap.LapTime <= 0 || lapTime < PersonalBestLap.LapTime)
            {
                PersonalBestLap.CopyFrom(SessionBestLap);
            }
        }

        /// <summary>
        /// A valid timed lap that beats (or is) the session or personal best becomes it, and its
        /// sectors feed the theoretical best.
        /// </summary>
        private void UpdateBestLaps(LapInfo lap)
        {
            if (lap.LapTime <= 0 || lap.Invalid)
            {
                return;
            }

            if (SessionBestLap.LapTime <= 0 || lap.LapTime < SessionBestLap.LapTime || SessionBestLap.LapNumber == lap.LapNumber)
            {
                SessionBestLap.CopyFrom(lap);
            }

            if (PersonalBestLap.LapTime <= 0 || lap.LapTime < PersonalBestLap.LapTime || PersonalBestLap.LapNumber == lap.LapNumber)
            {
                PersonalBestLap.CopyFrom(lap);
            }

            TheoreticalBestLap.UpdateTimingAsTheoreticalBest(lap.Sector1Time, lap.Sector2Time, lap.Sector3Time);
        }

        /// <summary>
        /// One frame of the driver's lap figures: closes the previous lap when CurrentLapNum has
        /// moved on, then notes pits, validity, position and gap on the lap being driven, and
        /// samples car (the player's car; null for others) into it.
        /// </summary>
        internal void UpdateStatistics(CarCommonBase car)
        {
            if (CurrentLapNum <= 0)
            {
                return;
            }

            if (CurrentLapNum != _iSampledLapNum)
            {
                if (_iSampledLapNum > 0 && CurrentLapNum > _iSampledLapNum)
                {
                    CloseLap(GetLapInfoIfExists(_iSampledLapNum));
                }

                // the first lap seen may have been joined part way through
                _bSampledFromLapStart = _iSampledLapNum > 0 && CurrentLapNum == _iSampledLapNum + 1;
                _iSampledLapNum = CurrentLapNum;
            }

            LapsCompleted = CurrentLapNum - 1;
            if (InPits)
            {
                TyreAge = 0;
            }

            var lap = GetOrCreateLapInfo(CurrentLapNum);
            lap.NotePits(InPits);
            if (CurrentLapInvalid)
            {
                lap.Invalid = true;
            }

            if (CurrentPosition > 0)
            {
                lap.Position = CurrentPosition;
            }

            lap.DeltaRaceLeader = DeltaRaceLeader;
            if (car != null && CurrentLapTime > 0)
            {
                lap.Sample(car, CurrentLapTime);
            }

            RaceTime = IsFinished ? 0M : CurrentLapTime;
            for (var i = 1; i < CurrentLapNum; i++)
            {
                RaceTime += GetLapInfoIfExists(i)?.LapTime ?? 0M;
            }
        }

        private void CloseLap(LapInfo lap)
        {
            if (lap == null)
            {
                return;
            }

            if (lap.LapTime > 0 && lap.FuelUsageLPerLap > 0)
            {
                lap.FuelUsageLPerMin = lap.FuelUsageLPerLap * 60M / lap.LapTime;
            }

            if (_bSampledFromLapStart && lap.FuelUsageLPerLap > 0)
            {
                FuelUseLPerLapLast = lap.FuelUsageLPerLap;
                FuelUseLPerMinLast = lap.FuelUsageLPerMin;
                _iFuelLaps++;
                _dblFuelPerLapSum += lap.FuelUsageLPerLap;
                _dblFuelPerMinSum += lap.FuelUsageLPerMin;
                FuelUseLPerLapAvg = _dblFuelPerLapSum / _iFuelLaps;
                FuelUseLPerMinAvg = _dblFuelPerMinSum / _iFuelLaps;
            }

            if (!InPits)
            {
                TyreAge++;
            }

            // a best lap set as the lap ended was copied before its figures were final
            if (SessionBestLap.LapNumber == lap.LapNumber && SessionBestLap.LapTime == lap.LapTime)
            {
                SessionBestLap.CopyFrom(lap);
            }

            if (PersonalBestLap.LapNumber == lap.LapNumber && PersonalBestLap.LapTime == lap.LapTime)
            {
                PersonalBestLap.CopyFrom(lap);
            }
        }
    }
}
