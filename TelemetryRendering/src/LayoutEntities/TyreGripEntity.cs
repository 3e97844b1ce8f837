/*
 * Draws a square split into four wheel quadrants (front-left, front-right, rear-left, rear-right).
 * Each quadrant shows three caller-set values: slip centred, slip ratio at the top left and slip
 * angle at the bottom right. The text painter is created on the first Render and reused
 * afterwards. Only its colour is refreshed each frame, so font name, size, bold and italic changes
 * made after that first Render have no effect.
 */
using SkiaSharp;
using TelemetryEngine.Telemetry;

namespace TelemetryRendering.LayoutEntities
{
    public class TyreGripEntity : ILayoutEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;

        public bool IsBold { get; set; } = false;
        public bool IsItalic { get; set; } = false;
        public string FontName { get; set; } = TextEntity.Font_Default;
        public float FontSize { get; private set; } = 20;
        public byte BorderWidth = 0;
        public SKColor TextColor { get; set; } = SKColors.White;
        public AlignmentMethods Alignment { get; private set; }

        /// <summary>
        /// The single size argument sets both width and height, so the entity is always square.
        /// </summary>
        public TyreGripEntity(float x, float y, float size, float fontSize, byte borderWidth = 0)
        {
            X = x;
            Y = y;
            Width = size;
            Height = size;
            BorderWidth = borderWidth;
            FontSize = fontSize;
        }

        public float SlipFL { get; set; }
        public float SlipFR { get; set; }
        public float SlipRL { get; set; }
        public float SlipRR { get; set; }

        public float SlipRatioFL { get; set; }
        public float SlipRatioFR { get; set; }
        public float SlipRatioRL { get; set; }
        public float SlipRatioRR { get; set; }

        public float SlipAngleFL { get; set; }
        public float SlipAngleFR { get; set; }
        public float SlipAngleRL { get; set; }
        public float SlipAngleRR { get; set; }

        private SKPaint _textPainter;

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (_textPainter == null)
            {
                _textPainter = canvas.GetStringPainter("100%", FontName, FontSize, TextColor, IsBold, IsItalic);
            }
            // Reapplying the colour each frame lets TextColor changes show up on the cached
            // painter.
            _textPainter.Color = TextColor;

            var elemX = X + xOffset;
            var elemY = Y + yOffset;

            SKRect rect = SKRect.Create(elemX, elemY, Width, Height);
            // Quadrants split at the midpoints: front wheels on top and rear wheels below, left
            // wheels on the left.
            SKRect wheelFLRect = new SKRect(rect.Left, rect.Top, rect.MidX, rect.MidY);
            SKRect wheelFRRect = new SKRect(rect.MidX, rect.Top, rect.Right, rect.MidY);
            SKRect wheelRLRect = new SKRect(rect.Left, rect.MidY, rect.MidX, rect.Bottom);
            SKRect wheelRRRect = new SKRect(rect.MidX, rect.MidY, rect.Right, rect.Bottom);

            SKColor boundsFillColor = SKColors.DarkGray;
            SKColor lineColor = SKColors.Gray;
            SKColor textColor = SKColors.White;

            // A gray-bordered dark fill with a gray cross divides the four quadrants.
            canvas.DrawFilledRectangle(rect, lineColor, boundsFillColor, 1);

            canvas.DrawLine(rect.MidX, rect.Top, rect.MidX, rect.Bottom, lineColor, 1);
            canvas.DrawLine(rect.Left, rect.MidY, rect.Right, rect.MidY, lineColor, 1);

            // slip %
            wheelFLRect.Bottom -= FontSize;
            // Each quadrant's bottom is raised by FontSize: at size 128 and font size 20, a
            // 64-tall quadrant becomes 44 tall. This lifts the bottom-right angle text by one font
            // height.
            wheelFRRect.Bottom -= FontSize;
            wheelRLRect.Bottom -= FontSize;
            wheelRRRect.Bottom -= FontSize;

            // Values are printed with the default float formatting, so they are not rounded.
            canvas.DrawSimpleText(wheelFLRect, SlipFL.ToString(), AlignmentMethods.Center, _textPainter);
            canvas.DrawSimpleText(wheelFRRect, SlipFR.ToString(), AlignmentMethods.Center, _textPainter);
            canvas.DrawSimpleText(wheelRLRect, SlipRL.ToString(), AlignmentMethods.Center, _textPainter);
            canvas.DrawSimpleText(wheelRRRect, SlipRR.ToString(), AlignmentMethods.Center, _textPainter);

            // ratio
            canvas.DrawSimpleText(wheelFLRect, SlipRatioFL.ToString(), AlignmentMethods.TopLeft, _textPainter);
            // Slip ratios share the same trimmed quadrants, aligned to the top left.
            canvas.DrawSimpleText(wheelFRRect, SlipRatioFR.ToString(), AlignmentMethods.TopLeft, _textPainter);
            canvas.DrawSimpleText(wheelRLRect, SlipRatioRL.ToString(), AlignmentMethods.TopLeft, _textPainter);
            canvas.DrawSimpleText(wheelRRRect, SlipRatioRR.ToString(), AlignmentMethods.TopLeft, _textPainter);

            // angle
            canvas.DrawSimpleText(wheelFLRect, SlipAngleFL.ToString(), AlignmentMethods.BottomRight, _textPainter);
            // Slip angles are aligned to the bottom right of the trimmed quadrants.
            canvas.DrawSimpleText(wheelFRRect, SlipAngleFR.ToString(), AlignmentMethods.BottomRight, _textPainter);
            canvas.DrawSimpleText(wheelRLRect, SlipAngleRL.ToString(), AlignmentMethods.BottomRight, _textPainter);
            canvas.DrawSimpleText(wheelRRRect, SlipAngleRR.ToString(), AlignmentMethods.BottomRight, _textPainter);
        }
    }
}
