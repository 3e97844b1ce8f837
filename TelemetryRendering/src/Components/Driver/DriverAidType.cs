/*
 * Names eight driver aids, numbered zero to seven in declaration order.
 */
namespace TelemetryRendering.Components.Driver
{
    public enum DriverAidType
    {
        ABS,
        TC,
        ESC,
        Pit,
        DRS,
        ERS,
        Headlights,
        Handbrake
    }
}
