/*
 * Draws a curved, tapering bar gauge whose filled length follows Value up to MaxSpeed. PreRender
 * paints two cached bitmaps the size of the entity. One holds the gradient-filled band shape; the
 * other holds the outline, a tick and label per thousand, and a pair of marks 500 below the
 * maximum. It also fills a table that maps each whole value to a point along the band's upper
 * curve. Render rebuilds that cache when it is missing or MaxSpeed has changed, draws the band
 * dimmed and then again in BarColor clipped at the current value's X, and lays the overlay on top.
 */
using SkiaSharp;
using System;
using TelemetryRendering.Extensions;

namespace TelemetryRendering.LayoutEntities
{
    public class RPMCurvedBarEntity : ILayoutEntity, IRPMBarEntity, IDisposable
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64f;
        public float Height { get; set; } = 16f;
        public string FontName { get; set; } = TextEntity.Font_Default;
        public float FontSize { get; private set; } = 16f;
        public bool IsBold { get; set; } = true;
        public bool IsItalic { get; set; } = false;
        public AlignmentMethods Alignment { get; private set; }
        public SKColor TextColor { get; set; } = SKColors.White;
        public SKColor BarColor { get; set; } = SKColors.Orange;
        public float RangeMinValue { get; private set; }
        public float RangeMaxValue { get; private set; }
        public byte BorderWidth;
        private decimal _maxValue = 7000;
        private decimal _value;

        /// <summary>
        /// Starts at 0, so it differs from any accepted MaxSpeed (at least 2000). Render compares
        /// it with MaxSpeed to decide whether the bitmaps and offset table are stale.
        /// </summary>
        private decimal _lastRenderMaxValue = 0;
        private SKBitmap _rpmBarInternal;
        private SKBitmap _rpmBarExternal;

        /// <summary>
        /// Holds one point per whole value from 0 to the maximum, in bitmap coordinates truncated
        /// to whole pixels. Render reads only X, to size the fill clip.
        /// </summary>
        private SKPoint[] _rpmOffset = new SKPoint[0];

        private SKPaint _textPainter;

        private bool disposedValue;

        public RPMCurvedBarEntity(float x, float y, float width, float height, AlignmentMethods alignTo, float rangeMinValue, float rangeMaxValue, byte borderWidth = 0)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Alignment = alignTo;
            RangeMinValue = rangeMinValue;
            RangeMaxValue = rangeMaxValue;

            BorderWidth = borderWidth;
            
