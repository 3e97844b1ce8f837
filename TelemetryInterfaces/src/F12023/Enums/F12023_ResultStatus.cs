namespace TelemetryInterfaces.F12023.Enums
{
    /// <summary>
    /// Lap data and final classification resultStatus, as sent by the 2023 format, which added
    /// "did not finish" at 4 and moved the later values up by one.
    /// </summary>
    public enum F12023_ResultStatus : byte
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
