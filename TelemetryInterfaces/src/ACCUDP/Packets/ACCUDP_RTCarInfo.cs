/*
 * Turns one fixed-size real-time car packet into shared telemetry in two steps. Populate reads the
 * raw bytes into private fields in wire order. It needs a reader at the start of a stream of
 * exactly _PACKET_SIZE_ bytes. Update then maps those fields onto a TelemetryEngine Telemetry
 * object: it converts units, derives values the packet lacks, and fills the named player's lap
 * data when that player is already known.
 */
using System;
using System.IO;

namespace TelemetryInterfaces.ACCUDP.Packets
{
    /// <summary>
    /// Represents Real-Time Car Info.
    /// </summary>
    public class ACCUDP_RTCarInfo
    {
        #region Public Vars

        /// <summary>
        /// Packet Size
        /// </summary>
        public static int _PACKET_SIZE_ = 328;

        /// <summary>
        /// Determines if a Race is taking place.
        /// </summary>
        public bool IsRaceOn { get; set; } = true;

        /// <summary>
        /// Determines whether the packet data has been initialised.
        /// </summary>
        public bool Initialised { get; set; } = false;

        private object _lock = new object();

        #endregion Public Vars

        #region Private Vars

        /// <summary>
        /// Roughly 1/(2π), so an angular speed in radians per second times this gives revolutions
        /// per second; for example, 62.83 rad/s × 0.159155 ≈ 10.0 rev/s.
        /// </summary>
        private const double _rad2rev = 0.159155;

        /// <summary>
        /// Populate fills the two reserved flags only so the reader moves past their two bytes; no
        /// other member reads them.
        /// </summary>
        private bool _bReserved1 = false, _bReserved2 = false,
                     _isFinalisedForSelvoVan = false;

        // ACC native stuff.
        private string Identifier { get; set; }
        private int Size { get; set; }

        private float _speed_Kmh { get; set; }
        private float _speed_Mph { get; set; }
        private float _speed_Ms { get; set; }

        private bool _bIsAbsEnabled { get; set; }
        private bool _bIsAbsInAction { get; set; }
        private bool _bIsTcInAction { get; set; }
        private bool _bIsTcEnabled { get; set; }
        private bool _bIsInPit { get; set; }
        private bool _bIsEngineLimiterOn { get; set; }

        private float accG_vertical { get; set; }
        private float accG_horizontal { get; set; }
        private float accG_frontal { get; set; }

        private int _lapTime { get; set; }
        /// <summary>
        /// The packet carries lap times as integer milliseconds, and multiplying by 0.001 gives
        /// seconds, so 83456 becomes 83.456.
        /// </summary>
        public decimal LapTime { get { return (decimal)_lapTime * 0.001M; } }

        private int _lastLap { get; set; }
        public decimal LastLapTime { get { return (decimal)_lastLap * 0.001M; } }

        private int _bestLap { get; set; }
        private int _lapCount { get; set; }

        private float _gas          { get; set; }
        private float _brake        { get; set; }
        private float _clutch       { get; set; }

        private float _engineRPM    { get; set; }
        private float _steering     { get; set; }

        private int _gear           { get; set; }

        /// <summary>
        /// Each per-wheel array holds four values in the order front-left, front-right, rear-left,
        /// rear-right, which is how Update indexes them.
        /// </summary>
        private float[] _wheelAngularSpeed { get; set; } = new float[4];
        private float[] _slipAngle { get; set; } = new float[4];
        private float[] _slipAngle_ContactPatch { get; set; } = new float[4];
        private float[] _slipRatio { get; set; } = new float[4];
        private float[] _tyreSlip { get; set; } = new float[4];
        private float[] _ndSlip { get; set; } = new float[4];
        private float[] _load { get; set; } = new float[4];
        private float[] _Dy { get; set; } = new float[4];
        private float[] _Mz { get; set; } = new float[4];
        private float[] _tyreDirtyLevel { get; set; } = new float[4];
        private float[] _camberRAD { get; set; } = new float[4];
        private float[] _tyreRadius { get; set; } = new float[4];
        private float[] _tyreLoadedRadius { get; set; } = new float[4];
        private float[] _suspensionHeight { get; set; } = new float[4];
        private float _cgHeight { get; set; }

