/*
 * Draws a fixed figure inside the box given by two corner points: two horizontal bars, one
 * LineThickness below the top and one LineThickness above the bottom, joined by a vertical bar at
 * the horizontal middle, with a filled circle over each joint drawn with the border settings. The
 * layout offsets passed to Render shift the whole figure. Every size and colour is read from the
 * public properties on each call, so changing them between frames changes the next drawing.
 */
using SkiaSharp;

namespace TelemetryRendering.LayoutEntities
{
    public class SimpleDrivetrainEntity : ILayoutEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;
        public byte BorderWidth;
        public SKColor BorderColor { get; set; } = SKColors.White;
        public SKColor FillColor { get; set; } = SKColors.White;

        public int LineThickness { get; set; } = 8;
        public SimpleDrivetrainEntity(float x1, float y1, float x2, float y2, int lineThickness, SKColor fillColor, SKColor borderColor, byte borderWidth)
        {
            X = x1;
            Y = y1;
            // Width and Height come from the corner difference; corners (10,20) and (74,84) give
            // 64 by 64.
            Width = x2-x1;
            Height = y2-y1;
            BorderWidth = borderWidth;
            BorderColor = borderColor;
            FillColor = fillColor;
            LineThickness = lineThickness;
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            float staticX = this.X + xOffset;
            float staticY = this.Y + yOffset;
            float middleW = this.Width / 2;
            //Draw lines
            canvas.DrawLine(staticX, staticY + LineThickness, staticX + Width, staticY + LineThickness, FillColor, 0f, LineThickness);
            canvas.DrawLine(staticX, staticY + (Height - LineThickness), staticX + Width, staticY + (Height - LineThickness), FillColor, 0f, LineThickness);
            canvas.DrawLine(staticX + middleW, staticY + LineThickness, staticX + middleW, staticY + (Height - LineThickness), FillColor, 0f, LineThickness);

            //draw Circles
            SKRect rect1 = new SKRect(staticX + (middleW - LineThickness), staticY, staticX + (middleW + LineThickness), staticY + (2 * LineThickness));
            // The box built above is 2*LineThickness square and centred on the middle x; with
            // LineThickness 8 and Height 64 the top box spans y..y+16, centred on the bar at y+8,
            // and the bottom one spans y+48..y+64, centred on the bar at y+56.
            canvas.FillCircle(rect1, FillColor, BorderColor, BorderWidth);
            SKRect rect2 = new SKRect(staticX + (middleW - LineThickness), staticY + (Height - (2 * LineThickness)), staticX + (middleW + LineThickness), staticY + Height);
            canvas.FillCircle(rect2, FillColor, BorderColor, BorderWidth);
        }

    }
}
