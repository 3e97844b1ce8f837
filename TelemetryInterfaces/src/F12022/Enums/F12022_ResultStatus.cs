namespace TelemetryInterfaces.F12022.Enums
{
    /// <summary>
    /// LapData and FinalClassification m_resultStatus, as the game sends it. A car whose status is
    /// Invalid or Inactive sends no data.
    /// </summary>
    public enum F12022_ResultStatus : byte
    {
        Invalid = 0,
        Inactive = 1,
        Active = 2,
        Finished = 3,
        DNF = 4,
        Disqualified = 5,
        NotClassified = 6,
        Retired = 7,
    }
}
