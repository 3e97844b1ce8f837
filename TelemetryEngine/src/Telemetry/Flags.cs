namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The flag shown to a driver.
    /// </summary>
    public enum Flags
    {
        None = 0,
        Green,
        Yellow,
        Blue,
        White,
        Red,
        Black,
        Checkered,
        KeepRacing,
    }
}
