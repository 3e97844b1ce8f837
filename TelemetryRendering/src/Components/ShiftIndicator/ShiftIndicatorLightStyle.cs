/*
 * Two light shapes; LEDRectangle is zero and therefore the default.
 */
namespace TelemetryRendering.Components.ShiftIndicator
{
    public enum ShiftIndicatorLightStyle
    {
        LEDRectangle,
        LEDCircle
    }
}
