using System;
using SkiaSharp;
using TelemetryRendering.Layouts;
using SelroLix.Shared.Logging;

namespace TelemetryRendering.LayoutEntities
{
    /// <summary>
    /// LayoutEntity for drawing a gain/loss bar on the same layout as things like waypoints
    /// </summary>
    public class GainLossBarEntity : ILayoutEntity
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

        public SKColor TextColor { get; set; } = Skins.Widget_Text_WhiteSmoke;
        public SKColor BarColorGain { get; set; } = Skins.GainLossBar_Gain;
        public SKColor BarColorLoss { get; set; } = Skins.GainLossBar_Loss;
        public SKColor BarBorderColor { get; set; } = Skins.DataGrid_Border;
        public SKColor CenterBarColor { get; set; } = SKColors.LightGray;

        public float RangeMinValue { get; private set; }

        public float RangeMaxValue { get; private set; }

        public byte BorderWidth;

        private decimal _value;

        private SKPaint _textPainter;

        public GainLossBarEntity(float x, float y, float width, float height, float fontSize, AlignmentMethods alignTo, float rangeMinValue, float rangeMaxValue, byte borderWidth = 0)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Alignment = alignTo;
            RangeMinValue = rangeMinValue;
            RangeMaxValue = rangeMaxValue;
            BorderWidth = borderWidth;
            FontSize = fontSize;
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
            // Starts as a zero-width rectangle on the centre line; negative values grow it left,
            // positive values grow it right.
            var barRect = SKRect.Create(componentRect.MidX, componentRect.Top, 0, componentRect.Height);

            if (Value < 0)
            {
                // The value is scaled so 1.0 fills one half of the bar; anything beyond plus or
                // minus 1.0 is clamped to the half-width.
                barRect.Left += Math.Max((float)(Value / 1.0m) * (componentRect.Width / 2), -componentRect.Width / 2);
            }
            else if (Value > 0)
            {
                barRect.Right += Math.Min((float)(Value / 1.0m) * (componentRect.Width / 2), componentRect.Width / 2);
            }

            // The frame and background use fixed skin colours; BarBorderColor is used only for the
            // optional border.
            canvas.DrawFilledRectangle(componentRect, Skins.DataGrid_Border, Skins.Class_BG_DarkBlue.WithAlpha(100));

            // Negative values are drawn in the gain colour and positive values in the loss colour;
            // zero draws no bar.
            if (Value < 0)
            {
                BarColorGain.ToHsl(out float hue, out float saturation, out float lightness);
                // The gradient goes from the outer end toward the centre, mirroring the loss side
                // so both bars shade the same way.
                using (var shader = SKShader.CreateLinearGradient(new SKPoint(barRect.Right, barRect.Bottom), new SKPoint(barRect.Left, barRect.Top), new SKColor[] { SKColor.FromHsl(hue, saturation, lightness * 0.8f), SKColor.FromHsl(hue, saturation, lightness * 1.2f), SKColor.FromHsl(hue, saturation, lightness * 0.8f), }, new float[] { .2f, 1, .2f }, SKShaderTileMode.Repeat))
                {
                    canvas.FillRectangle(barRect, shader, 0);
                }
            }
            else if (Value > 0)
            {
                BarColorLoss.ToHsl(out float hue, out float saturation, out float lightness);
                using (var shader = SKShader.CreateLinearGradient(new SKPoint(barRect.Left, barRect.Top), new SKPoint(barRect.Right, barRect.Bottom), new SKColor[] { SKColor.FromHsl(hue, saturation, lightness * 0.8f), SKColor.FromHsl(hue, saturation, lightness * 1.2f), SKColor.FromHsl(hue, saturation, lightness * 0.8f), }, new float[] { .2f, 1, .2f }, SKShaderTileMode.Repeat))
                {
                    canvas.FillRectangle(barRect, shader, 0);
                }
            }

            if (BorderWidth > 0)
            {
                canvas.DrawRectangle(componentRect, BarBorderColor, BorderWidth);
            }

            // A 4-pixel centre mark is drawn last so it stays visible over the bar and border.
            var centerGraduationRect = new SKRect(componentRect.MidX - 2, componentRect.Top, componentRect.MidX + 2, componentRect.Bottom);
            canvas.FillRectangle(centerGraduationRect, CenterBarColor, 0);
        }
    }
}