        private float _carPositionNormalized { get; set; }
        private float _carSlope { get; set; }
        private float[] _carCoordinates { get; set; } = new float[3];

        // SelvoVan stuff.
        public int LapNumber { get { return _lapCount + 1; } }

        /// <summary>
        /// Both properties simply mirror IsRaceOn, which starts true and is not changed by
        /// Populate.
        /// </summary>
        public bool IsValidStateForTelemetry { get { return IsRaceOn; } }
        public bool IsValidStateForSelvoVan { get { return IsRaceOn; } }

        #endregion Private Vars

        #region Public Methods

        /// <summary>
        /// Reads incoming UDP packet data.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            // The reader must sit at offset 0 over a stream holding exactly one packet; anything
            // else throws before any field is changed.
            if (r.BaseStream.Position != 0)
            {
                throw new Exception("Populate(r): Unexpected stream position, expected 0!");
            }

            else if (r.BaseStream.Length != _PACKET_SIZE_)
            {
                throw new InvalidDataException(string.Format("Populate(r): Unexpected stream length! {0} != {1}", r.BaseStream.Length, _PACKET_SIZE_));
            }

            // ACC native stuff.
            Identifier = Helpers.StringHelper.ExtractString(r.ReadBytes(4), false);
            // BinaryReader reads little-endian values, where each Int32 and Single takes four
            // bytes and each Boolean takes one, so this sequence must match the packet layout
            // exactly or every later field shifts.
            Size = r.ReadInt32();

            _speed_Kmh = r.ReadSingle();
            _speed_Mph = r.ReadSingle();
            _speed_Ms = r.ReadSingle();

            _bIsAbsEnabled = r.ReadBoolean();
            _bIsAbsInAction = r.ReadBoolean();
            _bIsTcInAction = r.ReadBoolean();
            _bIsTcEnabled = r.ReadBoolean();
            _bIsInPit = r.ReadBoolean();
            _bIsEngineLimiterOn = r.ReadBoolean();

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

            // Fourteen per-wheel blocks follow, each of four floats (16 bytes, 224 in all), and
            // their order here decides which block each array receives.
            for (var i = 0; i < 4; i++)
            {
                _wheelAngularSpeed[i] = r.ReadSingle();
            }
                
