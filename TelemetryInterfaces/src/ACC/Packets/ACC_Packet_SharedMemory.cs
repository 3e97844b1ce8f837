/*
 * Turns one snapshot of the game's three shared-memory pages (graphics, physics, static) into
 * engine telemetry. Populate must be called first with each new snapshot. It stores the pages,
 * derives game state, session type, flag and race state, and carries a few values across calls:
 * the lap the session ended on and the highest gear seen. Update then copies those derived values
 * and raw page fields into a Telemetry object, rebuilds RaceOrder, and records sector and lap
 * times for the player car when its sector or lap changes. Times in the pages are integer
 * milliseconds and are scaled to decimal seconds, and ResetState clears the cross-call values.
 */
using System;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.Helpers;
using TelemetryInterfaces.SharedMemory.ACC;
using System.Globalization;
using static TelemetryInterfaces.SharedMemory.ACC.ACC_Constants;

namespace TelemetryInterfaces.ACC.Packets
{
    /// <summary>
    /// AC+ACC shared memory wrapper
    /// </summary>
	public class ACC_Packet_SharedMemory
	{
        /// <summary>
        /// Last best lap time passed on, so the session best is only pushed when the value in the
        /// graphics page changes.
        /// </summary>
        private decimal _lastBestLapTime = 0;
		private SPageFileGraphic _accGraphic;
		private SPageFilePhysics _accPhysics;
		private SPageFileStatic _accStatic;
		/// <summary>
		/// A fixed-culture TextInfo, so title-casing car and track IDs gives the same result
		/// whatever the machine locale.
		/// </summary>
		private TextInfo _textInfo = new CultureInfo("en-US", false).TextInfo;

		public GameStates GameState { get; private set; }
		public SessionTypes SessionType { get; private set; }
		public RaceStates RaceState { get; private set; }
		public Flags Flag { get; private set; }
		public bool IsValidStateForTelemetry
			=> GameState == GameStates.Driving;
        /// <summary>
        /// Stricter than IsValidStateForTelemetry: it also needs a known session and a RaceState
        /// ordered after Started in the enum.
        /// </summary>
        public bool IsValidStateForSelvoVan 
            => GameState == GameStates.Driving && SessionType > SessionTypes.Unknown && RaceState > RaceStates.Started;
		/// <summary>
		/// The player is always reported as participant 0.
		/// </summary>
		public int ParticipantID => 0;
		/// <summary>
		/// Takes the larger of the static car count and the graphics active count, clamped to
		/// 0..59; Update uses it as the loop bound over the per-car arrays. For example, numCars 0
		/// and activeCars 24 give 24.
		/// </summary>
		public int NumPlayers
			=> Math.Min(Math.Max(Math.Max(_accStatic.numCars, _accGraphic.activeCars), 0), 59);
		/// <summary>
		/// Milliseconds to seconds, so a page value of 125000 becomes 125.000.
		/// </summary>
		public decimal SessionTimeLeft
			=> (decimal)_accGraphic.sessionTimeLeft * 0.001M;
		public int SessionNumLaps
			=> _accGraphic.numberOfLaps;
		public decimal CurrentLapTime
			=> _accGraphic.iCurrentTime * 0.001M;
		/// <summary>
		/// completedLaps counts finished laps, so a car with 3 completed laps is on lap 4.
		/// </summary>
		public int CurrentLapNumber
			=> _accGraphic.completedLaps + 1;
		/// <summary>
		/// The page index is zero-based; adding one gives the 1-based sector numbers that the
		/// switch in Update tests.
		/// </summary>
		public byte CurrentSector
			=> (byte)(_accGraphic.currentSectorIndex + 1);
		public byte CurrentPosition 
            => (byte)_accGraphic.position;
		public bool CurrentLapInvalid
			=> _accGraphic.isValidLap == 0;
		/// <summary>
		/// int.MaxValue in the page means no time yet, and is reported as 0 instead of about
		/// 2147483.647 s.
		/// </summary>
		public decimal LastLapTime 
            => _accGraphic.iLastTime == int.MaxValue ? 0M : _accGraphic.iLastTime * 0.001M;
		public decimal LastSectorTime
			=> _accGraphic.lastSectorTime * 0.001M;
		public decimal BestLapTime 
            => _accGraphic.iBestTime == int.MaxValue ? 0M : _accGraphic.iBestTime * 0.001M;
		public decimal ReferenceDeltaTime
			=> _accGraphic.iDeltaLapTime * 0.001M;
		public decimal ReferenceSplitTime
			=> _accGraphic.iSplit * 0.001M;
		/// <summary>
		/// Heading in radians is converted to degrees and its sign is flipped, so 1.5708 rad
		/// becomes about -90 degrees.
		/// </summary>
		public float OrientationDeg
			=> (-1F * float.RadiansToDegrees(_accPhysics.heading));
		public bool IsInPit => _accGraphic.isInPit > 0 || _accGraphic.isInPitLane > 0;
		/// <summary>
		/// The page gear is offset by one: a page value of 1 becomes 0 and a page value of 0
		/// becomes -1.
		/// </summary>
		public int Gear => _accPhysics.gear - 1;
		/// <summary>
		/// Highest gear seen since the last reset. It starts at 4 and only grows, in Populate.
		/// </summary>
		public int MaxGear { get; private set; } = 4;
		public bool HasSessionStarted { get; private set; }
		/// <summary>
		/// Lap number recorded the first time RaceState becomes Completed; 0 means none has been
		/// recorded yet.
		/// </summary>
		public int SessionEndsAfterLapNumber { get; private set; }
		public string PlayerFullName => $"{_accStatic.playerName} {_accStatic.playerSurname}".Trim();

