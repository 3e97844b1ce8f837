/*
 * Two indicator shapes; Rectangle is zero and therefore the default.
 */
namespace TelemetryRendering.Components.RPMIndicator
{
    public enum RPMIndicatorType
    {
        Rectangle,
        Curved
    }
}
