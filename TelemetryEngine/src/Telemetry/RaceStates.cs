namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The state of a session, or of one driver in it. The declared order matters: every state
    /// up to and including Racing is "on track", every state from Finished on is "finished", and
    /// Pending and every earlier state come before Started.
    /// </summary>
    public enum RaceStates
    {
        Unknown = 0,
        NoSession,
        NotInRace,
        Pending,
        NotStarted,
        ReadyGo,
        Started,
        InSession,
        Running,
        Pitting,
        Racing,
        Finished,
        Completed,
        RaceCompleted,
        NotClassified,
        DNF,
        Retired,
        WasRetired,
        Crashed,
        Disqualified,
    }
}
