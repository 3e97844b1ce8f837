/*
 * Byte-backed; ResizeCanvas is zero and the default, and None is three.
 */
namespace TelemetryRendering.Layouts
{
    public enum PageResizeMethods : byte
    {
        ResizeCanvas,

        AspectScaleThenResize,

        AspectScale,

        None
    }
}
