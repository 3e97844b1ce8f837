namespace SyreBex.Sync
{
    /// <summary>
    /// Sync storage configuration settings.
    /// </summary>
    public class SyncOptions
    {
        /// <summary>
        /// Sync practice sessions.
        /// </summary>
        public bool SyncSessionPractice { get; set; }
        /// <summary>
        /// Sync qualifying sessions.
        /// </summary>
        public bool SyncSessionQualifying { get; set; }
        /// <summary>
        /// Sync race sessions.
        /// </summary>
        public bool SyncSessionRace { get; set; }
        /// <summary>
        /// Sync time trial sessions.
        /// </summary>
        public bool SyncSessionTimeTrial { get; set; }
        /// <summary>
        /// Sync other sessions.
        /// </summary>
        public bool SyncSessionOther { get; set; }

        /// <summary>
        /// Analysis telemetry sync mode for practice session.
        /// </summary>
        public TelemetryProcessing.Enums.AnalysisSyncMode AnalysisModePractice { get; set; }
        /// <summary>
        /// Analysis telemetry sync mode for qualifying session.
        /// </summary>
        public TelemetryProcessing.Enums.AnalysisSyncMode AnalysisModeQualifying { get; set; }
        /// <summary>
        /// Analysis telemetry sync mode for race session.
        /// </summary>
        public TelemetryProcessing.Enums.AnalysisSyncMode AnalysisModeRace { get; set; }
        /// <summary>
        /// Analysis telemetry sync mode for time trial session.
        /// </summary>
        public TelemetryProcessing.Enums.AnalysisSyncMode AnalysisModeTimeTrial { get; set; }
        /// <summary>
        /// Analysis telemetry sync mode for other session.
        /// </summary>
        public TelemetryProcessing.Enums.AnalysisSyncMode AnalysisModeOther { get; set; }

        /// <summary>
        /// True when any session type is set to upload or any analysis mode differs from
        /// None, so a single enabled flag is enough. It is false only when all five
        /// session flags are false and all five analysis modes equal None, which is the
        /// state of a freshly constructed instance only if None is the enum's zero
        /// value. Adding a new session type needs both its flag and its mode added here.
        /// </summary>
        public bool IsSyncConfigured => SyncSessionPractice || SyncSessionQualifying
            || SyncSessionRace || SyncSessionTimeTrial || SyncSessionOther
            || AnalysisModePractice != TelemetryProcessing.Enums.AnalysisSyncMode.None
            || AnalysisModeQualifying != TelemetryProcessing.Enums.AnalysisSyncMode.None
            || AnalysisModeRace != TelemetryProcessing.Enums.AnalysisSyncMode.None
            || AnalysisModeTimeTrial != TelemetryProcessing.Enums.AnalysisSyncMode.None
            || AnalysisModeOther != TelemetryProcessing.Enums.AnalysisSyncMode.None;
    }
}