            // Font size scales with height and is truncated: height 200 gives 14, while heights
            // below about 14.3 give 0, which PreRender treats as no labels.
            FontSize = (int)(height * 0.07);
        }

        public decimal MaxSpeed
        {
            get { return _maxValue; }
            set
            {
                // Values below 2000 are ignored and the previous maximum is kept, so PreRender
                // always has at least two thousand-divisions and never divides by zero.
                if (value >= 2000)
                {
                    _maxValue = value;
                }
            }
        }
        public decimal Value
        {
            get { return _value; }
            set
            {
                // Negative input is stored as 0. Values above MaxSpeed are accepted here and
                // clamped only inside Render.
                if (value >= 0)
                {
                    _value = value;
                }
                else
                {
                    _value = 0;
                }
            }
        }

        /// <summary>
        /// Disposes and recreates both bitmaps on every call. The canvas argument only supplies
        /// line and text helpers that draw onto the bitmaps' own canvases.
        /// </summary>
        private void PreRender(RenderLayoutSkiaCanvasRendererBase canvas, decimal maxValue)
        {
            SKRect rect = SKRect.Create(0, 0, (int)Width, (int)Height);

            _rpmBarInternal?.Dispose();
            _rpmBarInternal = new SKBitmap((int)rect.Width, (int)rect.Height);

            _rpmBarExternal?.Dispose();
            _rpmBarExternal = new SKBitmap((int)rect.Width, (int)rect.Height);

            if (_rpmOffset.Length != maxValue)
            {
                // Sized maxValue + 1 so that index maxValue, the end of the curve, is valid; a
                // fractional maximum is truncated.
                _rpmOffset = new SKPoint[(int)maxValue + 1];
            }

            using (SKPath path = new SKPath())
            {
                // The upper edge runs from near the bottom-left corner up to (W-4, H/8), bending
                // through a control point a quarter of the way across; weight 1 makes the conic a
                // plain quadratic curve.
                path.MoveTo(2, rect.Height - 4);
                path.ConicTo(new SKPoint((int)(rect.Left + rect.Width / 4), (int)(rect.Top + (rect.Height / 8))), new SKPoint(rect.Right - 4, (int)(rect.Top + (rect.Height / 8))), 1);

                // Copies the path before the lower edge is added, so the measured length and every
                // position below lie on the upper edge alone.
                using (SKPath pathToMeasure = path.CloneWithTransform((pt) => pt))
                {
                    // Closes the band by dropping to half height at the right and curving back to
                    // the first point, so the band is a point at the left and widest at the right.
                    path.LineTo(rect.Right - 4, rect.Top + (int)(rect.Height / 2));
                    path.ConicTo(new SKPoint((int)(rect.Left + rect.Width / 4), (int)(rect.Top + (rect.Height / 4))), path[0], 0.5f);

                    using (SKCanvas barCanvas = new SKCanvas(_rpmBarInternal))
                    using (SKCanvas externalCanvas = new SKCanvas(_rpmBarExternal))
                    using (SKPaint brush = new SKPaint())
                    {
                        brush.IsAntialias = true;
                        brush.Style = SKPaintStyle.Fill;
                        brush.Color = SKColors.LightCoral;

                        // The light-gray, white, light-gray gradient puts a highlight across the
                        // middle of the fill.
                        using (SKShader shader = SKShader.CreateLinearGradient(new SKPoint(rect.Left, rect.MidY), new SKPoint(rect.Right, rect.MidY), new[] { SKColors.LightGray, SKColors.White, SKColors.LightGray }, new[] { 0f, 0.5f, 1f }, SKShaderTileMode.Clamp))
                        {
                            brush.Shader = shader;

                            barCanvas.DrawPath(path, brush);

                            brush.Shader = null;
                        }

                        // Stroke widths follow height: at Height 200, penWidth is 4, giving an 8.8
                        // black outline under a 4.4 gradient stroke, which leaves a dark rim on
                        // each side. Heights below 50 give 0.
                        int penWidth = (int)(Height * 0.02);

                        brush.Style = SKPaintStyle.Stroke;
                        brush.Color = SKColors.Black;
                        brush.StrokeWidth = (penWidth * 2.2f);

                        externalCanvas.DrawPath(path, brush);

                        using (SKShader shader2 = SKShader.CreateLinearGradient(new SKPoint(rect.Left, rect.MidY), new SKPoint(rect.Right, rect.MidY), new SKColor[] { new SKColor(197, 204, 162), new SKColor(255, 253, 245), new SKColor(79, 81, 70) }, new[] { 0f, 0.75f, 1f }, SKShaderTileMode.Clamp))
                        {
                            brush.Shader = shader2;
                            brush.Style = SKPaintStyle.Stroke;
                            brush.Color = SKColors.Red;
                            brush.StrokeWidth = (penWidth * 1.1f);

                            externalCanvas.DrawPath(path, brush);

                            brush.Shader = null;
                        }

                        int divisions = (int)(maxValue / 1000);
                        // Positions are spread evenly by arc length. With 7000, there are 7 steps
                        // and step n sits at n sevenths of the curve's length.
                        using SKPathMeasure measure = new SKPathMeasure(pathToMeasure);
                        decimal offsetValue = (decimal)measure.Length / divisions;

                        // Index 0 is skipped. With 7000, ticks go at 1 through 6 and labels at 1
                        // through 7, because the end of the curve gets a label but no tick.
                        for (int num = 0; num <= divisions; num++)
                        {
                            if (num != 0)
                            {
                                SKPoint pt = measure.GetPosition((float)(num * offsetValue));

                                if (num < divisions)
                                {
                                    canvas.DrawLine(externalCanvas, pt.X, pt.Y, pt.X, pt.Y - 4, SKColors.LightGray, 3, null);
                                }

                                if (FontSize > 0)
                                {
                                    // The label is the thousand count, in a 40-pixel-wide box that
                                    // ends just right of the point and sits above it.
                                    canvas.DrawSimpleText(externalCanvas, new SKRect(pt.X - 36, pt.Y - (FontSize + 8), pt.X + 4, pt.Y), num.ToString(), AlignmentMethods.BottomRight, _textPainter, 0, false);
                                }
                            }
                        }

                        // This second pass steps once per unit value: with a length of 700 and a
                        // maximum of 7000, each value advances 0.1 along the curve.
                        offsetValue = (decimal)measure.Length / maxValue;

                        for (int num2 = 0; num2 <= maxValue; num2++)
                        {

                            SKPoint pos = measure.GetPosition((float)(num2 * offsetValue));

                            _rpmOffset[num2] = new SKPoint((int)pos.X, (int)(pos.Y));

                            // Marks the point 500 below the maximum (6500 for 7000) with one short
                            // orange mark on the upper edge and another 35 percent of the height
                            // below it, 70 pixels lower at Height 200.
                            if (num2 == maxValue - 500)
                            {
                                SKPoint pt = pos;

                                int pointHeight = (int)(rect.Height * 0.35);

                                canvas.DrawLine(externalCanvas, pt.X, pt.Y - 2, pt.X, pt.Y + 2, SKColors.Orange, 4, null);
                                canvas.DrawLine(externalCanvas, pt.X, (pt.Y + pointHeight) - 2, pt.X, (pt.Y + pointHeight) + 2, SKColors.Orange, 4, null);
                            }
                        }
                    }
                }
            }
        }
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            // Created once on the first render and reused. It must exist before PreRender runs,
            // because the labels use it; later font or color changes don't reach it.
            _textPainter ??= canvas.GetStringPainter(string.Empty, FontName, FontSize, TextColor, IsBold, IsItalic);

            // Rebuilds when the bitmaps are absent or MaxSpeed differs from the maximum they were
            // built for.
            if (_rpmBarExternal is null || _rpmBarInternal is null || _lastRenderMaxValue != MaxSpeed)
            {
                _lastRenderMaxValue = MaxSpeed;

                PreRender(canvas, _lastRenderMaxValue);
            }

            float xPos = (X + xOffset);
            float yPos = (Y + yOffset);

            SKRect rect = SKRect.Create((int)xPos, (int)yPos, (int)Width, (int)Height);

            if (Value > _lastRenderMaxValue)
            {
                // Writes back through the setter, so a Value above the maximum stays reduced to
                // it.
                Value = _lastRenderMaxValue;
            }

            // Takes the X of the curve point for the whole part of Value as the fill width; the
            // bound check falls back to the last entry. For example, 3500 of 7000 gives the X of
            // the point halfway along the upper curve by length.
            int viewPortWidth = (int)_rpmOffset[(Value < _rpmOffset.Length) ? (int)Value : _rpmOffset.Length - 1].X;

            SKRect boundsRectangle = new SKRect(rect.Left, rect.Top, rect.Left + viewPortWidth, rect.Bottom);

            //background
            canvas.DrawBitmap(rect, _rpmBarInternal, blendColor: new SKColor(51, 54, 45, 255));

            //fill
            canvas.BeginClippedRegion(boundsRectangle);

            try
            {
                // Draws the same bitmap blended with BarColor; the clip keeps it to the filled
                // part over the dimmed background.
                canvas.DrawBitmap(rect, _rpmBarInternal, blendColor: BarColor);
            }
            finally
            {
                canvas.EndClippedRegion();
            }

            using (SKPaint paint = new SKPaint())
            {
                paint.FilterQuality = SKFilterQuality.High;
                paint.ImageFilter = canvas.ImageFilter;

                canvas.DrawBitmap(rect, _rpmBarExternal, paint);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // After the first call, further Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _rpmBarExternal?.Dispose();
                    _rpmBarInternal?.Dispose();
                    _textPainter?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