            for (var i = 0; i < 4; i++)
            {
                _slipAngle[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _slipAngle_ContactPatch[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _slipRatio[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _tyreSlip[i] = r.ReadSingle();
            }    

            for (var i = 0; i < 4; i++)
            {
                _ndSlip[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _load[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _Dy[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _Mz[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _tyreDirtyLevel[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _camberRAD[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _tyreRadius[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _tyreLoadedRadius[i] = r.ReadSingle();
            }

            for (var i = 0; i < 4; i++)
            {
                _suspensionHeight[i] = r.ReadSingle();
            }

            _carPositionNormalized = r.ReadSingle();
            _carSlope = r.ReadSingle();

            for (var i = 0; i < 3; i++)
            {
                _carCoordinates[i] = r.ReadSingle();
            }

            Initialised = true;

            // Initialised is already true by this point. The reads above total 8 + 12 + 8 + 12 +
            // 16 + 12 + 16 + 224 + 8 + 12 = 328 bytes, so this check fails only if that sequence
            // changes.
            if (r.BaseStream.Position != _PACKET_SIZE_)
            {
                throw new InvalidDataException(string.Format("Populate(r): Unexpected stream position! {0} != {1}", r.BaseStream.Position, _PACKET_SIZE_));
            }    
        }

        /// <summary>
        /// Maps whatever Populate last read, or zero defaults if it never ran. MaxRPM and NumGears
        /// carry across calls and only grow.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry, string playerName)
        {
            telemetry.IsValidStateForSelvoVan = this.IsValidStateForSelvoVan;
            telemetry.GameVersion = "";

            // IsRaceOn chooses between two fixed sets of states: Racing, Racing and Race when
            // true, or Garage, Unknown and Solo when false.
            telemetry.SessionInfo.GameState = this.IsRaceOn ? TelemetryEngine.Telemetry.GameStates.Racing : TelemetryEngine.Telemetry.GameStates.Garage;
            telemetry.SessionInfo.RaceState = this.IsRaceOn ? TelemetryEngine.Telemetry.RaceStates.Racing : TelemetryEngine.Telemetry.RaceStates.Unknown;

            telemetry.SessionInfo.SessionType = this.IsRaceOn ? TelemetryEngine.Telemetry.SessionTypes.Race : TelemetryEngine.Telemetry.SessionTypes.Solo;
            telemetry.SessionInfo.SessionTimeRemaining = -1M;
            telemetry.SessionInfo.IsTimeBasedSession = false;

            // Negative readings clamp to zero and the cast drops the fraction, so 6543.9 becomes
            // 6543.
            telemetry.Car.RPM = (UInt16)(this._engineRPM < 0 ? 0 : this._engineRPM);

            // The packet carries no maximum RPM, so the highest RPM seen stands for it.
            telemetry.Car.MaxRPM = Math.Max(telemetry.Car.MaxRPM, telemetry.Car.RPM);
            // The shift light fills over the 1000 RPM below 90% of MaxRPM. With a MaxRPM of 8000
            // the target is 7200, so 6700 RPM gives (6700 − 6200) × 0.1 = 50%, anything above 7200
            // gives 100%, and anything below 6200 gives 0.
            int targetShiftRPM = (int)((float)telemetry.Car.MaxRPM * 0.9);

            if (telemetry.Car.RPM > targetShiftRPM)
            {
                telemetry.Car.ShiftIndicatorPercentage = 100;
            }

            else if (telemetry.Car.RPM >= (targetShiftRPM - 1000))
            {
                telemetry.Car.ShiftIndicatorPercentage = (telemetry.Car.RPM - (targetShiftRPM - 1000)) * 0.1M;
            }

            else
            {
                telemetry.Car.ShiftIndicatorPercentage = 0M;
            }

            // Only the lateral and longitudinal G values are published, and the vertical value
            // read by Populate goes unused here.
            telemetry.Car.GForceLat = this.accG_horizontal;
            telemetry.Car.GForceLong = this.accG_frontal;

            telemetry.Car.ABS.IsEquipped = this._bIsAbsEnabled;
            telemetry.Car.ABS.IsEngaged = this._bIsAbsInAction;

            telemetry.Car.TC.IsEquipped = this._bIsTcEnabled;
            telemetry.Car.TC.IsEngaged = this._bIsTcInAction;

            // The limiter is always reported as fitted; IsAllowed follows the in-pit flag and
            // IsEngaged follows the engine-limiter flag.
            telemetry.Car.PitLimiter.IsEquipped = true;
            telemetry.Car.PitLimiter.IsAllowed = this._bIsInPit;
            telemetry.Car.PitLimiter.IsEngaged = this._bIsEngineLimiterOn;

            telemetry.Car.SpeedKPH = (decimal)Math.Round(this._speed_Kmh, 1);

            // Converts each wheel's angular speed from radians to revolutions per second, so 31.4
            // rad/s gives about 5.0.
            telemetry.Car.FrontLeft.WheelRevolutionsPerSecond = (decimal)(this._wheelAngularSpeed[0] * _rad2rev);
            telemetry.Car.FrontRight.WheelRevolutionsPerSecond = (decimal)(this._wheelAngularSpeed[1] * _rad2rev);
            telemetry.Car.RearLeft.WheelRevolutionsPerSecond = (decimal)(this._wheelAngularSpeed[2] * _rad2rev);
            telemetry.Car.RearRight.WheelRevolutionsPerSecond = (decimal)(this._wheelAngularSpeed[3] * _rad2rev);

            // Slip ratio, slip angle and combined slip pass through rounded to two decimals, so
            // 0.0371 becomes 0.04.
            telemetry.Car.FrontLeft.TyreSlipRatio = (float)Math.Round(this._slipRatio[0], 2);
            telemetry.Car.FrontRight.TyreSlipRatio = (float)Math.Round(this._slipRatio[1], 2);
            telemetry.Car.RearLeft.TyreSlipRatio = (float)Math.Round(this._slipRatio[2], 2);
            telemetry.Car.RearRight.TyreSlipRatio = (float)Math.Round(this._slipRatio[3], 2);

            telemetry.Car.FrontLeft.TyreSlipAngle = (float)Math.Round(this._slipAngle[0], 2);
            telemetry.Car.FrontRight.TyreSlipAngle = (float)Math.Round(this._slipAngle[1], 2);
            telemetry.Car.RearLeft.TyreSlipAngle = (float)Math.Round(this._slipAngle[2], 2);
            telemetry.Car.RearRight.TyreSlipAngle = (float)Math.Round(this._slipAngle[3], 2);

            telemetry.Car.FrontLeft.TyreSlip = (float)Math.Round(this._tyreSlip[0], 2);
            telemetry.Car.FrontRight.TyreSlip = (float)Math.Round(this._tyreSlip[1], 2);
            telemetry.Car.RearLeft.TyreSlip = (float)Math.Round(this._tyreSlip[2], 2);
            telemetry.Car.RearRight.TyreSlip = (float)Math.Round(this._tyreSlip[3], 2);

            // A wheel counts as locked when its raw slip is positive, the rounded speed is above
            // zero, throttle is under 40% and brake is over 40%. ThrottlePct and BrakePct are
            // assigned further down, so here they still hold the previous call's values.
            telemetry.Car.FrontLeft.TyreIsLocked = this._tyreSlip[0] > 0 && telemetry.Car.SpeedKPH > 0 && telemetry.Car.ThrottlePct < 40 && telemetry.Car.BrakePct > 40;
            telemetry.Car.FrontRight.TyreIsLocked = this._tyreSlip[1] > 0 && telemetry.Car.SpeedKPH > 0 && telemetry.Car.ThrottlePct < 40 && telemetry.Car.BrakePct > 40;
            telemetry.Car.RearLeft.TyreIsLocked = this._tyreSlip[2] > 0 && telemetry.Car.SpeedKPH > 0 && telemetry.Car.ThrottlePct < 40 && telemetry.Car.BrakePct > 40;
            telemetry.Car.RearRight.TyreIsLocked = this._tyreSlip[3] > 0 && telemetry.Car.SpeedKPH > 0 && telemetry.Car.ThrottlePct < 40 && telemetry.Car.BrakePct > 40;

            // The packet has no fuel data, so fuel is reported as a fixed 100% of a 100-litre
            // tank.
            telemetry.Car.FuelLevelPct = 1M * 100;
            telemetry.Car.FuelLevel = 1M * 100;
            telemetry.Car.FuelCapacityL = 100;

            // Pedal inputs arrive as fractions and are scaled to percent, so a brake value of 0.75
            // becomes 75.
            telemetry.Car.ThrottlePct = (decimal)this._gas * 100M;
            telemetry.Car.BrakePct = (decimal)this._brake * 100M;
            telemetry.Car.ClutchPct = (decimal)this._clutch * 100M;

            // Steering is divided by 360 and clamped to ±100, so 90 gives 25, while 450 would give
            // 125 and is clamped to 100.
            telemetry.Car.SteeringPct = (decimal)Math.Min(100f, Math.Max(-100f, this._steering / 360f * 100f));

            // The gear is published one lower than the raw value, so a raw 3 becomes 2, while
            // NumGears tracks the highest raw value seen.
            telemetry.Car.Gear = (sbyte)(this._gear - 1);

            if (this._gear > telemetry.Car.NumGears)
            {
                telemetry.Car.NumGears = (byte)this._gear;
            }

            telemetry.SessionInfo.SessionNumPlayers = 1;

            // Oil, water and fuel figures are derived from RPM alone. At 5000 RPM this gives oil
            // at 200 kPa and 130 °C, water at 165 kPa and 122 °C (120 + floor of 2.5), and fuel at
            // 100 kPa.
            telemetry.Car.OilPressureKPA = (decimal)(telemetry.Car.RPM * 0.04F);
            telemetry.Car.OilTempC = 120M + Math.Floor((decimal)telemetry.Car.RPM * 0.002M);

            telemetry.Car.WaterPressureKPA = (decimal)(telemetry.Car.RPM * 0.033F);
            telemetry.Car.WaterTempC = 120M + Math.Floor((decimal)telemetry.Car.RPM * 0.0005M);

            telemetry.Car.FuelPressureKPA = (decimal)(telemetry.Car.RPM * 0.02F);

            // Player details are written only when a name is given and that name is already a key
            // in Drivers, which ACCUDP_RTLap.Update adds on first sight; otherwise only the car
            // and session data above change.
            if (!string.IsNullOrEmpty(playerName) && telemetry.Drivers.ContainsKey(playerName))
            {
                var player = telemetry.Drivers[playerName];

                byte currentPosition = 0;
                bool currentLapInvalid = false;

                player.CurrentLapNum = LapNumber;
                player.CurrentSectorNum = 1; // Assume this is sector ONE (at the start of a lap, and sector NUM is inrecognisable);
                player.CurrentLapTime = LapTime; // Current lap time (ToString mm:ss.mmm).
                player.CurrentSector1Time = 0.0M; // Current lap sector Time (ToString mm:ss.mmm).
                player.CurrentSector2Time = 0.0M; // Current lap sector Time (ToString mm:ss.mmm).
                player.CurrentSector3Time = 0.0M; // Current lap sector Time (ToString mm:ss.mmm).

                // When the track length is known, progress is the normalised position times 100,
                // clamped to 0–100, so 0.25 gives 25%. The distance is the length times that
                // position, which gives 0 when the length is 0.
                player.LapProgressPct = telemetry.Track.TrackLength > 0 ? Math.Max(0M, Math.Min(100.0M, (decimal)(this._carPositionNormalized * 100f))) : 0M;
                player.LapDistanceM = (decimal)((float)telemetry.Track.TrackLength * this._carPositionNormalized);

                player.InPits = _bIsInPit;

                // The previous lap is recorded only once LapNumber exceeds 1, that is, once the
                // packet's lap count is at least 1.
                if (LapNumber > 1)
                {
                    player.UpdatePreviousLap(LastLapTime, currentPosition, null, null, true);
                }

                // This function manages all valid sector times for us - not the game.
                player.UpdateCurrentLapSectorTime(LapNumber, 1, currentPosition, 0.0M, currentLapInvalid, _bIsInPit);

                telemetry.RaceOrder[0] = player;
                player.X = _carCoordinates[0];
                player.Y = _carCoordinates[1];
                player.Z = _carCoordinates[2];
            }

            // Race statistics are refreshed on every call, whether or not the player block above
            // ran.
            telemetry.UpdateRaceStatistics();
        }

        /// <summary>
        /// Gets the Car Info in string form.
        /// </summary>
        public override string ToString()
        {
            // Shows the raw lap count, which is one less than LapNumber, alongside the lap time in
            // seconds.
            return $"LapCount: {this._lapCount}, LapTime: {this.LapTime}";
        }
        #endregion Public Methods

        #region Private Methods

        private void DebugOutput(string message)
        {
        }

        #endregion Private Methods
    }
}
