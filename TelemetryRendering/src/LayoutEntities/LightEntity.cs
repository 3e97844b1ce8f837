/*
 * Draws one indicator lamp, a rectangle or an ellipse coloured from LightColor, at X, Y plus the
 * render offset. Render keeps the colour's hue and saturation and swaps in fixed lightness levels
 * for the on and off states, then passes the three shades and LightOn to the canvas illumination
 * call. Any LightStyle other than LEDRectangle is drawn as an ellipse.
 */
using TelemetryRendering.Components.ShiftIndicator;

using SkiaSharp;

using System;

namespace TelemetryRendering.LayoutEntities
{
    public class LightEntity : ILayoutEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public byte BorderWidth;
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public string FontName { get; set; } = TextEntity.Font_Default;
        public float FontSize { get; private set; } = 20;
        public SKColor TextColor { get; set; } = SKColors.White;
        public AlignmentMethods Alignment { get; private set; }
        public ShiftIndicatorLightStyle LightStyle { get; set; } = ShiftIndicatorLightStyle.LEDCircle;

        public SKColor LightColor { get; set; } = SKColors.White;

        public bool LightOn { get; set; } = true;

        private SKPaint _textPainter = null;

        public LightEntity(float x, float y, float width, float height, ShiftIndicatorLightStyle lightStyle, SKColor lightColor)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            LightStyle = lightStyle;
            LightColor = lightColor;
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            // Created once on the first render using the font settings at that moment; later
            // changes to the font properties do not rebuild it.
            if (_textPainter == null)
                _textPainter = canvas.GetStringPainter(text: String.Empty, this.FontName, this.FontSize, this.TextColor, this.IsBold, this.IsItalic);

            float x = X + xOffset, y = Y + yOffset;
            // Position and size are truncated to whole pixels, so 10.7 becomes 10.
            var ldRect = SKRect.Create((int)x, (int)y, (int)Width, (int)Height);

            float h, s, l;

            // SkiaSharp HSL uses hue 0-360 and saturation and lightness 0-100; only h and s are
            // carried into the new shades.
            LightColor.ToHsl(out h, out s, out l);

            // When on, lightness runs 50, 80, 90 from back to edge colour; when off it drops to
            // 20, 15, 15, a dim shade of the same hue.
            SKColor backCol = SKColor.FromHsl(h, s, LightOn ? 50 : 20);
            SKColor midCol = SKColor.FromHsl(h, s, LightOn ? 80 : 15);
            SKColor edgeCol = SKColor.FromHsl(h, s, LightOn ? 90 : 15);

            if (LightStyle == ShiftIndicatorLightStyle.LEDRectangle)
                canvas.IlluminateRectangle(ldRect, backCol, midCol, edgeCol, LightOn, borderWidth: 1);
            else
                canvas.IlluminateEllipse(ldRect, backCol, midCol, edgeCol, LightOn, borderWidth: 1);
        }
    }
}
