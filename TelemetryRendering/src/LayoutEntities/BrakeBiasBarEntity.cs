using System;
using SkiaSharp;
using TelemetryRendering.Layouts;
using SelroLix.Shared.Logging;

namespace TelemetryRendering.LayoutEntities
{
    /// <summary>
    /// LayoutEntity for drawing a brake bias bar on the same layout as things like waypoints
    /// </summary>
    public class BrakeBiasBarEntity : ILayoutEntity
    {
        /// <summary>
        /// X position
        /// </summary>
        public float X { get; set; } = default(float);
        
        /// <summary>
        /// Y position
        /// </summary>
        public float Y { get; set; } = default(float);
        
        /// <summary>
        /// Width of display
        /// </summary>
        public float Width { get; set; } = 64;
        
        /// <summary>
        /// Height of display
        /// </summary>
        public float Height { get; set; } = 16;
        
        /// <summary>
        /// What font family to use
        /// </summary>
        public string FontName { get; set; } = TextEntity.Font_Default;
        
        /// <summary>
        /// How large to display the text at
        /// </summary>
        public float FontSize { get; private set; } = 20;

        /// <summary>
        /// Whether to draw the text with the assigned weight or not
        /// </summary>
        public bool IsBold { get; set; } = true;

        /// <summary>
        /// Whether to italicize the text
        /// </summary>
        public bool IsItalic { get; set; } = default(bool);

        /// <summary>
        /// The horiztonal/Center axis for where on the layout to draw this entity. 
        /// *Left = to the left of the center pixel. 
        /// *Center. equal amount of pixels to the left of center as to the right. 
        /// *Right = center pixel of the text will be one pixel to the right of the X coord on the layout.
        /// </summary>
        public AlignmentMethods Alignment { get; private set; }

        /// <summary>
        /// Colour defaults can be overridden after construction; the text painter takes TextColor
        /// only when it is first created.
        /// </summary>
        public SKColor TextColor { get; set; } = Skins.Widget_Text_WhiteSmoke;
        public SKColor BiasNotchColor { get; set; } = Skins.GainLossBar_Gain;
        public SKColor BarBorderColor { get; set; } = new SKColor(115, 117, 122);
        public SKColor CenterBarColor { get; set; } = new SKColor(21, 62, 103);

        public float RangeMinValue { get; private set; }

        public float RangeMaxValue { get; private set; }

        public byte BorderWidth;

        private decimal _value;

        private SKPaint _textPainter;

        public BrakeBiasBarEntity(float x, float y, float width, float height, AlignmentMethods alignTo, float rangeMinValue, float rangeMaxValue, byte borderWidth = 0)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Alignment = alignTo;
            RangeMinValue = rangeMinValue;
            RangeMaxValue = rangeMaxValue;
            BorderWidth = borderWidth;
            // Font size follows the box: 70% of the height or 20% of the width, whichever is
            // smaller, truncated to whole pixels. For 100 by 20 this gives min(14, 20) = 14.
            FontSize = Math.Min((int)(height * 0.7), (int)(width * 0.2));
        }

        public decimal Value { get { return _value; } set { _value = value; } }


        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (_textPainter == null)
            {
                _textPainter = canvas.GetStringPainter(string.Empty, FontName, FontSize, TextColor, isBold: IsBold, isItalic: IsItalic);
            }

            var x = X + xOffset;
            var y = Y + yOffset;

            var componentRect = SKRect.Create(x, y, Width, Height);
            // Ten percent of the height is trimmed from the top and bottom of the bar; the notch
            // uses the same size as its half-width.
            var smallHeight = (int)(Height * 0.1);
            var barRect = SKRect.Create(componentRect.Left, componentRect.Top + smallHeight, componentRect.Width, componentRect.Height - 2 * smallHeight);

            canvas.DrawFilledRectangle(barRect, BarBorderColor, CenterBarColor);
            // Leading and trailing spaces keep the F and R labels off the bar edges.
            canvas.DrawSimpleText(componentRect, " F", AlignmentMethods.Left, _textPainter);
            canvas.DrawSimpleText(componentRect, "R ", AlignmentMethods.Right, _textPainter);
            // Only values strictly between 0 and 100 are treated as a valid bias; 0, 100 and
            // anything outside show the not-available text instead.
            if (Value > 0 && Value < 100)
            {
                canvas.DrawSimpleText(componentRect, Value == 0 ? "" : ((int)Value).ToString() + "%", AlignmentMethods.Center, _textPainter);
                var pixelsPerBiasStep = Width / 100;
                // Front bias is measured from the right, so a higher value moves the notch left;
                // 60 in a 100-pixel bar puts it 40 pixels from the left edge.
                var leftCoord = Width - (float)Math.Max(0, Math.Min(100, Value)) * pixelsPerBiasStep;

                var biasNotchRect = SKRect.Create(componentRect.Left + leftCoord - smallHeight, componentRect.Top, 2 * smallHeight, componentRect.Height);
                canvas.FillRectangle(biasNotchRect, BiasNotchColor.WithAlpha(220), 0);
            }
            else
            {
                // The long label is used only when the bar is wider than eight font sizes.
                if (Width > FontSize * 8)
                {
                    canvas.DrawText(componentRect, "Not Available", TextColor, FontName, (int)(FontSize * 0.7f));
                }
                else
                {
                    canvas.DrawText(componentRect, "N/A", TextColor, FontName, (int)(FontSize * 0.8f));
                }
            }
        }
    }
}
