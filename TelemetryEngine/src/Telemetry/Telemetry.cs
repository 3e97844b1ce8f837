using System;
using System.Collections.Generic;
using TelemetryEngine.Tuning;

namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The live state of a game session: session, track, the player's car, every driver and the
    /// running order. The game's reader writes it; dashboards and recording read it.
    /// </summary>
    public class Telemetry
    {
        /// <summary>
        /// How the gaps between cars are worked out.
        /// </summary>
        public enum DeltaMethod
        {
            /// <summary>
            /// From the distance each car has covered since the start line (laps and lap
            /// distance), turned into time at the following car's lap pace.
            /// </summary>
            Origin,
        }

        /// <summary>
        /// Number of slots in RaceOrder.
        /// </summary>
        private const int RaceOrderSlots = 64;

        private readonly Driver[] _ranked = new Driver[RaceOrderSlots];
        private Driver _player;
        private int _iPlayerScanCount = -1;
        private bool _bMetricsSeeded;

        public Telemetry()
        {
            SessionInfo = new SessionInfo();
            Track = new Track();
            Car = new Car();
            Drivers = new Dictionary<string, Driver>();
            RaceOrder = new Driver[RaceOrderSlots];
            TuningResults = new TuningResults();
        }

        public GameInterfaces GameInterface { get; set; }
        public GameCapabilities GameCapabilities { get; set; }
        public string GameVersion { get; set; }
        /// <summary>
        /// True while the game is in a state worth recording.
        /// </summary>
        public bool IsValidStateForSelvoVan { get; set; }
        /// <summary>
        /// True where the game gives results for the other drivers, not just the player.
        /// </summary>
        public bool HasOpponentResults { get; set; }
        /// <summary>
        /// The wheel and controller buttons held down, one bit each.
        /// </summary>
        public long ControllerButtonFlags { get; set; }
        public SessionInfo SessionInfo { get; set; }
        public Track Track { get; set; }
        /// <summary>
        /// The player's car.
        /// </summary>
        public Car Car { get; set; }
        public TuningResults TuningResults { get; set; }
        /// <summary>
        /// Every driver seen in the session, by the reader's key for them.
        /// </summary>
        public Dictionary<string, Driver> Drivers { get; set; }
        /// <summary>
        /// The drivers in running order, slot 0 first; empty slots are null.
        /// </summary>
        public Driver[] RaceOrder { get; set; }
        public Driver SpectatedDriver { get; set; }

        /// <summary>
        /// The player's driver (the one with IsPlayer), or null while there is none.
        /// </summary>
        public Driver Player
        {
            get
            {
                if (_player == null || !_player.IsPlayer || _iPlayerScanCount != Drivers.Count)
                {
                    _player = null;
                    _iPlayerScanCount = Drivers.Count;
                    foreach (var driver in Drivers.Values)
                    {
                        if (driver.IsPlayer)
                        {
                            _player = driver;
                            break;
                        }
                    }
                }

                return _player;
            }
        }

        /// <summary>
        /// The driver with this key, made and added the first time. An existing driver takes the
        /// player flag given, and the name where it has none. An empty key gives null.
        /// </summary>
        public Driver GetOrCreateDriver(string driverID, string driverName, bool isPlayer)
        {
            if (String.IsNullOrEmpty(driverID))
            {
                return null;
            }

            if (Drivers.TryGetValue(driverID, out var driver))
            {
                driver.IsPlayer = isPlayer;
                if (String.IsNullOrEmpty(driver.DriverName))
                {
                    driver.UpdateDriverName(driverName);
                }

                return driver;
            }

            driver = new Driver(driverID, driverName, isPlayer);
            Drivers.Add(driverID, driver);
            return driver;
        }

        /// <summary>
        /// Marks the driver with this key, or else with this name, as gone from the session.
        /// </summary>
        public void NotifyDriverHasLeftSession(string driverID)
        {
            if (String.IsNullOrEmpty(driverID))
            {
                return;
            }

            if (Drivers.TryGetValue(driverID, out var driver))
            {
                driver.HasLeftSession = true;
                return;
            }

            foreach (var named in Drivers.Values)
            {
                if (named.DriverName == driverID)
                {
                    named.HasLeftSession = true;
                }
            }
        }

        /// <summary>
        /// Works out what the game does not give, once per update, after the reader has written
        /// the frame: each driver's lap figures (closing a lap once CurrentLapNum moves on, laps
        /// completed, race time, finished state, tyre age, fuel use from the player's car), the
        /// session extremes and the tuning results; and with bUpdateDeltas the gaps and names of
        /// the cars ahead and behind and to the leader, for the drivers in RaceOrder that have a
        /// position.
        /// </summary>
        public void UpdateRaceStatistics(DeltaMethod deltaMethod = DeltaMethod.Origin, bool bUpdateDeltas = true)
        {
            var player = Player;
            foreach (var driver in Drivers.Values)
            {
                driver.IsFinished = driver.RaceState == RaceStates.Finished
                    || driver.RaceState == RaceStates.Completed
                    || driver.RaceState == RaceStates.RaceCompleted;
                driver.UpdateStatistics(driver == player ? Car : null);
            }

            if (bUpdateDeltas)
            {
                UpdateDeltas();
            }

            if (player != null && player.CurrentLapNum > 0)
            {
                Car.Minimums.UpdateExtreme(Car, false, !_bMetricsSeeded);
                Car.Maximums.UpdateExtreme(Car, true, !_bMetricsSeeded);
                SessionInfo.Minimums.UpdateMin(SessionInfo, !_bMetricsSeeded);
                SessionInfo.Maximums.UpdateMax(SessionInfo, !_bMetricsSeeded);
                _bMetricsSeeded = true;

                TuningResults.Update(player, Car);
            }
        }

        /// <summary>
        /// The short code of a game, as its logo and recorded sessions name it (e.g. "AC", "ACC",
        /// "PCARS2", "F12022").
        /// </summary>
        public static string ToInterfaceCode(GameInterfaces gameInterface)
        {
            switch (gameInterface)
            {
                case GameInterfaces.AC_PC:
                    return "AC";
                case GameInterfaces.ASSETTO_CORSA_UDP:
                    return "ACUDP";
                case GameInterfaces.AMS2:
                case GameInterfaces.AMS2_SHARED_MEM:
                    return "AMS2";
                case GameInterfaces.AUTOMOBILISTA:
                    return "AMS";
                case GameInterfaces.FORZA_MOTORSPORT_7:
                    return "FM7";
                case GameInterfaces.FORZA_MOTORSPORT_2023:
                    return "FM2023";
                case GameInterfaces.GRAN_TURISMO_SPORT:
                    return "GTSPORT";
                case GameInterfaces.GRAN_TURISMO_7:
                    return "GT7";
                case GameInterfaces.IRACING:
                    return "IR";
                case GameInterfaces.PROJECT_CARS_1:
                    return "PCARS";
                case GameInterfaces.PROJECT_CARS_2:
                case GameInterfaces.PROJECT_CARS_2_SHARED_MEM:
                    return "PCARS2";
                case GameInterfaces.PROJECT_CARS_3:
                    return "PCARS3";
                case GameInterfaces.Kart_Kraft:
                    return "KK";
                default:
                    return gameInterface.ToString().Replace("_", "").ToUpperInvariant();
            }
        }

        private void UpdateDeltas()
        {
            // rank the drivers with a position, by position
            var iRanked = 0;
            foreach (var driver in RaceOrder)
            {
                if (driver == null || driver.CurrentPosition <= 0 || iRanked == _ranked.Length)
                {
                    continue;
                }

                var i = iRanked++;
                while (i > 0 && _ranked[i - 1].CurrentPosition > driver.CurrentPosition)
                {
                    _ranked[i] = _ranked[i - 1];
                    i--;
                }

                _ranked[i] = driver;
            }

            for (var i = 0; i < iRanked; i++)
            {
                var driver = _ranked[i];
                var ahead = i > 0 ? _ranked[i - 1] : null;
                var behind = i < iRanked - 1 ? _ranked[i + 1] : null;

                driver.DriverAheadName = ahead?.DriverName ?? "";
                driver.DeltaDriverAhead = ahead == null ? 0M : Gap(ahead, driver);
                driver.DeltaDriverAheadLaps = ahead == null ? 0M : -LapsBetween(ahead, driver);
                driver.DriverBehindName = behind?.DriverName ?? "";
                driver.DeltaDriverBehind = behind == null ? 0M : -Gap(driver, behind);
                driver.DeltaDriverBehindLaps = behind == null ? 0M : LapsBetween(driver, behind);
                driver.DeltaRaceLeader = i == 0 ? 0M : Gap(_ranked[0], driver);
            }

            Array.Clear(_ranked, 0, iRanked);
        }

        /// <summary>
        /// Distance covered since the start line, in metres.
        /// </summary>
        private decimal RaceDistance(Driver driver)
            => Math.Max(0, driver.CurrentLapNum - 1) * Track.TrackLength + driver.LapDistanceM;

        /// <summary>
        /// Whole laps the first car is ahead of the second.
        /// </summary>
        private int LapsBetween(Driver first, Driver second)
        {
            if (Track.TrackLength <= 0)
            {
                return Math.Max(0, first.CurrentLapNum - second.CurrentLapNum);
            }

            return Math.Max(0, (int)Math.Floor((RaceDistance(first) - RaceDistance(second)) / Track.TrackLength));
        }

        /// <summary>
        /// Seconds the second car is behind the first. Two finished cars on the same lap count
        /// differ by their race times; otherwise the distance between them is taken at the second
        /// car's pace (its last lap, else its best, else its current lap so far).
        /// </summary>
        private decimal Gap(Driver first, Driver second)
        {
            if (first.IsFinished && second.IsFinished && first.LapsCompleted == second.LapsCompleted)
            {
                return Math.Max(0M, second.RaceTime - first.RaceTime);
            }

            if (Track.TrackLength <= 0)
            {
                return 0M;
            }

            var lapPace = second.LastLap.LapTime > 0 ? second.LastLap.LapTime
                : second.SessionBestLap.LapTime > 0 ? second.SessionBestLap.LapTime
                : second.LapDistanceM > 0 ? second.CurrentLapTime * Track.TrackLength / second.LapDistanceM
                : 0M;

            return Math.Max(0M, (RaceDistance(first) - RaceDistance(second)) / Track.TrackLength * lapPace);
        }
    }
}
