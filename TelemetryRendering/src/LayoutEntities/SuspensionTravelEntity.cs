/*
 * Draws a grey box for one suspension reading, with the travel ratio as a percentage on the top
 * half, the travel in metres on the bottom half, and a short yellow marker on the right edge whose
 * height follows the ratio. The outline turns dark red while OTGCooldownActive is set. The marker
 * sits Height * SuspensionTravelRatio below the top, so Height 40 and ratio 0.25 put it 10 pixels
 * down. All values are plain settable properties read on each Render.
 */
using SkiaSharp;

namespace TelemetryRendering.LayoutEntities
{
    public class SuspensionTravelEntity : ILayoutEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;

        public byte BorderWidth;

        public AlignmentMethods Alignment { get; private set; } = AlignmentMethods.Left;
        
        public float SuspensionTravelRatio { get; set; }
        public float SuspensionTravelMeters { get; set; }
        public bool OTGCooldownActive { get; set; }
        public string FontName { get; set; } = TextEntity.Font_Default;
        public float FontSize { get; private set; } = 20;
        public bool IsBold { get; set; } = false;
        public bool IsItalic { get; set; } = false;
        public SKColor TextColor { get; set; } = SKColors.White;
        private SKPaint _textPainter;

        public SuspensionTravelEntity(float x, float y, float w, float h, float fontSize, byte borderWidth = 0)
        {
            this.X = x;
            this.Y = y;
            this.Width = w;
            this.Height = h;
            this.BorderWidth = borderWidth;
            this.FontSize = fontSize;
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (_textPainter == null)
            {
                // The painter is sized from a sample string only once; just its colour is
                // refreshed each frame, so TextColor changes take effect but font changes do not.
                _textPainter = canvas.GetStringPainter("100%", this.FontName, this.FontSize, this.TextColor, this.IsBold, this.IsItalic);
            }
            _textPainter.Color = this.TextColor;
            float rectX = this.X + xOffset;
            float rectY = this.Y + yOffset;
            var r = SKRect.Create(rectX, rectY, this.Width, this.Height);
            var r1 = SKRect.Create(rectX, rectY, this.Width, this.Height / 2f);
            var r2 = SKRect.Create(rectX, rectY + (this.Height / 2f), this.Width, this.Height / 2f);
            var outlineColor = OTGCooldownActive ? SKColors.DarkRed : SKColors.DarkGray;
            var fillColor = SKColors.Gray;
            
            canvas.DrawFilledRectangle(r, fillColor, outlineColor, 1);
            
            // P1 gives a percentage with one decimal, and 0.000m gives three decimals followed by
            // a literal m, so 0.1234 shows as 0.123m.
            canvas.DrawSimpleText(r1, SuspensionTravelRatio.ToString("P1"), AlignmentMethods.Left, _textPainter);
            canvas.DrawSimpleText(r2, SuspensionTravelMeters.ToString("0.000m"), AlignmentMethods.Left, _textPainter);

            //DRAW OTG
            canvas.DrawLine(r.Right - 16, r.Top + (this.Height * SuspensionTravelRatio), r.Right, r.Top + (this.Height * SuspensionTravelRatio), SKColors.Yellow, 1, null);
        }
    }
}
