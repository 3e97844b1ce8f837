namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// Holds nothing yet; two files name it in a using static.
    /// </summary>
    public class Session
    {
    }
}
