/*
 * Reads one fixed-layout car-state packet into private fields and copies them onto a shared
 * Telemetry model. Populate takes a reader at position 0 over a stream exactly _PACKET_SIZE_ bytes
 * long, reads every field in packet order, and throws if the length or the final position is off.
 * Update then maps the stored values onto session data, car data and, when playerName names a
 * known driver, that driver's lap and position data. Values the packet lacks are filled with
 * constants or RPM-based estimates. Update raises telemetry.Car.MaxRPM and NumGears but never
 * lowers them, so those carry over between packets.
 */
using System;
using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ACUDP.Helpers;

namespace TelemetryInterfaces.ACUDP.Packets
{
    /// <summary>
    /// http://www.assettocorsa.net/forum/index.php?threads/new-shared-memory-memory-mapped-file-variable-definition.2399/
    /// </summary>
    public class ACUDP_RTCarInfo
    {
        /// <summary>
        /// Radians per second to Revolutions / sec
        /// </summary>
        private const double _rad2rev = 0.159155;
        
        /// <summary>
        /// Sum of the reads in Populate: 4+4+12+8+12+16+28 bytes of scalars, 14 four-wheel float
        /// arrays (224), position and slope (8) and coordinates (12) make 328.
        /// </summary>
        public static int _PACKET_SIZE_ = 328; // bytes

        private bool _bReserved1;
        private bool _bReserved2;
        private bool _isFinalisedForSelvoVan;

        #region Basic memory format

        /// <summary>
        /// Set by Populate once every field has been read.
        /// </summary>
        public bool Initialised { get; set; }

        /// <summary>
        /// First four bytes of the packet, decoded as two UTF-16 characters without formatting.
        /// </summary>
        string Identifier { get; set; }

        int Size { get; set; }

        float _speed_Kmh { get; set; }
        float _speed_Mph { get; set; }
        float _speed_Ms { get; set; }

        bool _bIsAbsEnabled { get; set; }
        bool _bIsAbsInAction { get; set; }
        bool _bIsTcInAction { get; set; }
        bool _bIsTcEnabled { get; set; }
        bool _bIsInPit { get; set; }
        bool _bIsEngineLimiterOn { get; set; }

        float accG_vertical { get; set; }
        float  accG_horizontal { get; set; }
        float  accG_frontal { get; set; }

        int   _lapTime { get; set; }
        /// <summary>
        /// Lap times arrive as integer milliseconds, so 83456 becomes 83.456 seconds.
        /// </summary>
        public decimal LapTime {  get { return _lapTime * 0.001M; } }

        int  _lastLap { get; set; }
        /// <summary>
        /// Same millisecond scaling; Update passes it on as the previous lap only once LapNumber is
        /// above 1.
        /// </summary>
        public decimal LastLapTime { get { return _lastLap * 0.001M; } }

        int   _bestLap { get; set; }
        int   _lapCount { get; set; }
        /// <summary>
        /// Adds one to the packet's lap count: a count of 2 gives lap 3.
        /// </summary>
        public int LapNumber { get { return _lapCount + 1; } }

        /// <summary>
        /// Both validity flags simply mirror IsRaceOn.
        /// </summary>
        public bool IsValidStateForTelemetry { get { return IsRaceOn; } }
        public bool IsValidStateForSelvoVan { get { return IsRaceOn; } }

        float _gas { get; set; }
        float _brake { get; set; }
        float _clutch { get; set; }
        float  _engineRPM { get; set; }
        float  _steering { get; set; }
        /// <summary>
        /// Raw gear as read; Update shifts it down by one before reporting.
        /// </summary>
        int    _gear { get; set; }
        float  _cgHeight { get; set; }

        /// <summary>
        /// Each per-wheel array holds four values that Update maps as front-left, front-right,
        /// rear-left, rear-right for indices 0 to 3.
        /// </summary>
        float[] _wheelAngularSpeed { get; set; } = new float[4];

        float[] _slipAngle { get; set; } = new float[4];
        float[] _slipAngle_ContactPatch { get; set; } = new float[4];

        float[] _slipRatio  { get; set; } = new float[4];
        float[] _tyreSlip  { get; set; } = new float[4];
        float[] _ndSlip  { get; set; } = new float[4];

