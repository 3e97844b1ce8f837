/*
 * Two steering display kinds; Wheel is zero and the default.
 */
namespace TelemetryRendering.Components.SteeringIndicator
{
    public enum SteeringIndicatorType
    {
        Wheel,
        Bar
    }
}
