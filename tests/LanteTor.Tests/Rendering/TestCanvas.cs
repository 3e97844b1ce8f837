using System;
using SkiaSharp;
using TelemetryRendering;
using TelemetryRendering.Layouts;

namespace LanteTor.Tests.Rendering
{
    /// <summary>
    /// The page's canvas as the app's renderer drives it: one paint onto a bitmap of the canvas size.
    /// </summary>
    sealed class TestCanvas : RenderLayoutSkiaCanvasRendererBase
    {
        public TestCanvas(IRenderLayoutHelper helper, int width, int height) : base(helper, width, height)
        {
        }

        /// <summary>
        /// Draws the layout, or what draw does instead, and returns the picture.
        /// </summary>
        public SKBitmap Paint(Action<TestCanvas> draw = null)
        {
            var bitmap = new SKBitmap(CanvasWidth, CanvasHeight);
            using (var canvas = new SKCanvas(bitmap))
            {
                Xunit.Assert.True(BeginPaint(canvas));
                try
                {
                    MeasureStrings();
                    if (draw == null) DrawLayout(); else draw(this);
                }
                finally
                {
                    EndPaint();
                }
            }
            return bitmap;
        }

        /// <summary>
        /// How many pixels in the rectangle match the test.
        /// </summary>
        public static int Count(SKBitmap bitmap, SKRectI rect, Func<SKColor, bool> test)
        {
            int iCount = 0;
            for (int y = Math.Max(0, rect.Top); y < Math.Min(bitmap.Height, rect.Bottom); y++)
                for (int x = Math.Max(0, rect.Left); x < Math.Min(bitmap.Width, rect.Right); x++)
                    if (test(bitmap.GetPixel(x, y))) iCount++;
            return iCount;
        }
    }
}
