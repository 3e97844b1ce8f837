/*
 * Three choices, with None as zero and therefore the default.
 */
namespace TelemetryRendering.Components.RPMIndicator
{
    public enum AnalogSpeedIndicatorStyle
    {
        None,
        Speed,
        Gear
    }
}
