using System;

namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// One lap of one driver: its timing (seconds), how it ended, and the figures gathered from
    /// the car while it was driven. Also used for best laps, which are copies of a lap.
    /// </summary>
    public class LapInfo
    {
        /// <summary>
        /// Throttle from which a sample counts as full throttle.
        /// </summary>
        private const decimal FullThrottlePct = 99M;

        private int _iSamples;
        private int _iFullThrottleSamples;
        private decimal _dblSpeedSum;
        private decimal _dblStartFuel;
        private bool _bLeftPits;

        public LapInfo()
        {
        }

        internal LapInfo(int lapNumber)
        {
            LapNumber = lapNumber;
        }

        public int LapNumber { get; set; }
        public decimal LapTime { get; set; }
        public decimal Sector1Time { get; set; }
        public decimal Sector2Time { get; set; }
        public decimal Sector3Time { get; set; }
        public bool Invalid { get; set; }
        /// <summary>
        /// True once the game has confirmed the lap's timing (e.g. F1's session history).
        /// </summary>
        public bool LapResultOfficial { get; set; }
        /// <summary>
        /// The driver's position at the end of the lap; 0 while unknown.
        /// </summary>
        public int Position { get; set; }
        /// <summary>
        /// Seconds behind the race leader at the end of the lap.
        /// </summary>
        public decimal DeltaRaceLeader { get; set; }
        /// <summary>
        /// The lap ended in the pits.
        /// </summary>
        public bool PitIn { get; set; }
        /// <summary>
        /// The lap started in the pits.
        /// </summary>
        public bool PitOut { get; set; }
        public TyreSymbol TyreSymbol { get; set; }

        public decimal MinSpeedKPH { get; set; }
        public decimal MaxSpeedKPH { get; set; }
        public decimal AvgSpeedKPH { get; set; }
        public ushort MaxRPM { get; set; }
        /// <summary>
        /// The highest gear used in the lap, and the highest RPM reached in it.
        /// </summary>
        public byte TopGear { get; set; }
        public ushort TopGearMaxRPM { get; set; }
        /// <summary>
        /// Share of the lap's samples at full throttle, 0 to 100.
        /// </summary>
        public byte LapPctFullThrottle { get; set; }
        /// <summary>
        /// Litres used in the lap (so far, for the lap being driven), and per minute of it.
        /// </summary>
        public decimal FuelUsageLPerLap { get; set; }
        public decimal FuelUsageLPerMin { get; set; }

        /// <summary>
        /// Sets the lap's timing as the game reports it. trackIdentifier is taken as the driver's
        /// position at the end of the lap; 0 keeps the position held.
        /// </summary>
        public void UpdateTiming(int trackIdentifier, decimal lapTime, decimal sector1, decimal sector2, decimal sector3, bool isInvalidated = false)
        {
            if (trackIdentifier > 0)
            {
                Position = trackIdentifier;
            }

            LapTime = lapTime;
            Sector1Time = sector1;
            Sector2Time = sector2;
            Sector3Time = sector3;
            Invalid = isInvalidated;
        }

        /// <summary>
        /// Keeps the best of each sector (a time of 0 is no time), and the lap time as their sum
        /// once all three are known.
        /// </summary>
        public void UpdateTimingAsTheoreticalBest(decimal sector1, decimal sector2, decimal sector3)
        {
            Sector1Time = Best(Sector1Time, sector1);
            Sector2Time = Best(Sector2Time, sector2);
            Sector3Time = Best(Sector3Time, sector3);

            if (Sector1Time > 0 && Sector2Time > 0 && Sector3Time > 0)
            {
                LapTime = Sector1Time + Sector2Time + Sector3Time;
            }
        }

        /// <summary>
        /// Sets the compound the lap was driven on. Only the symbol is kept: nothing reads the name.
        /// </summary>
        public void UpdateTyres(string tyreName, TyreSymbol tyreSymbol)
        {
            TyreSymbol = tyreSymbol;
        }

        private static decimal Best(decimal current, decimal value)
            => value > 0 && (current <= 0 || value < current) ? value : current;

        /// <summary>
        /// Notes the driver being in the pits (or not) during this lap: in the pits before the lap
        /// was driven on track makes it an out-lap, after it an in-lap.
        /// </summary>
        internal void NotePits(bool bInPits)
        {
            if (!bInPits)
            {
                _bLeftPits = true;
            }
            else if (_bLeftPits)
            {
                PitIn = true;
            }
            else
            {
                PitOut = true;
            }
        }

        /// <summary>
        /// Adds one sample of the car to the lap's figures. lapTime is the time into the lap.
        /// </summary>
        internal void Sample(CarCommonBase car, decimal lapTime)
        {
            // refuelling starts the count again
            if (_iSamples == 0 || car.FuelLevel > _dblStartFuel)
            {
                _dblStartFuel = car.FuelLevel;
            }

            if (_iSamples == 0 || car.SpeedKPH < MinSpeedKPH)
            {
                MinSpeedKPH = car.SpeedKPH;
            }

            if (car.SpeedKPH > MaxSpeedKPH)
            {
                MaxSpeedKPH = car.SpeedKPH;
            }

            _iSamples++;
            _dblSpeedSum += car.SpeedKPH;
            AvgSpeedKPH = _dblSpeedSum / _iSamples;

            if (car.RPM > MaxRPM)
            {
                MaxRPM = car.RPM;
            }

            if (car.Gear > TopGear)
            {
                TopGear = (byte)car.Gear;
                TopGearMaxRPM = car.RPM;
            }
            else if (car.Gear == TopGear && car.RPM > TopGearMaxRPM)
            {
                TopGearMaxRPM = car.RPM;
            }

            if (car.ThrottlePct >= FullThrottlePct)
            {
                _iFullThrottleSamples++;
            }

            LapPctFullThrottle = (byte)(_iFullThrottleSamples * 100 / _iSamples);

            FuelUsageLPerLap = Math.Max(0M, _dblStartFuel - car.FuelLevel);
            FuelUsageLPerMin = lapTime > 0 ? FuelUsageLPerLap * 60M / lapTime : 0M;
        }

        /// <summary>
        /// Makes this lap a copy of another (timing, outcome and figures).
        /// </summary>
        internal void CopyFrom(LapInfo lap)
        {
            LapNumber = lap.LapNumber;
            LapTime = lap.LapTime;
            Sector1Time = lap.Sector1Time;
            Sector2Time = lap.Sector2Time;
            Sector3Time = lap.Sector3Time;
            Invalid = lap.Invalid;
            LapResultOfficial = lap.LapResultOfficial;
            Position = lap.Position;
            DeltaRaceLeader = lap.DeltaRaceLeader;
            PitIn = lap.PitIn;
            PitOut = lap.PitOut;
            TyreSymbol = lap.TyreSymbol;
            MinSpeedKPH = lap.MinSpeedKPH;
            MaxSpeedKPH = lap.MaxSpeedKPH;
            AvgSpeedKPH = lap.AvgSpeedKPH;
            MaxRPM = lap.MaxRPM;
            TopGear = lap.TopGear;
            TopGearMaxRPM = lap.TopGearMaxRPM;
            LapPctFullThrottle = lap.LapPctFullThrottle;
            FuelUsageLPerLap = lap.FuelUsageLPerLap;
            FuelUsageLPerMin = lap.FuelUsageLPerMin;
        }
    }
}
