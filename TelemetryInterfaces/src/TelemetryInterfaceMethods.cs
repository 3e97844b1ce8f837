namespace TelemetryInterfaces
{
    /// <summary>
    /// How a reader receives the game's telemetry.
    /// </summary>
    public enum TelemetryInterfaceMethods
    {
        UDP = 0,
        SharedMemory = 1,
    }
}
