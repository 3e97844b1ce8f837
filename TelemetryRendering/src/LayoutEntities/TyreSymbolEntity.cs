/*
 * Draws a text value centred inside a ring, over an optional filled and bordered box. The
 * constructor sets the ring diameter once from the base font size and scale, so later changes to
 * FontSize or FontScale leave it unchanged unless Diameter is set too. Each Render call works out
 * the scaled sizes, then draws the box, the ring and the text in that order, so the text sits on
 * top.
 */
using SkiaSharp;
using SelroLix.Shared;

namespace TelemetryRendering.LayoutEntities
{
    /// <summary>
    /// Draws a short text value inside a ring sized from the font, over an optional background box.
    /// </summary>
    public class TyreSymbolEntity : ILayoutTextEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get ; set; } = 32;
        public float Height { get; set; } = 32;

        public AlignmentMethods Alignment { get; set; }
        public float FontSize { get; set; } = 16;
        public float FontScale { get; set; } = 1;
        public string FontName { get; set; } = TextEntity.Font_Default;
        public bool IsBold { get; set; } = false;
        public bool IsItalic { get; set; } = false;
        public bool IsStrikeThru { get; set; } = false;
        public bool ShrinkToFit { get; set; } = false;

        public SKColor BackgroundColor { get; set; } = SKColors.Black.WithAlpha(0);
        public SKColor BorderColor { get; set; } = SKColors.Black.WithAlpha(0);

        public SKColor TextColor { get; set; } = SKColors.White;

        public string Value { get; set; }

        public Padding Padding { get; set; } = new Padding(0, 0, 0, 0);

        public int BorderWidth { get; set; } = 0;

        public int Diameter { get; set; } = 24;

        public TyreSymbolEntity(float x, float y, float width, float height, float fontScale, string fontName, float baseFontSize)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            // A null, empty or whitespace font name falls back to the default font.
            FontName = string.IsNullOrWhiteSpace(fontName) ? TextEntity.Font_Default : fontName;            
            FontSize = baseFontSize;
            FontScale = fontScale;          
            // The ring is 1.5 times the scaled font size, e.g. 16 × 1 gives 24.
            Diameter = (int)((FontSize * FontScale) * 1.5);
        }

        /// <summary>
        /// Created on the first Render from the value, font and size at that moment and then kept,
        /// so later changes to the font settings do not reach it.
        /// </summary>
        private SKPaint _textPainter;

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            // Truncated to whole pixels so font and border sizes stay integral.
            float fontSize = (int)(FontSize * FontScale);
            // The border is scaled and truncated too, e.g. width 1 at scale 0.5 gives 0, which
            // hides it.
            int borderWidth = (int)(BorderWidth * FontScale);

            if (_textPainter == null)
            {
                _textPainter = canvas.GetStringPainter(Value, FontName, fontSize, TextColor, IsBold, IsItalic);
            }
            // The colour is set again on each call so TextColor changes reach the cached paint.
            _textPainter.Color = TextColor;

            var elemX = X + xOffset;
            var elemY = Y + yOffset;

            SKRect rect = SKRect.Create(elemX, elemY, Width, Height);

            // The box is skipped when both background and border would be invisible.
            if (BackgroundColor.Alpha > 0 || (borderWidth > 0 && BorderColor.Alpha > 0))
            {
                canvas.DrawFilledRectangle(rect, BorderColor, BackgroundColor, borderWidth, 0, 0f);
            }

            // Nothing more is drawn for a blank value or a font size that truncates to zero, e.g.
            // 16 × 0.05 = 0.8 gives 0.
            if (!string.IsNullOrWhiteSpace(Value) && fontSize > 0)
            {
                // Centres the ring in the element, rounded to whole pixels.
                float circX = elemX + (int)((Width - Diameter) / 2f);
                float circY = elemY + (int)((Height - Diameter) / 2f);
                SKRect circleRect = SKRect.Create(circX, circY, Diameter, Diameter);

                // The ring outline is 3 scaled by FontScale and truncated, so a scale below 1/3
                // gives 0; the ring fill reuses the box background colour.
                int circBorderWidth = (int)(3 * FontScale);
                canvas.FillCircle(circleRect, BackgroundColor, TextColor, circBorderWidth);               
                float textWidth = _textPainter.MeasureText(Value);
                // The text box is the measured width by the font size, centred on the ring, so
                // TopLeft alignment inside it still leaves the text centred.
                SKRect textRect = SKRect.Create(circleRect.MidX - textWidth / 2f, circleRect.MidY - fontSize / 2f, textWidth, fontSize);
                canvas.DrawSimpleText(textRect, Value, AlignmentMethods.TopLeft, _textPainter);
            }
        }
    }
}