		/// <summary>
		/// Clears the values Populate carries across calls; without this, a new session would
		/// inherit the previous end lap and gear count.
		/// </summary>
		public void ResetState()
		{
			HasSessionStarted = false;
			SessionEndsAfterLapNumber = 0;
			MaxGear = 4;
		}

		/// <summary>
		/// Must run before Update for each snapshot, because every property reads the stored pages.
		/// RaceState depends on its own previous value, so snapshots should be fed in order.
		/// </summary>
		public void Populate(SPageFileGraphic accGraphic, SPageFilePhysics accPhysics,
			SPageFileStatic accStatic)
		{
			_accGraphic = accGraphic;
			_accPhysics = accPhysics;
			_accStatic = accStatic;

			// Only live status counts as Driving. Pause gives Paused, and any other status value
			// gives InMenus.
			GameState = _accGraphic.status == ACC_Constants.AC_STATUS.AC_LIVE ? GameStates.Driving :
				(_accGraphic.status == ACC_Constants.AC_STATUS.AC_PAUSE ? GameStates.Paused : GameStates.InMenus);

			// Game session values fold into fewer engine types: hot lap and time attack count as
			// HotStint, superpole as Qualify, and drift and drag as Race. Unlisted values fall to
			// Unknown.
			SessionType = _accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_UNKNOWN ? SessionTypes.Unknown :
				_accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_PRACTICE ? SessionTypes.Practice :
				(_accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_HOTSTINT ? SessionTypes.HotStint :
				(_accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_HOTLAP ? SessionTypes.HotStint :
				(_accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_QUALIFY ? SessionTypes.Qualify :
				(_accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_HOTLAPSUPERPOLE ? SessionTypes.Qualify :
				(_accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_TIME_ATTACK ? SessionTypes.HotStint :
				(_accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_RACE ? SessionTypes.Race :
				(_accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_DRIFT ? SessionTypes.Race :
				(_accGraphic.session == ACC_Constants.AC_SESSION_TYPE.AC_DRAG ? SessionTypes.Race :
				SessionTypes.Unknown))))))));

			// The penalty flag is reported as Black, and unlisted flag values become None.
			Flag = _accGraphic.flag == ACC_Constants.AC_FLAG_TYPE.AC_BLACK_FLAG ? Flags.Black :
				(_accGraphic.flag == ACC_Constants.AC_FLAG_TYPE.AC_BLUE_FLAG ? Flags.Blue :
				(_accGraphic.flag == ACC_Constants.AC_FLAG_TYPE.AC_CHECKERED_FLAG ? Flags.Checkered :
				(_accGraphic.flag == ACC_Constants.AC_FLAG_TYPE.AC_NO_FLAG ? Flags.None :
				(_accGraphic.flag == ACC_Constants.AC_FLAG_TYPE.AC_PENALTY_FLAG ? Flags.Black :
				(_accGraphic.flag == ACC_Constants.AC_FLAG_TYPE.AC_WHITE_FLAG ? Flags.White :
				(_accGraphic.flag == ACC_Constants.AC_FLAG_TYPE.AC_YELLOW_FLAG ? Flags.Yellow :
				(_accGraphic.flag == ACC_Constants.AC_FLAG_TYPE.AC_GREEN_FLAG ? Flags.Green :
				Flags.None)))))));

			var gameInProgress = GameState == GameStates.Driving || GameState == GameStates.Paused;
			var inSession = gameInProgress && SessionType > SessionTypes.Unknown;

			// The checks run in order. No active cars, or no known session while driving or
			// paused, gives Pending. A checkered flag, or zero laps with no time left, gives
			// Completed. Otherwise the first call after Pending gives Started, and later calls
			// give Running.
			RaceState = _accGraphic.activeCars <= 0 ? RaceStates.Pending :
				(!inSession ? RaceStates.Pending :
				Flag == Flags.Checkered ? RaceStates.Completed :
				SessionTimeLeft <= 0M && SessionNumLaps == 0 ? RaceStates.Completed :
				(RaceState == RaceStates.Pending ? RaceStates.Started : RaceStates.Running));

			// Records the end lap only once per reset; later Completed calls keep the first value.
			if (RaceState == RaceStates.Completed && SessionEndsAfterLapNumber == 0)
			{
				// remember lap the session finished on etc
				SessionEndsAfterLapNumber = CurrentLapNumber;
			}

			// Once the recorded end lap is passed, the session is forced to Completed with a
			// checkered flag even if the page no longer shows it. For example, end lap 10 and
			// current lap 11 trigger this.
			if (SessionEndsAfterLapNumber > 0 && CurrentLapNumber > SessionEndsAfterLapNumber)
			{
				Flag = Flags.Checkered;
				RaceState = RaceStates.Completed;
			}

			// Reports TC as off in four cases: the car is AI-driven, the pit limiter is on, the
			// car is in the pits, or the clutch reads 0 at 60 km/h or less. It changes the stored
			// physics page that Update reads for TC.IsEngaged.
			if (_accPhysics.tc > 0)
			{
				if (_accPhysics.isAIControlled > 0 || _accPhysics.pitLimiterOn > 0 ||
					(_accPhysics.clutch == 0F && _accPhysics.speedKmh <= 60F) || IsInPit)
					_accPhysics.tc = 0F;
			}

			// Gear readings of 10 and above are ignored, so they cannot raise NumGears.
			if (Gear > MaxGear && Gear < 10)
				MaxGear = Gear;
		}

