namespace TelemetryInterfaces.F12023.Enums
{
    /// <summary>
    /// Lap data driverStatus, as sent.
    /// </summary>
    public enum F12023_DriverStatus : byte
    {
        InGarage = 0,
        FlyingLap = 1,
        InLap = 2,
        OutLap = 3,
        OnTrack = 4,
    }
}
