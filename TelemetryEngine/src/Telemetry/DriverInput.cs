namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// Holds nothing yet; one file names it in a using alias.
    /// </summary>
    public class DriverInput
    {
    }
}
