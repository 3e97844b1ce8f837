namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The session being driven. Times are in seconds and temperatures in °C.
    /// </summary>
    public class SessionInfo
    {
        public GameStates GameState { get; set; }
        public SessionTypes SessionType { get; set; }
        public RaceStates RaceState { get; set; }
        public bool IsMultiplayer { get; set; }
        public bool IsSpectating { get; set; }
        public bool IsTimeBasedSession { get; set; }
        public int SessionNumPlayers { get; set; }
        public int SessionNumLaps { get; set; }
        public int SessionDurationMins { get; set; }
        /// <summary>
        /// Seconds left in the session; -1 where the game does not say.
        /// </summary>
        public decimal SessionTimeRemaining { get; set; }
        public decimal ElapsedSessionTime { get; set; }
        public decimal AmbientTempC { get; set; }
        public decimal TrackTempC { get; set; }
        public decimal PitLaneSpeedLimitKPH { get; set; }
        public sbyte EnforcedPitStopLap { get; set; }
        public int PitstopWindowIdealLap { get; set; }
        public int PitstopWindowLatestLap { get; set; }
        public int PitstopRejoinPosition { get; set; }
        /// <summary>
        /// The fastest lap on record for the track, where the game gives one.
        /// </summary>
        public LapInfo WorldBest { get; set; } = new LapInfo();
        /// <summary>
        /// The player's own fastest lap on record for the track, where the game gives one.
        /// </summary>
        public LapInfo PersonalBest { get; set; } = new LapInfo();
        /// <summary>
        /// The lowest temperatures seen this session (filled by Telemetry.UpdateRaceStatistics).
        /// </summary>
        public SessionInfoMetric Minimums { get; set; } = new SessionInfoMetric();
        /// <summary>
        /// The highest temperatures seen this session (filled by Telemetry.UpdateRaceStatistics).
        /// </summary>
        public SessionInfoMetric Maximums { get; set; } = new SessionInfoMetric();
    }
}