        float[] _load  { get; set; } = new float[4];
        float[] _Dy  { get; set; } = new float[4];
        float[] _Mz  { get; set; } = new float[4];

        float[] _tyreDirtyLevel  { get; set; } = new float[4];

        float[] _camberRAD  { get; set; } = new float[4];

        float[] _tyreRadius  { get; set; } = new float[4];
        float[] _tyreLoadedRadius  { get; set; } = new float[4];
        float[] _suspensionHeight { get; set; } = new float[4];

        /// <summary>
        /// Update scales this by 100 for lap progress and by track length for lap distance.
        /// </summary>
        float _carPositionNormalized { get; set; }
        float _carSlope { get; set; }
        float[] _carCoordinates { get; set; } = new float[3];

        /// <summary>
        /// Defaults to true and is not read from the packet, so Update reports a racing session
        /// unless a caller changes it.
        /// </summary>
        public bool IsRaceOn { get; set; } = true;

        #endregion

        object _lock = new object();

        public ACUDP_RTCarInfo() { }

        #region IPopulatable
        /// <summary>
        /// Reads must stay in exactly this order, since each one consumes the next bytes of the
        /// packet layout.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            // A stream not at 0, or not exactly one packet long, is rejected before any field is
            // read, so each packet needs its own stream or a rewind.
            if (r.BaseStream.Position != 0)
            {
                throw new Exception("Populate(r): Unexpected stream position, expected 0!");
            }
            else if (r.BaseStream.Length != _PACKET_SIZE_)
            {
                throw new InvalidDataException("Populate(r): Unexpected stream length! " + r.BaseStream.Length + " != " + _PACKET_SIZE_);
            }

            // ExtractString drops anything from a '%' onwards and leaves the text unformatted.
            this.Identifier = StringHelper.ExtractString(r.ReadBytes(4), false);

            this.Size = r.ReadInt32();
            _speed_Kmh = r.ReadSingle();
            _speed_Mph = r.ReadSingle();
            _speed_Ms = r.ReadSingle();
            // Each flag takes one byte; ReadBoolean treats any non-zero byte as true.
            _bIsAbsEnabled = r.ReadBoolean();
            _bIsAbsInAction = r.ReadBoolean();
            _bIsTcInAction = r.ReadBoolean();
            _bIsTcEnabled = r.ReadBoolean();
            _bIsInPit = r.ReadBoolean();
            _bIsEngineLimiterOn = r.ReadBoolean();

            // These two bytes must still be consumed so the float fields after them line up with
            // the layout.
            _bReserved1 = r.ReadBoolean();
            _bReserved2 = r.ReadBoolean();

            accG_vertical = r.ReadSingle();
            accG_horizontal = r.ReadSingle();
            accG_frontal = r.ReadSingle();

            _lapTime = r.ReadInt32();
            _lastLap = r.ReadInt32();
            _bestLap = r.ReadInt32();
            _lapCount = r.ReadInt32();

            _gas = r.ReadSingle();
            _brake = r.ReadSingle();
            _clutch = r.ReadSingle();
            _engineRPM = r.ReadSingle();
            _steering = r.ReadSingle();
            _gear = r.ReadInt32();
            _cgHeight = r.ReadSingle();

            // Wheel ang velocities
            for (int i = 0; i < 4; i++)
            {
                _wheelAngularSpeed[i] = r.ReadSingle();
            }

            // Single Slip angle
            for (int i = 0; i < 4; i++)
            {
                _slipAngle[i] = r.ReadSingle();
            }

            // Double Slip angle
            for (int i = 0; i < 4; i++)
            {
                _slipAngle_ContactPatch[i] = r.ReadSingle();
            }
            
            // Slip ratio
            for (int i = 0; i < 4; i++)
            {
                _slipRatio[i] = r.ReadSingle();
            }

            // TyreSlip
            for (int i = 0; i < 4; i++)
            {
                _tyreSlip[i] = r.ReadSingle();
            }

            // NDSlip
            for (int i = 0; i < 4; i++)
            {
                _ndSlip[i] = r.ReadSingle();
            }

            // Load
            for (int i = 0; i < 4; i++)
            {
                _load[i] = r.ReadSingle();
            }
            // Dy
            for (int i = 0; i < 4; i++)
            {
                _Dy[i] = r.ReadSingle();
            }
            // Mz
            for (int i = 0; i < 4; i++)
            {
                _Mz[i] = r.ReadSingle();
            }

