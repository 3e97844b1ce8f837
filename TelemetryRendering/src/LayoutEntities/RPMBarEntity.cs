/*
 * Draws a horizontal bar gauge: a grey-white gradient background, an orange block on the left, a
 * filled bar whose length follows Value, an orange strip along the top marking the last 500 below
 * MaxSpeed, and a tick scale with numeric labels. Render maps values to pixels using a maximum
 * rounded up to a multiple of 500, spread over the width minus two arrow widths. The setters clamp
 * input: a negative Value becomes zero and MaxSpeed ignores values under 2000.
 */
using SkiaSharp;

using System;

namespace TelemetryRendering.LayoutEntities
{
    public class RPMBarEntity : ILayoutEntity, IRPMBarEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public byte BorderWidth;
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;
        public bool IsBold { get; set; } = true;
        public bool IsItalic { get; set; }
        public string FontName { get; set; } = TextEntity.Font_Default;
        public float FontSize { get; private set; } = 16;
        public SKColor TextColor { get; set; } = SKColors.Black;
        public SKColor BarColor { get; set; } = new SKColor(145, 200, 255);
        public AlignmentMethods Alignment { get; private set; }
        public float RangeMinValue { get; private set; }
        public float RangeMaxValue { get; private set; }

        private decimal _maxValue = 7000;
        private decimal _value;

        public RPMBarEntity(float x, float y, float width, float height, AlignmentMethods alignTo, float rangeMinValue, float rangeMaxValue, byte borderWidth = 0)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Alignment = alignTo;
            RangeMinValue = rangeMinValue;
            RangeMaxValue = rangeMaxValue;
            BorderWidth = borderWidth;
            // The font size is half the bar height, truncated: height 25 gives 12.
            FontSize = (int)(height / 2);
        }

        private SKPaint _textPainter = null;

        public decimal MaxSpeed
        {
            get { return _maxValue; }
            // Values under 2000 are ignored and the previous maximum is kept, which starts at
            // 7000.
            set { if (value >= 2000) _maxValue = value; }
        }

        public decimal Value
        {
            get => _value;
            set
            {
                if (value >= 0) _value = value;
                else _value = 0;
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            // Cached on the first render, so font settings changed later are not picked up; only
            // its colour is refreshed from TextColor on each render.
            if (_textPainter == null)
                _textPainter = canvas.GetStringPainter(text: String.Empty, this.FontName, this.FontSize, this.TextColor, this.IsBold, this.IsItalic);

            float x = X + xOffset, y = Y + yOffset;

            SKRect destRect = SKRect.Create(x, y, Width, Height);

            // One tenth of the width is reserved at each end: the orange block fills the left one,
            // and the scale runs between the two.
            int arrowWidth = (int)(Width * 0.1F);

            //white background
            using (SKShader shader = SKShader.CreateLinearGradient(new SKPoint(destRect.MidX, destRect.Top), new SKPoint(destRect.MidX, destRect.Bottom),
                new SKColor[] { SKColors.LightGray, SKColors.White, SKColors.White, SKColors.LightGray }, new float[] { 0f, .1f, .95f, 1 }, SKShaderTileMode.Mirror))
            {
                canvas.FillRectangle(destRect, shader);
            }

            //orange arrow
            SKRect bgRect = new SKRect(destRect.Left, destRect.Top, destRect.Left + arrowWidth, destRect.Bottom);
            using (SKShader shader = SKShader.CreateLinearGradient(new SKPoint(destRect.MidX, destRect.Top), new SKPoint(destRect.MidX, destRect.Bottom),
                new SKColor[] { SKColors.DarkOrange, SKColors.Orange, SKColors.Orange, SKColors.DarkOrange }, new float[] { 0f, .1f, .95f, 1 }, SKShaderTileMode.Mirror))
            {
                canvas.FillRectangle(bgRect, shader);
            }

            // Rounds up to the next multiple of 500 and always adds a step when already on one:
            // 6800 becomes 7000, and 7000 becomes 7500.
            decimal maxSpeed = MaxSpeed + (500M - (MaxSpeed % 500));
            // Pixels per unit of value. With Width 300 the arrow is 30 px, leaving 240 px; spread
            // over 7500 that is 0.032 px per unit, so Value 3000 fills 96 px.
            decimal sizePtr = (decimal)(destRect.Width - (arrowWidth * 2)) / maxSpeed;

            // Value has no upper cap here, so the bar length keeps growing with it beyond the end
            // of the scale.
            SKRect ptrRect = new SKRect(destRect.Left + arrowWidth, destRect.Top, destRect.Left + arrowWidth + (float)(sizePtr * Value), destRect.Bottom);

            canvas.FillRectangle(ptrRect, BarColor);

            // A 4 px strip from MaxSpeed - 500 to the right edge; with MaxSpeed 7000 and 0.032 px
            // per unit it starts 208 px into the scale.
            SKRect shftRect = new SKRect(destRect.Left + arrowWidth + (float)(sizePtr * (MaxSpeed - 500)), destRect.Top, destRect.Right, destRect.Top + 4);

            canvas.FillRectangle(shftRect, SKColors.DarkOrange);

            _textPainter.Color = TextColor;

            // One tick step per 100 of value: 7500 gives 75 steps, and so 76 ticks counting both
            // ends.
            int numValues = (int)(maxSpeed / 100);

            float sizeSeg = ((Width - (arrowWidth * 2)) / numValues);
            int box = (int)(Height * 0.4F);
            float x1 = destRect.Left + arrowWidth, y1 = destRect.Top;

            // Denser scales get fewer labels and thinner ticks: 240 px over 75 steps is 3.2 px per
            // step, which gives a label every 10 ticks and a 3 px pen; below 3 px it is every 20
            // ticks, and below 1.5 px every 30.
            int maxDraw = sizeSeg < 1.5 ? 30 : sizeSeg < 3 ? 20 : 10;
            int penSize = sizeSeg < 1.5 ? 1 : sizeSeg < 3 ? 2 : 3;

            for (int i = 0; i <= numValues; i++)
            {
                // Every fifth tick, one per 500 of value, is drawn at full length (40% of the
                // height); the others are half that.
                if (i % 5 == 0)
                    canvas.DrawLine(x1, y1, x1, y1 + box, TextColor, penSize, null);
                else
                    canvas.DrawLine(x1, y1, x1, y1 + (box / 2F), TextColor, penSize, null);

                if (i % maxDraw == 0)
                {
                    // A 64 px wide box centred on the tick, filling the height below the long
                    // ticks.
                    SKRect maxRect = SKRect.Create(x1 - 32, y1 + box, 64, destRect.Height - box);

                    // The label is the tick index divided by ten using integer division, which
                    // counts thousands: tick 30 shows 3, and with a label every 20 ticks the
                    // labels read 0, 2, 4.
                    canvas.DrawSimpleText(maxRect, (i / 10).ToString(), AlignmentMethods.Center, _textPainter, 0f, false);
                }

                x1 += sizeSeg;
            }
        }
    }
}
