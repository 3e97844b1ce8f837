/*
 * Draws a bar that grows left or right from the centre of its box in proportion to Value, filled
 * with a gradient derived from BarColor, then an optional border and the value as text. Value is
 * read as a percentage of half the box width, so ±100 reaches an edge. The text painter is created
 * on the first Render and reused, so later changes to FontName, FontSize, TextColor, IsBold or
 * IsItalic do not reach it.
 */
using SkiaSharp;

namespace TelemetryRendering.LayoutEntities
{
    public class SteeringOffsetBarEntity : ILayoutEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;

        public byte BorderWidth;

        public AlignmentMethods Alignment { get; private set; } = AlignmentMethods.Left;
        
        public float RangeMinValue { get; private set; }
        public float RangeMaxValue { get; private set; }
        private float _value;
        public string FontName { get; set; } = TextEntity.Font_Default;
        public float FontSize { get; private set; } = 20;
        public bool IsBold { get; set; } = true;
        public bool IsItalic { get; set; } = false;
        public SKColor TextColor { get; set; } = Skins.Widget_Text_WhiteSmoke;
        public SKColor BarColor { get; set; } = Skins.SteeringBar_BG;
        public SKColor BarBorderColor { get; set; } = Skins.DataGrid_Border;
        public float Value
        {
            get => _value;
            set => _value = value;
        }

        
        private SKPaint _textPainter;

        public SteeringOffsetBarEntity(float x, float y, float width, float height, float fontSize, AlignmentMethods alignTo, float rangeMinValue, float rangeMaxValue, byte borderWidth = 0)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
            this.Alignment = alignTo;
            this.RangeMinValue = rangeMinValue;
            this.RangeMaxValue = rangeMaxValue;
            this.BorderWidth = borderWidth;
            this.FontSize = fontSize;
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (_textPainter == null)
            {
                _textPainter = canvas.GetStringPainter(string.Empty, this.FontName, this.FontSize, this.TextColor, this.IsBold, this.IsItalic);
            }
            float rectX = this.X + xOffset;
            float rectY = this.Y + yOffset;
            var r = SKRect.Create(rectX, rectY, this.Width, this.Height);
            // s starts as a zero-width strip on the centre line, and only one of its edges moves:
            // for width 200 and Value -50, Left moves 50 pixels left of MidX; for Value 25, Right
            // moves 25 pixels right.
            var s = SKRect.Create(r.MidX, r.Top, 0, r.Height);
           
            if(Value < 0)
            {
                s.Left += Value / 100f * (r.Width / 2);
            } else if(Value > 0)
            {
                s.Right += Value / 100f * (r.Width / 2);
            }

            // At zero the strip has no width, so no fill is drawn.
            if(Value != 0)
            {
                float _barColorH, _barColorS, _barColorL;
                BarColor.ToHsl(out _barColorH, out _barColorS, out _barColorL);
                // Two darker ends (lightness times 0.8) and a lighter middle (lightness times 1.2)
                // give the bar its shading.
                SKColor[] testColors = { SKColor.FromHsl(_barColorH, _barColorS, _barColorL * 0.8f), SKColor.FromHsl(_barColorH, _barColorS, _barColorL * 1.2f), SKColor.FromHsl(_barColorH, _barColorS, _barColorL * 0.8f) };
                float[] testColorPositions = { 0.2f, 1f, 0.2f };
                if(Value < 0)
                {
                    // For negative values the gradient starts at s.Right, which is the centre
                    // line, so both directions shade outward from the middle.
                    using (var shader = SKShader.CreateLinearGradient(new SKPoint(s.Right, s.Bottom), new SKPoint(s.Left, s.Top), testColors, testColorPositions, SKShaderTileMode.Repeat))
                    {
                        //Left/Right are meant to be the opposite with this kind of inversion
                        canvas.FillRectangle(s, shader);
                    }
                }
                else
                {
                    using (var shader = SKShader.CreateLinearGradient(new SKPoint(s.Left, s.Top), new SKPoint(s.Right, s.Bottom),  testColors, testColorPositions, SKShaderTileMode.Repeat))
                    {
                        canvas.FillRectangle(s, shader);
                    }
                }
            }
            // The border surrounds the whole box, not the strip, and is skipped when BorderWidth
            // is 0.
            if(this.BorderWidth > 0)
            {
                canvas.DrawRectangle(r, this.BarBorderColor, this.BorderWidth);
            }
            // The raw value is formatted with the current culture and drawn left-aligned across
            // the whole box, whatever the Alignment property holds.
            string textToDisplay = Value.ToString();
            if(this.FontSize > 0 && !string.IsNullOrWhiteSpace(textToDisplay))
            {
                canvas.DrawSimpleText(r, textToDisplay, AlignmentMethods.Left, _textPainter, 0, false);
            }
        }
    }
}