        /// <summary>
        /// Pushes the state from the last Populate call into telemetry. bHasBroadcastData says
        /// whether RaceOrder and race statistics come from elsewhere; when it is false, this method
        /// fills them itself.
        /// </summary>
        public void Update(Telemetry telemetry, bool bHasBroadcastData)
        {
            var bUpdateDrivers = true;

            // if first few ticks post-loading, skip updating to prevent some bogus lap times making it through
            if (telemetry.Player?.CurrentLap != null && CurrentLapTime < 1.00M)
            {
                // While the lap timer is under 1 s, lap and sector bookkeeping is skipped unless
                // this is lap 1 with the timer at 0 and the stored sector at 1 or less. For
                // example, lap 1 at 0 s in sector 1 still updates, but lap 2 at 0.3 s is skipped.
                // Positions and other driver fields are still written.
                if (CurrentLapNumber == 1 && (CurrentLapTime > 0M || telemetry.Player.CurrentSectorNum > 1) || (CurrentLapNumber > 1))
                {
                    bUpdateDrivers = false;
                }
            }

            telemetry.IsValidStateForSelvoVan = IsValidStateForSelvoVan;

            telemetry.GameVersion = _accStatic.acVersion;
			telemetry.SessionInfo.GameState = GameState;
			telemetry.SessionInfo.SessionType = SessionType;
			telemetry.SessionInfo.RaceState = RaceState;
			telemetry.SessionInfo.SessionNumPlayers = NumPlayers;
			telemetry.SessionInfo.SessionTimeRemaining = SessionTimeLeft;
			telemetry.SessionInfo.SessionNumLaps = SessionNumLaps;
			telemetry.SessionInfo.AmbientTempC = (decimal)Math.Round((double)_accPhysics.airTemp, 1);
			telemetry.SessionInfo.TrackTempC = (decimal)Math.Round((double)_accPhysics.roadTemp, 1);
            telemetry.SessionInfo.IsMultiplayer = _accStatic.isOnline > 0;

            if (SessionNumLaps > 0)
            {
                telemetry.SessionInfo.IsTimeBasedSession = false;
            }
            else
            {
                telemetry.SessionInfo.IsTimeBasedSession = true;
            }

            // Duration is set once, from the first positive remaining time. For example, 1805 s /
            // 60 = 30.08, plus 0.99 gives 31.07, which truncates to 31; 1800 s gives exactly 30.
            if (telemetry.SessionInfo.IsTimeBasedSession && telemetry.SessionInfo.SessionTimeRemaining > 0 && telemetry.SessionInfo.SessionDurationMins == 0)
            {
                telemetry.SessionInfo.SessionDurationMins = (int)(telemetry.SessionInfo.SessionTimeRemaining / 60 + 0.99M);
            }

            (telemetry.Track.TrackName, telemetry.Track.VariationName, telemetry.Track.TrackLength) = ResolveTrack(_accStatic.track);
			telemetry.Track.NumSectors = (byte)_accStatic.sectorCount;

            telemetry.Track.TrackMapReference = Utils.ResolveTrackMapReference(GameInterfaces.ACC, telemetry.Track);

			telemetry.Car.CarName = ResolveCarName(_accStatic.carModel);

			// Pedal fractions become whole percents by truncation, so 0.876 gives 87. The clutch
			// is inverted, so a page value of 0 reports 100 percent.
			telemetry.Car.ThrottlePct = (decimal)(int)(_accPhysics.gas * 100F);
			telemetry.Car.BrakePct = (decimal)(int)(_accPhysics.brake * 100F);
			telemetry.Car.ClutchPct = (decimal)(int)((1F - _accPhysics.clutch) * 100F);
			telemetry.Car.SteeringPct = (decimal)(int)(_accPhysics.steerAngle * 100F);
			telemetry.Car.FuelCapacityL = (decimal)_accStatic.maxFuel;
			telemetry.Car.FuelLevel = (decimal)_accPhysics.fuel;
			// Guarded because a zero maxFuel would give an infinite or NaN ratio, which the
			// decimal cast cannot hold.
			telemetry.Car.FuelLevelPct = _accStatic.maxFuel > 0
				? (decimal)(_accPhysics.fuel / _accStatic.maxFuel) * 100M : 0M;
			telemetry.Car.Gear = (sbyte)Gear;
			telemetry.Car.NumGears = (byte)MaxGear;
			telemetry.Car.RPM = (ushort)(_accPhysics.rpms <= 0 ? 0 : _accPhysics.rpms);
			telemetry.Car.MaxRPM = (ushort)(_accStatic.maxRpm <= 0 ? 0 : _accStatic.maxRpm);
			telemetry.Car.SpeedKPH = (decimal)Math.Round((double)_accPhysics.speedKmh, 1);
			telemetry.Car.OrientationDeg = OrientationDeg;
			// accG index 0 is used as lateral and index 2 as longitudinal.
			telemetry.Car.GForceLat = _accPhysics.accG[0];
			telemetry.Car.GForceLong = _accPhysics.accG[2];
			telemetry.Car.WaterTempC = (decimal)Math.Round((double)_accPhysics.waterTemp, 1);
			// Aero damage is the largest of the five carDamage entries, rounded to one decimal.
			telemetry.Car.DamageAeroPct = (decimal)Math.Round((double)Math.Max(Math.Max(Math.Max(Math.Max(_accPhysics.carDamage[0], _accPhysics.carDamage[1]),
				_accPhysics.carDamage[2]), _accPhysics.carDamage[3]), _accPhysics.carDamage[4]), 1);
			telemetry.Car.PitLimiter.IsEngaged = _accPhysics.pitLimiterOn > 0;
			telemetry.Car.IsUnderAIControl = _accPhysics.isAIControlled > 0;
			telemetry.Car.ABS.IsEngaged = _accPhysics.abs > 0F;
			telemetry.Car.SC.IsAllowed = _accStatic.aidStability > 0F;
			telemetry.Car.TC.IsEngaged = _accPhysics.tc > 0F;

			// A per-model offset is added to the raw brakeBias, then the result is clamped to
			// 0..100 percent. For example, 0.55 plus an offset of 0.02 gives 57.
			var frontBrakeBiasOffset = CarBrakeBiasOffsets.ContainsKey(_accStatic.carModel)
				? CarBrakeBiasOffsets[_accStatic.carModel] : 0F;
			var frontBrakeBias = _accPhysics.brakeBias + frontBrakeBiasOffset;
			telemetry.Car.FrontBrakeBiasPct = Math.Min(Math.Max((int)(frontBrakeBias * 100F), 0), 100);
			telemetry.Car.FrontLeft.TyreTempC = (float)Math.Round(_accPhysics.tyreCoreTemp[0], 1);
			telemetry.Car.FrontRight.TyreTempC = (float)Math.Round(_accPhysics.tyreCoreTemp[1], 1);
			telemetry.Car.RearLeft.TyreTempC = (float)Math.Round(_accPhysics.tyreCoreTemp[2], 1);
			telemetry.Car.RearRight.TyreTempC = (float)Math.Round(_accPhysics.tyreCoreTemp[3], 1);
			telemetry.Car.FrontLeft.TyreInnerTempC = (float)Math.Round(_accPhysics.tyreTempI[0], 1);
			telemetry.Car.FrontRight.TyreInnerTempC = (float)Math.Round(_accPhysics.tyreTempI[1], 1);
			telemetry.Car.RearLeft.TyreInnerTempC = (float)Math.Round(_accPhysics.tyreTempI[2], 1);
			telemetry.Car.RearRight.TyreInnerTempC = (float)Math.Round(_accPhysics.tyreTempI[3], 1);
			telemetry.Car.FrontLeft.TyreCenterTempC = (float)Math.Round(_accPhysics.tyreTempM[0], 1);
			telemetry.Car.FrontRight.TyreCenterTempC = (float)Math.Round(_accPhysics.tyreTempM[1], 1);
			telemetry.Car.RearLeft.TyreCenterTempC = (float)Math.Round(_accPhysics.tyreTempM[2], 1);
			telemetry.Car.RearRight.TyreCenterTempC = (float)Math.Round(_accPhysics.tyreTempM[3], 1);
			telemetry.Car.FrontLeft.TyreOuterTempC = (float)Math.Round(_accPhysics.tyreTempO[0], 1);
			telemetry.Car.FrontRight.TyreOuterTempC = (float)Math.Round(_accPhysics.tyreTempO[1], 1);
			telemetry.Car.RearLeft.TyreOuterTempC = (float)Math.Round(_accPhysics.tyreTempO[2], 1);
			telemetry.Car.RearRight.TyreOuterTempC = (float)Math.Round(_accPhysics.tyreTempO[3], 1);
			// Pressures are converted from psi to kPa with 6.89476, so 27.5 psi gives 189.6 kPa.
			telemetry.Car.FrontLeft.TyrePressureKPA = (float)Math.Round(_accPhysics.wheelsPressure[0] * 6.89476F, 1);
			telemetry.Car.FrontRight.TyrePressureKPA = (float)Math.Round(_accPhysics.wheelsPressure[1] * 6.89476F, 1);
			telemetry.Car.RearLeft.TyrePressureKPA = (float)Math.Round(_accPhysics.wheelsPressure[2] * 6.89476F, 1);
			telemetry.Car.RearRight.TyrePressureKPA = (float)Math.Round(_accPhysics.wheelsPressure[3] * 6.89476F, 1);
			// Tyre wear is set to zero on all four wheels.
			telemetry.Car.FrontLeft.TyreWearPct = 0M;
			telemetry.Car.FrontRight.TyreWearPct = 0M;
			telemetry.Car.RearLeft.TyreWearPct = 0M;
			telemetry.Car.RearRight.TyreWearPct = 0M;
			telemetry.Car.FrontLeft.BrakeTempC = (float)Math.Round(_accPhysics.brakeTemp[0], 1);
			telemetry.Car.FrontRight.BrakeTempC = (float)Math.Round(_accPhysics.brakeTemp[1], 1);
			telemetry.Car.RearLeft.BrakeTempC = (float)Math.Round(_accPhysics.brakeTemp[2], 1);
			telemetry.Car.RearRight.BrakeTempC = (float)Math.Round(_accPhysics.brakeTemp[3], 1);
			telemetry.Car.FrontLeft.TyreSlip = _accPhysics.wheelSlip[0];
			telemetry.Car.FrontRight.TyreSlip = _accPhysics.wheelSlip[1];
			telemetry.Car.RearLeft.TyreSlip = _accPhysics.wheelSlip[2];
			telemetry.Car.RearRight.TyreSlip = _accPhysics.wheelSlip[3];
			// we need to check throttle as well since this appears to give the game false-positives
			telemetry.Car.FrontLeft.TyreIsLocked = _accPhysics.wheelSlip[0] > 0 && telemetry.Car.SpeedKPH > 0 &&
				telemetry.Car.ThrottlePct < 40M && telemetry.Car.BrakePct > 40M;
			telemetry.Car.FrontRight.TyreIsLocked = _accPhysics.wheelSlip[1] > 0 && telemetry.Car.SpeedKPH > 0 &&
				telemetry.Car.ThrottlePct < 40M && telemetry.Car.BrakePct > 40M;
			telemetry.Car.RearLeft.TyreIsLocked = _accPhysics.wheelSlip[2] > 0 && telemetry.Car.SpeedKPH > 0 &&
				telemetry.Car.ThrottlePct < 40M && telemetry.Car.BrakePct > 40M;
			telemetry.Car.RearRight.TyreIsLocked = _accPhysics.wheelSlip[3] > 0 && telemetry.Car.SpeedKPH > 0 &&
				telemetry.Car.ThrottlePct < 40M && telemetry.Car.BrakePct > 40M;
			// padLife is copied into BrakeDamagePct, rounded to one decimal.
			telemetry.Car.FrontLeft.BrakeDamagePct = (decimal)Math.Round((double)_accPhysics.padLife[0], 1);
			telemetry.Car.FrontRight.BrakeDamagePct = (decimal)Math.Round((double)_accPhysics.padLife[1], 1);
			telemetry.Car.RearLeft.BrakeDamagePct = (decimal)Math.Round((double)_accPhysics.padLife[2], 1);
			telemetry.Car.RearRight.BrakeDamagePct = (decimal)Math.Round((double)_accPhysics.padLife[3], 1);
			// The single compound name from the graphics page is used for all four wheels.
			telemetry.Car.FrontLeft.TyreName = _accGraphic.tyreCompound;
			telemetry.Car.FrontRight.TyreName = _accGraphic.tyreCompound;
			telemetry.Car.RearLeft.TyreName = _accGraphic.tyreCompound;
			telemetry.Car.RearRight.TyreName = _accGraphic.tyreCompound;

			// clear all existing racer data since we're rebuilding it
			for (var r = 0; r < telemetry.RaceOrder.Length; r++)
				telemetry.RaceOrder[r] = null;

			// update / create data for specific racers
			var playerCarID = _accGraphic.playerCarID;
			// Index r addresses carID and carCoordinates in parallel. The player is found by
			// matching carID against playerCarID, not by array position.
			var numPlayers = NumPlayers;
			var racerIndex = 1;
			for (var r = 0; r < numPlayers; r++)
			{
				var bIsPlayer = _accGraphic.carID[r] == playerCarID;
				var driverID = _accGraphic.carID[r].ToString();
				// Only the player gets a resolved name; other cars are labelled by car ID, such as
				// "Driver 12".
				var driverName = bIsPlayer ? ResolvePlayerName(_accStatic.playerNick,
					_accStatic.playerName, _accStatic.playerSurname) : $"Driver {driverID}";
				if (string.IsNullOrEmpty(driverID)) 
					continue;

                // GetOrCreateDriver may return null; that car is then skipped entirely, including
                // for RaceOrder.
                Driver driver = telemetry.GetOrCreateDriver(driverID, driverName, bIsPlayer);
                if (driver == null)
                {
                    continue;
                }

				// X is negated, like the heading in OrientationDeg; Y and Z are copied as they
				// are.
				driver.X = -1 * _accGraphic.carCoordinates[r].x;
				driver.Y = _accGraphic.carCoordinates[r].y;
				driver.Z = _accGraphic.carCoordinates[r].z;
				if (driver.IsPlayer)
				{
					driver.UpdateDriverName(driverName);
					driver.Car = telemetry.Car;
					driver.Flag = Flag;
					driver.InPits = IsInPit;
					driver.StintDistanceM = (decimal)_accGraphic.distanceTraveled;
					driver.ReferenceDeltaTime = ReferenceDeltaTime;
					driver.ReferenceSplitTime = ReferenceSplitTime;
                    driver.CurrentPosition = (int)CurrentPosition;

                    // Only the penalty codes listed in IsDisqualified mark the player
                    // disqualified; any other penalty leaves the session RaceState.
                    if (_accGraphic.penalty > 0 && IsDisqualified((PenaltyShortcut)_accGraphic.penalty))
                    {
                        driver.RaceState = RaceStates.Disqualified;
                    }
                    else
					    driver.RaceState = RaceState;

                    // The starting position is taken once, at the first Running update of a race
                    // session, from the current position.
                    if (driver.StartingPosition <= 0 && telemetry.SessionInfo.SessionType == SessionTypes.Race && telemetry.SessionInfo.RaceState == RaceStates.Running)
                    {
                        driver.StartingPosition = (int)CurrentPosition;
                        DebugOutput($"{driver.DriverName} starting position set to {CurrentPosition}");
                    }

					if (bUpdateDrivers)
					{
                        var bLapChange = false;
                        // Any change of sector or lap since the last accepted update counts here,
                        // and it triggers the sector bookkeeping below.
                        if (driver.CurrentSectorNum != CurrentSector || driver.CurrentLapNum != CurrentLapNumber)
                        {
                            bLapChange = true;
                        }

						// The normalised position is scaled by track length and by 100. For
						// example, 0.25 on a 4000 m track gives 1000 m and 25 percent.
						driver.LapDistanceM = (decimal)_accGraphic.normalizedCarPosition * telemetry.Track.TrackLength;
						driver.LapProgressPct = (decimal)_accGraphic.normalizedCarPosition * 100M;
						driver.CurrentLapNum = CurrentLapNumber;
						driver.CurrentSectorNum = CurrentSector;
						driver.CurrentLapTime = CurrentLapTime;
						driver.CurrentLapInvalid = CurrentLapInvalid;

                        if (bLapChange)
                        {
                            // Entering sector 2 stores LastSectorTime as sector 1, and entering
                            // sector 3 derives sector 2. Returning to sector 1 on lap 2 or later
                            // closes the previous lap with LastLapTime. No branch here writes
                            // sector 3.
                            switch (CurrentSector)
                            {
                                case 1:
                                    if (CurrentLapNumber > 1)
                                    {
                                        // to ensure the previous lap's info is kept around
                                        // this must be called just after a new lap is passed on first sector update
                                        driver.UpdatePreviousLap(LastLapTime, (int)CurrentPosition, null, null, true);
                                    }
                                    break;
                                case 2:
                                    driver.UpdateCurrentLapSectorTime(CurrentLapNumber, 1,
                                        CurrentPosition, LastSectorTime, CurrentLapInvalid, IsInPit);
                                    break;
                                case 3:
                                    // The subtraction treats LastSectorTime at sector-3 entry as
                                    // time since lap start. For example, 62.4 s minus a stored
                                    // sector 1 of 30.1 s gives 32.3 s.
                                    var lastSector2Time = LastSectorTime - driver.CurrentSector1Time;
                                    driver.UpdateCurrentLapSectorTime(CurrentLapNumber, 2, 
                                        CurrentPosition, lastSector2Time, CurrentLapInvalid, IsInPit);
                                    break;
                            }

                            // Copies the lap's stored sector times onto the driver, so the
                            // sector-3 subtraction on a later update has sector 1 to work with.
                            driver.CurrentSector1Time = driver.CurrentLap.Sector1Time;
                            driver.CurrentSector2Time = driver.CurrentLap.Sector2Time;
                            driver.CurrentSector3Time = driver.CurrentLap.Sector3Time;

                            // The session best is pushed only when the page value differs from the
                            // last one seen, then that value is remembered.
                            if (BestLapTime != _lastBestLapTime)
                            {
                                if (BestLapTime < int.MaxValue * 0.001M)
                                {
                                    driver.UpdateSessionBestLapFromLapTimeOnly(BestLapTime, false);
                                }

                                _lastBestLapTime = BestLapTime;
                            }
                        }
					}
				}

				// Without broadcast data, the player always takes slot 0 and other cars fill slots
				// from 1 in loop order until the array is full. Any cars beyond that are left out.
				if (!bHasBroadcastData)
				{
					// add driver updates directly since not receiving any data via the local UDP stream
					if (driver.IsPlayer)
						telemetry.RaceOrder[0] = driver;
					else if (racerIndex < telemetry.RaceOrder.Length)
					{
						telemetry.RaceOrder[racerIndex] = driver;
						racerIndex++;
					}
				}
			}

			// one-time initialisation
			if (RaceState != RaceStates.Pending)
				HasSessionStarted = true;

			// Race statistics are computed here only when no broadcast source supplies them.
			if (!bHasBroadcastData)
			{
				// ensure these are set for ACCTV since no broadcast info available
				telemetry.UpdateRaceStatistics(Telemetry.DeltaMethod.Origin, true);
			}
		}

