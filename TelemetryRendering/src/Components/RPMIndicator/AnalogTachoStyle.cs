/*
 * Two dial styles; Full is zero and therefore the default.
 */
namespace TelemetryRendering.Components.RPMIndicator
{
    public enum AnalogTachoStyle
    {
        Full,
        HalfCut
    }
}