            // Dirty level
            for (int i = 0; i < 4; i++)
            {
                _tyreDirtyLevel[i] = r.ReadSingle();
            }
            
            // Camberrad
            for (int i = 0; i < 4; i++)
            {
                _camberRAD[i] = r.ReadSingle();
            }
            
            // Tyre radius
            for (int i = 0; i < 4; i++)
            {
                _tyreRadius[i] = r.ReadSingle();
            }
            // Tyre radius loaded
            for (int i = 0; i < 4; i++)
            {
                _tyreLoadedRadius[i] = r.ReadSingle();
            }

            // Suspension travel 
            for (int i = 0; i < 4; i++)
            {
                _suspensionHeight[i] = r.ReadSingle();
            }

            _carPositionNormalized = r.ReadSingle();
            _carSlope = r.ReadSingle();

            // Car coordinates
            for (int i = 0; i < 3; i++)
            {
                _carCoordinates[i] = r.ReadSingle();
            }
            this.Initialised = true;

            // Confirms exactly 328 bytes were consumed, so adding or removing a read above without
            // changing _PACKET_SIZE_ throws here.
            if (r.BaseStream.Position != _PACKET_SIZE_)
            {
                throw new InvalidDataException("Populate(r): Unexpected stream position! " + r.BaseStream.Position + " != " + _PACKET_SIZE_);
            }
        }
        #endregion