        /// <summary>
        /// Returns true only for the nine Disqualified_ codes listed; every other penalty value
        /// gives false.
        /// </summary>
        private bool IsDisqualified(PenaltyShortcut penalty)
        {
            switch (penalty)
            {
                case PenaltyShortcut.Disqualified_Cutting:
                case PenaltyShortcut.Disqualified_ExceededDriverStintLimit:
                case PenaltyShortcut.Disqualified_IgnoredDriverStint:
                case PenaltyShortcut.Disqualified_IgnoredMandatoryPit:
                case PenaltyShortcut.Disqualified_PitEntry:
                case PenaltyShortcut.Disqualified_PitExit:
                case PenaltyShortcut.Disqualified_PitSpeeding:
                case PenaltyShortcut.Disqualified_Trolling:
                case PenaltyShortcut.Disqualified_WrongWay:
                    return true;
            }

            return false;
        }

		/// <summary>
		/// A nickname wins if present. A first name equal to the surname is returned once.
		/// Otherwise the first name and the trimmed surname are joined with a space, so "A" and " B
		/// " give "A B".
		/// </summary>
		private string ResolvePlayerName(string nickname, string firstName, string surname)
		{
			if (!string.IsNullOrEmpty(nickname))
				return nickname;
			if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(surname))
				return string.Empty;
			if (firstName == surname) // sometimes full name appears in first name
				return firstName;
			return $"{firstName} {(surname ?? "").Trim()}";
		}

