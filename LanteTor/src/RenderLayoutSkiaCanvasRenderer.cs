/*
 * Adds a paint entry point to the shared Skia renderer base: it opens a paint pass, scales the
 * canvas when needed, then measures strings and draws the layout, and it always ends the pass,
 * even if drawing throws.
 */
using SkiaSharp;
using TelemetryRendering.Layouts;

namespace LanteTor
{
    public class RenderLayoutSkiaCanvasRenderer : TelemetryRendering.RenderLayoutSkiaCanvasRendererBase
    {
        public RenderLayoutSkiaCanvasRenderer(IRenderLayoutHelper helper, int canvasWidth, int canvasHeight, uint bgColorRGB = 0x333333): base(helper, canvasWidth, canvasHeight, bgColorRGB)
        {
        }

        public void PaintSurface(SKCanvas canvas, float densityScale = 1f)
        {
            // When BeginPaint refuses, nothing is drawn and EndPaint is not called.
            if (!BeginPaint(canvas))
            {
                return;
            }

            try
            {
                if (densityScale != 1f)
                {
                    canvas.Scale(densityScale);
                }

                MeasureStrings();
                DrawLayout();
            }
            finally
            {
                EndPaint();
            }
        }
    }
}
