/*
 * Gives the remote telemetry role; the default value 0 is None, neither transmitter nor receiver.
 */
namespace LanteTor.Shared.Enums
{
    public enum RemoteTelemetryModes
    {
        None = 0,
        Transmitter = 1,
        Receiver = 2,
    }
}