		/// <summary>
		/// The mapping table wins. Otherwise underscores become spaces and the ID is title-cased,
		/// so "some_car" gives "Some Car".
		/// </summary>
		private string ResolveCarName(string carid)
		{
			if (String.IsNullOrEmpty(carid))
				return string.Empty;
			return CarNameMappings.ContainsKey(carid) ? CarNameMappings[carid] : 
				_textInfo.ToTitleCase(carid.Replace("_", " "));
		}

		/// <summary>
		/// The ID is lower-cased first, so both the length lookup and the title case ignore input
		/// casing; "MONZA" gives "Monza" and, if it is not mapped, 1000 m.
		/// </summary>
		private (string TrackName, string VariationName, decimal TrackLengthM) ResolveTrack(string trackID)
		{
            var variationName = string.Empty;

            if (string.IsNullOrEmpty(trackID))
				return (string.Empty, string.Empty, 0M);
            trackID = trackID.ToLowerInvariant();

            var trackName = _textInfo.ToTitleCase(trackID.Replace("_", " "));

			// enable accurate track lengths when available
			if (TrackLengthMappings.ContainsKey(trackID))
				return (trackName, variationName, TrackLengthMappings[trackID]);
			return (trackName, variationName, 1000M);
		}

		private void DebugOutput(string message)
		{
		}
	}
}
