/*
 * Lists three shape kinds; Rectangle is zero and therefore the default.
 */
namespace TelemetryRendering.Components.Background
{
    public enum ShapeType
    {
        Rectangle,
        Circle,
        Line
    }
}
