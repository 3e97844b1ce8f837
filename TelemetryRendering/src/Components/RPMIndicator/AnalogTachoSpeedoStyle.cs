/*
 * Three choices, with None as zero and therefore the default.
 */
namespace TelemetryRendering.Components.RPMIndicator
{
    public enum AnalogTachoSpeedoStyle
    {
        None,
        Speed,
        Gear
    }
}
