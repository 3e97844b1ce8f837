/*
 * Stored as a byte; Landscape is zero and therefore the default.
 */
namespace TelemetryRendering.Layouts
{
    public enum PageOrientation : byte
    {
        Landscape,
        Portrait
    }
}
