/*
 * Contract for an item with settable position and size that draws onto a canvas at given offsets.
 */
using TelemetryRendering.Drawing;

namespace TelemetryRendering.LayoutEntities
{
    public interface ILayoutEntity
    {
        float X { get; set; }
        float Y { get; set; }
        float Width { get; set; }
        float Height { get; set; }
        void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset);
    }
}
