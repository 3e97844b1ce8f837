namespace TelemetryInterfaces.F12022.Enums
{
    /// <summary>
    /// LapData m_pitStatus, as the game sends it.
    /// </summary>
    public enum F12022_PitStatus : byte
    {
        None = 0,
        Pitting = 1,
        InPitArea = 2,
    }
}
