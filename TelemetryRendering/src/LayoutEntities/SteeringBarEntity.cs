/*
 * Draws a horizontal scale of eight equal segments along the bottom of its box, with a tick at
 * each segment boundary, and a downward caret glyph above it placed by where Value falls between
 * RangeMinValue and RangeMaxValue. Font and tick sizes come from the box height at construction.
 * The glyph painter is created on the first Render from the canvas and then reused.
 */
using SkiaSharp;
using System;
using System.Linq;

namespace TelemetryRendering.LayoutEntities
{
    public class SteeringBarEntity : ILayoutEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;
        private float _value;
        private float _fontSize = 16;
        private float _tickSize = 4;
        private string _fontAwesome;
        private SKPaint _textPainter;
        public float Value
        {
            get => _value; 
            set => _value = value; 
        }
        public float RangeMinValue { get; private set; }
        public float RangeMaxValue { get; private set; }
        public SteeringBarEntity(float x, float y, float width, float height, string fontAwesome, float rangeMinValue, float rangeMaxValue, byte borderWidth = 0)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            RangeMinValue = rangeMinValue;
            RangeMaxValue = rangeMaxValue;
            _fontAwesome = fontAwesome;
            _fontSize = (int)Height;
            _tickSize = (int)(Height * 0.5f);
        }
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (_textPainter == null)
            {
                _textPainter = canvas.GetStringPainter(string.Empty, _fontAwesome, _fontSize, SKColors.Red);
               
            }
            float rectX = this.X + xOffset;
            float rectY = this.Y + yOffset;
            var r = SKRect.Create(rectX, rectY, this.Width, this.Height);
            var totalSupportedVal = RangeMaxValue - RangeMinValue;
            int segmentCount = 8;
            int padding = (int)(_fontSize * 0.6);
            // The range cancels out, so segW is the padded width split into eight and truncated;
            // width 200 and height 20 give padding 12 and segW 188/8 = 23.
            int segW = (int)((r.Width - padding) / totalSupportedVal * (totalSupportedVal / segmentCount));
            int totalW = segW * segmentCount;
            int lineStartX = (int)(r.Left + (padding / 2));
            // Lines thicken by one unit per 150 pixels of scale and are never thinner than 1.
            int widthScale = Math.Max(1, totalW / 150);
            var pathEffect = new PathEffect(PathEffect.LineEffect.Solid, widthScale);
            canvas.DrawLine(lineStartX, r.Bottom - 2, lineStartX + totalW, r.Bottom - 2, SKColors.Yellow, widthScale, pathEffect);
            SKRect currRect;
            // Ticks land at 0, segW, ..., totalW, nine in all when segW is positive; Math.Max
            // keeps the step above zero.
            for (int x = 0; x <= totalW; x += Math.Max(1, segW))
            {
                canvas.DrawLine(lineStartX + x, r.Bottom - _tickSize - 2, lineStartX + x, r.Bottom - 2, SKColors.Yellow, widthScale, pathEffect);
            }
            // The caret centre sits totalW * (Value + |RangeMinValue|) / range from the scale
            // start, then shifts half a glyph left; with range -1..1, totalW 184 and Value 0 the
            // centre is 92 pixels in.
            int adjustedX = (lineStartX + (int)(totalW * ((Value + Math.Abs(RangeMinValue))/totalSupportedVal))) - (int)(_fontSize / 2f);
            int adjustedY = (int)(r.Top - (_fontSize * 0.3f));
            currRect = new SKRect(adjustedX, adjustedY, adjustedX + _fontSize, adjustedY + _fontSize);
            canvas.DrawSimpleText(currRect, Drawing.FontAwesomeGlyphs.caret_down, AlignmentMethods.Left, _textPainter, 0);

        }

    }
}
