namespace TelemetryInterfaces.F12022.Enums
{
    /// <summary>
    /// LapData m_driverStatus, as the game sends it.
    /// </summary>
    public enum F12022_DriverStatus : byte
    {
        InGarage = 0,
        FlyingLap = 1,
        InLap = 2,
        OutLap = 3,
        OnTrack = 4,
    }
}
