namespace TelemetryInterfaces.F12023.Enums
{
    /// <summary>
    /// Lap data pitStatus, as sent.
    /// </summary>
    public enum F12023_PitStatus : byte
    {
        None = 0,
        Pitting = 1,
        InPitArea = 2,
    }
}
