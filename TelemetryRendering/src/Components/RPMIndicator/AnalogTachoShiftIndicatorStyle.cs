/*
 * Two choices, None or LED; None is zero and the default.
 */
namespace TelemetryRendering.Components.RPMIndicator
{
    public enum AnalogTachoShiftIndicatorStyle
    {
        None,
        LED
    }
}
