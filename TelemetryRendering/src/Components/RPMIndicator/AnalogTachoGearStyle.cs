/*
 * Two choices, None or Gear; None is zero and the default.
 */
namespace TelemetryRendering.Components.RPMIndicator
{
    public enum AnalogTachoGearStyle
    {
        None,
        Gear
    }
}