        /// <summary>
        /// Driver-specific values are written only when playerName is non-empty and already a key
        /// in telemetry.Drivers; the session and car values are written every time.
        /// </summary>
        public void Update(Telemetry telemetry, string playerName)
        {
            telemetry.IsValidStateForSelvoVan = this.IsValidStateForSelvoVan;

            #region Session Info
            telemetry.GameVersion = "";
            // Game, race and session states are all derived from IsRaceOn alone.
            telemetry.SessionInfo.GameState = this.IsRaceOn ? GameStates.Racing : GameStates.InMenus;
            telemetry.SessionInfo.RaceState = this.IsRaceOn ? RaceStates.Racing : RaceStates.NoSession;
            telemetry.SessionInfo.SessionType = this.IsRaceOn ? SessionTypes.Race : SessionTypes.Unknown;

            // The packet carries no session timing, so remaining time is -1 and the session is
            // marked as not time-based.
            telemetry.SessionInfo.SessionTimeRemaining = -1;
            telemetry.SessionInfo.IsTimeBasedSession = false;
            #endregion

            #region Car data

            // Negative RPM is clamped to 0, and the fraction is dropped by the UInt16 cast.
            telemetry.Car.RPM = (UInt16)(_engineRPM < 0 ? 0 : _engineRPM);

            // The packet carries no maximum RPM, so the highest RPM seen stands for it.
            telemetry.Car.MaxRPM = Math.Max(telemetry.Car.MaxRPM, telemetry.Car.RPM);
            // With MaxRPM 8000, shiftOn is 7200: RPM above 7200 gives 100, RPM 6700 gives (6700 -
            // 6200) * 0.1 = 50, and below 6200 gives 0. Any new peak RPM above zero lights it
            // fully, because MaxRPM has just become equal to it.
            int shiftOn = (int)(telemetry.Car.MaxRPM * 0.9);
            if (telemetry.Car.RPM > shiftOn)
            {
                telemetry.Car.ShiftIndicatorPercentage = 100;
            }
            else if (telemetry.Car.RPM >= shiftOn - 1000)
            {
                telemetry.Car.ShiftIndicatorPercentage = (decimal)((telemetry.Car.RPM - (shiftOn - 1000)) * 0.1);
            }
            else
            {
                telemetry.Car.ShiftIndicatorPercentage = 0;
            }

            // Only the horizontal and frontal accelerations are passed on, as lateral and
            // longitudinal G.
            telemetry.Car.GForceLat = this.accG_horizontal;
            telemetry.Car.GForceLong = this.accG_frontal;

            telemetry.Car.ABS.IsEquipped = this._bIsAbsEnabled;
            telemetry.Car.ABS.IsEngaged = this._bIsAbsInAction;

            telemetry.Car.TC.IsEquipped = this._bIsTcEnabled;
            telemetry.Car.TC.IsEngaged = this._bIsTcInAction;

            // The limiter is always reported as fitted; it is allowed only while the car is in the
            // pits.
            telemetry.Car.PitLimiter.IsEquipped = true;
            telemetry.Car.PitLimiter.IsAllowed = this._bIsInPit;
            telemetry.Car.PitLimiter.IsEngaged = this._bIsEngineLimiterOn;

            // Speed is rounded to one decimal place.
            telemetry.Car.SpeedKPH = (decimal)System.Math.Round(_speed_Kmh, 1);

            #region Wheel angular velocity to RPS

            // _rad2rev is about 1/(2π), so 62.83 rad/s becomes about 10 revolutions per second.
            telemetry.Car.FrontLeft.WheelRevolutionsPerSecond = (decimal)(_wheelAngularSpeed[0] * _rad2rev);
            telemetry.Car.FrontRight.WheelRevolutionsPerSecond = (decimal)(_wheelAngularSpeed[1] * _rad2rev);
            telemetry.Car.RearLeft.WheelRevolutionsPerSecond = (decimal)(_wheelAngularSpeed[2] * _rad2rev);
            telemetry.Car.RearRight.WheelRevolutionsPerSecond = (decimal)(_wheelAngularSpeed[3] * _rad2rev);
            #endregion

            // Slip ratio, slip angle and tyre slip are each rounded to two decimals.
            telemetry.Car.FrontLeft.TyreSlipRatio = (float)System.Math.Round(_slipRatio[0], 2);
            telemetry.Car.FrontRight.TyreSlipRatio = (float)System.Math.Round(_slipRatio[1], 2);
            telemetry.Car.RearLeft.TyreSlipRatio = (float)System.Math.Round(_slipRatio[2], 2);
            telemetry.Car.RearRight.TyreSlipRatio = (float)System.Math.Round(_slipRatio[3], 2);

            telemetry.Car.FrontLeft.TyreSlipAngle = (float)System.Math.Round(_slipAngle[0], 2);
            telemetry.Car.FrontRight.TyreSlipAngle = (float)System.Math.Round(_slipAngle[1], 2);
            telemetry.Car.RearLeft.TyreSlipAngle = (float)System.Math.Round(_slipAngle[2], 2);
            telemetry.Car.RearRight.TyreSlipAngle = (float)System.Math.Round(_slipAngle[3], 2);

            telemetry.Car.FrontLeft.TyreSlip = (float)System.Math.Round(_tyreSlip[0], 2);
            telemetry.Car.FrontRight.TyreSlip = (float)System.Math.Round(_tyreSlip[1], 2);
            telemetry.Car.RearLeft.TyreSlip = (float)System.Math.Round(_tyreSlip[2], 2);
            telemetry.Car.RearRight.TyreSlip = (float)System.Math.Round(_tyreSlip[3], 2);

            // A wheel counts as locked when its slip is positive, the car is moving, throttle is
            // under 40% and brake is over 40%. ThrottlePct and BrakePct are set further down, so
            // these checks see the pedal values from the previous call.
            telemetry.Car.FrontLeft.TyreIsLocked = _tyreSlip[0] > 0 && telemetry.Car.SpeedKPH > 0 && telemetry.Car.ThrottlePct < 40 && telemetry.Car.BrakePct > 40;
            telemetry.Car.FrontRight.TyreIsLocked = _tyreSlip[1] > 0 && telemetry.Car.SpeedKPH > 0 && telemetry.Car.ThrottlePct < 40 && telemetry.Car.BrakePct > 40;
            telemetry.Car.RearLeft.TyreIsLocked = _tyreSlip[2] > 0 && telemetry.Car.SpeedKPH > 0 && telemetry.Car.ThrottlePct < 40 && telemetry.Car.BrakePct > 40;
            telemetry.Car.RearRight.TyreIsLocked = _tyreSlip[3] > 0 && telemetry.Car.SpeedKPH > 0 && telemetry.Car.ThrottlePct < 40 && telemetry.Car.BrakePct > 40;

            // The packet has no fuel data, so level and capacity are fixed at 100.
            telemetry.Car.FuelLevelPct = 100;
            telemetry.Car.FuelLevel = 100;
            telemetry.Car.FuelCapacityL = 100;

            // Pedal inputs are scaled by 100, so a throttle of 0.75 becomes 75%.
            telemetry.Car.ThrottlePct = (decimal)_gas * 100;
            telemetry.Car.BrakePct = (decimal)_brake * 100;
            telemetry.Car.ClutchPct = (decimal)_clutch * 100;

            // Steering is divided by 360 and clamped to ±100%: 90 gives 25, and 540 gives 150,
            // clamped to 100.
            telemetry.Car.SteeringPct = (decimal)Math.Min(100, Math.Max(-100, _steering / 360f * 100));
            // A raw gear of 0 becomes -1 and a raw 1 becomes 0.
            telemetry.Car.Gear = (sbyte)(_gear - 1);
            // NumGears is raised to the highest raw gear seen and is never lowered here.
            if (_gear > telemetry.Car.NumGears) telemetry.Car.NumGears = (byte)_gear;

            telemetry.SessionInfo.SessionNumPlayers = 1;

            #region empty temps
            // Placeholders derived from RPM; at 5000 RPM this gives oil pressure 200, oil temp
            // 130, water pressure 165, water temp 122 (2.5 floored to 2) and fuel pressure 100.
            telemetry.Car.OilPressureKPA = (decimal)(telemetry.Car.RPM * 0.04f);
            telemetry.Car.OilTempC = 120 + Math.Floor(telemetry.Car.RPM * 0.002M);
            telemetry.Car.WaterPressureKPA = (decimal)(telemetry.Car.RPM * 0.033f);
            telemetry.Car.WaterTempC = 120 + Math.Floor(telemetry.Car.RPM * 0.0005M);
            telemetry.Car.FuelPressureKPA = (decimal)(telemetry.Car.RPM * 0.02f);
            #endregion

            #endregion

            #region Driver data
            if (!string.IsNullOrEmpty(playerName) && telemetry.Drivers.ContainsKey(playerName))
            {
                Driver trackedDriver = telemetry.Drivers[playerName];

                // Race position 0, a valid lap and sector 1 are constants, since the packet
                // carries none of them.
                byte trackedDriverPosition = 0;
                bool trackedDriverLapInvalid = false;
                byte currentLapSectorNum = 1;

                trackedDriver.CurrentLapNum = this.LapNumber;
                trackedDriver.CurrentSectorNum = currentLapSectorNum;
                trackedDriver.CurrentLapTime = this.LapTime;
                trackedDriver.CurrentSector1Time = 0;
                trackedDriver.CurrentSector2Time = 0;
                trackedDriver.CurrentSector3Time = 0;
                // Progress stays 0 while track length is zero or negative; otherwise it is the
                // normalized position times 100, clamped to 0–100, so 0.25 gives 25%.
                trackedDriver.LapProgressPct = telemetry.Track.TrackLength <= 0 ? 0 : (Math.Max(0, Math.Min(100, (decimal)(_carPositionNormalized * 100))));
                // Distance is not clamped: a 5000 m track at 0.25 gives 1250 m.
                trackedDriver.LapDistanceM = (decimal)((float)telemetry.Track.TrackLength * _carPositionNormalized);
                trackedDriver.InPits = this._bIsInPit;

                // A previous lap is recorded only once the lap number is above 1.
                if (this.LapNumber > 1)
                {
                    trackedDriver.UpdatePreviousLap(this.LastLapTime, trackedDriverPosition, null);
                }

                trackedDriver.UpdateCurrentLapSectorTime(this.LapNumber, currentLapSectorNum, trackedDriverPosition, 0, trackedDriverLapInvalid, this._bIsInPit);

                // The tracked driver always takes the first slot of RaceOrder, in line with the
                // single-player count set above.
                telemetry.RaceOrder[0] = trackedDriver;

                trackedDriver.X = this._carCoordinates[0];
                trackedDriver.Y = this._carCoordinates[1];
                trackedDriver.Z = this._carCoordinates[2];
            }

            // Runs even when no driver matched, after every value above has been written.
            telemetry.UpdateRaceStatistics();
            #endregion
        }


        #region Diagnostics
        public override string ToString()
        {
            // Shows the raw lap count, not LapNumber, beside the lap time in seconds.
            return "LapCount: " + this._lapCount + ", " + "LapTime: " + LapTime;
        }

        private void DebugOutput(string message)
        {
        }
        #endregion
    }
}
