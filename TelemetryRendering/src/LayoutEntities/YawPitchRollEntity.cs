/*
 * Shows one of yaw, pitch or roll as a boxed readout: the value to three decimals at the top left,
 * the axis name in the centre, and a yellow marker. The marker is offset by the value scaled so
 * that 360 units span the box width. The text painter is created on the first Render and reused,
 * with only its colour refreshed each frame.
 */
using SkiaSharp;
using TelemetryEngine.Telemetry;
using SelroLix.Shared;

namespace TelemetryRendering.LayoutEntities
{
    public class YawPitchRollEntity : ILayoutEntity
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

        public enum IsYawPitchOrRoll { Yaw, Pitch, Roll};

        public float Value { get; set; } = 0f;

        public IsYawPitchOrRoll ValueType { get; set; } = IsYawPitchOrRoll.Yaw;

        public YawPitchRollEntity(IsYawPitchOrRoll type, float x, float y, float w, float h, float fontSize, byte borderWidth = 0)
        {
            X = x;
            Y = y;
            Width = w;
            Height = h;
            BorderWidth = borderWidth;
            FontSize = fontSize;
            ValueType = type;
        }

        private SKPaint _textPainter;

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (_textPainter == null)
            {
                // Because the painter is created once, font settings changed after the first
                // Render are ignored.
                _textPainter = canvas.GetStringPainter("00.000", FontName, FontSize, TextColor, IsBold, IsItalic);
            }
            _textPainter.Color = TextColor;

            var elemX = X + xOffset;
            var elemY = Y + yOffset;

            SKRect rect = SKRect.Create(elemX, elemY, Width, Height);
            SKColor boundsFillColor = SKColors.DarkGray;
            SKColor lineColor = SKColors.Gray;
            SKColor textColor = SKColors.White;

            canvas.DrawFilledRectangle(rect, lineColor, boundsFillColor, 1);

            // Always prints exactly three decimals, formatted in the current culture.
            canvas.DrawSimpleText(rect, Value.ToString("0.000"), AlignmentMethods.TopLeft, _textPainter);

            // With a box 180 wide the scale is 0.5, so a value of 90 shifts the marker 45 pixels;
            // positive values move right or down.
            float scale = (rect.Width / 360f);
            float value = (Value * scale);

            if (ValueType == IsYawPitchOrRoll.Yaw)
            {
                canvas.DrawSimpleText(rect, "Yaw", AlignmentMethods.Center, _textPainter);
                // Yaw uses a 16-pixel tick along the bottom edge, moved horizontally from the
                // centre.
                canvas.DrawLine(rect.MidX + value, rect.Bottom - 16, rect.MidX + value, rect.Bottom, SKColors.Yellow, 1);

            }
            else if (ValueType == IsYawPitchOrRoll.Pitch)
            {
                // Pitch uses a 24-pixel gray zero mark at mid-height on the right edge and a
                // 16-pixel yellow tick moved vertically. The vertical shift still uses the
                // width-based scale.
                canvas.DrawSimpleText(rect, "Pitch", AlignmentMethods.Center, _textPainter);

                // center line
                canvas.DrawLine(rect.Right - 24, rect.MidY, rect.Right, rect.MidY, lineColor, 1);

                // value line
                canvas.DrawLine(rect.Right - 16, rect.MidY + value, rect.Right, rect.MidY + value, SKColors.Yellow, 1);

            }
            else if (ValueType == IsYawPitchOrRoll.Roll)
            {
                // Roll draws a gray baseline across the box 16 pixels above the bottom. The yellow
                // line is inset 8 pixels at each end and passes the scaled value to a DrawLine
                // overload.
                canvas.DrawSimpleText(rect, "Roll", AlignmentMethods.Center, _textPainter);

                // center line
                canvas.DrawLine(rect.Left, rect.Bottom - 16, rect.Right, rect.Bottom - 16, lineColor, 1);
                // value line
                canvas.DrawLine(rect.Left + 8, rect.Bottom - 16, rect.Right - 8, rect.Bottom - 16, SKColors.Yellow, value, 1);

            }

        }
    }
}
