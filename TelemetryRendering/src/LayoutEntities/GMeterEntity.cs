/*
 * Draws a g-meter as a grid of rings with a trace of lateral against longitudinal g, the readings
 * of the current and previous lap, and the extreme value reached in each direction. Update records
 * a sample: it widens the per-axis extremes, appends a point in ring-local pixels to a path and
 * flags a lap change. Render draws the grid, then calls UpdateBackBuffer, which applies pending
 * resets and lap changes and flushes the path into the current-lap bitmap. The two bitmaps go over
 * the grid, then four extreme labels and a marker at the latest sample. Dispose releases the path
 * and both bitmaps.
 */
using System;

using SkiaSharp;

using TelemetryEngine.Extensions;

using TelemetryRendering;

namespace TelemetryRendering.LayoutEntities
{
    public class GMeterEntity : ILayoutEntity, IDisposable
    {
        /// <summary>
        /// Keeps Dispose(bool) from releasing the path and bitmaps more than once.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Last lap number seen. Zero means none yet, so the first real lap is never taken as a
        /// change.
        /// </summary>
        private int _lapNumber;
        private float _gForceLat;
        private float _gForceLong;
        /// <summary>
        /// Per-axis extremes stored in rectangle fields: Left and Right hold lateral minimum and
        /// maximum, Top and Bottom hold longitudinal minimum and maximum. They start at zero, so
        /// Left and Top stay at or below zero and Right and Bottom at or above.
        /// </summary>
        private SKRect _extents;
        /// <summary>
        /// Ring area relative to the entity's own origin, not the canvas. Both trace bitmaps are
        /// sized to it.
        /// </summary>
        private SKRect _ringBounds;

        private SKBitmap _traceLastLap = null;
        private SKBitmap _traceThisLap = null;

        /// <summary>
        /// Set by Reset and Update, and cleared only by UpdateBackBuffer during Render.
        /// </summary>
        private bool _resetRequired;
        private bool _lapChanged;

        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;

        public string FontName { get; set; } = TextEntity.Font_Default;
        public float FontSize { get; private set; } = 20;
        public SKColor TextColor { get; set; } = SKColors.White;

        public bool IsBold { get; set; } = false;
        public bool IsItalic { get; set; }

        public AlignmentMethods Alignment { get; private set; }

        public float RangeMinValue { get; private set; }
        public float RangeMaxValue { get; private set; }

        public SKColor RingInternalColor { get; set; } = new SKColor(17, 19, 20);
        public SKColor BorderColor { get; set; } = new SKColor(115, 117, 122);
        public SKColor MarkerColor { get; set; } = SKColors.White;
        private SKColor BorderColorSegment { get; set; } = new SKColor(69, 69, 69);

        public float GForceLat { get { return _gForceLat; } }

        public float GForceLong { get { return _gForceLong; } }

        /// <summary>
        /// Points not yet drawn into the current-lap bitmap, in ring-local pixels.
        /// </summary>
        private SKPath _tracePath = new SKPath();

        public GMeterEntity(float x, float y, float width, float height, float rangeMinValue, float rangeMaxValue)
        {
            this.X = x;
            this.Y = y;

            this.Width = width;
            this.Height = height;

            this.RangeMinValue = rangeMinValue;
            this.RangeMaxValue = rangeMaxValue;

            // FontSize is derived from height: 400 gives 20, while 100 gives 5, which is raised to
            // 8.
            FontSize = Math.Max(8, (int)(height * 0.05f));

            // The ring is inset by 2 * FontSize on each side to leave room for the labels. For
            // example, 400x400 with FontSize 20 gives a 320x320 ring at (40, 40).
            _ringBounds = SKRect.Create(2 * FontSize, 2 * FontSize, Width - (4 * FontSize), Height - (4 * FontSize));
        }


        /// <summary>
        /// With disposing false nothing is released. Only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _tracePath?.Dispose();
                    _tracePath = null;

                    _traceLastLap?.Dispose();
                    _traceLastLap = null;


                    _traceThisLap?.Dispose();
                    _traceThisLap = null;

                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The bitmaps are not freed here. The flag makes the next UpdateBackBuffer discard them.
        /// </summary>
        public void Reset()
        {
            _resetRequired = true;

            _extents = new SKRect();
            _gForceLat = 0f;
            _gForceLong = 0f;

            _lapNumber = 0;
            _lapChanged = false;
        }

        public void Update(int lapNumber, float gForceLat, float gForceLong)
        {
            // An unchanged sample appends no point, and its lap number is ignored too. A lap
            // change that arrives with identical g values is seen only once the values move.
            if ((_gForceLat == gForceLat) && (_gForceLong == gForceLong))
            {
                return;
            }

            // Track min and max values for each axis

            if (gForceLat < _extents.Left)
                _extents.Left = gForceLat <= -10 ? (int)gForceLat : gForceLat;

            else if (gForceLat > _extents.Right)
                _extents.Right = gForceLat >= 10 ? (int)gForceLat : gForceLat;


            // On both axes, a new extreme at or beyond ±10 is truncated toward zero, so -12.7 is
            // stored as -12. Smaller values are kept exact. Because the extents bracket zero, a
            // sample can widen at most one side per axis.
            if (gForceLong < _extents.Top)
                _extents.Top = gForceLong <= -10 ? (int)gForceLong : gForceLong;

            else if (gForceLong > _extents.Bottom)
                _extents.Bottom = gForceLong >= 10 ? (int)gForceLong : gForceLong;


            // Pixels per g. Only the span of the range is used, and zero g always maps to the ring
            // centre. A 320-pixel ring with range -2..2 gives 80.
            float scale = _ringBounds.Width / (RangeMaxValue - RangeMinValue);

            // With a 320-pixel ring and a scale of 80, 1.5 g lateral maps to 160 + 120 = 280. The
            // ring offset is left out because the bitmaps are ring-sized.
            float actualX = (_ringBounds.Width / 2) + (gForceLat * scale);
            float actualY = (_ringBounds.Height / 2) + (gForceLong * scale);

            // Now we know exactly where to plot the latest data point, which we
            // can add to our trace path

            if (_tracePath.PointCount == 0)
            {
                // A MoveTo is needed only for the very first point. After each flush the path
                // restarts from its last point, so it is never empty again.
                _tracePath.MoveTo(actualX, actualY);
            }

            else
            {
                _tracePath.LineTo(actualX, actualY);
            }


            // Check for lap change

            if ((lapNumber > 0) && (_lapNumber > 0) && (_lapNumber != lapNumber))
            {
                // Only a move between two positive lap numbers counts: going from 0 to 1 does not,
                // going from 1 to 2 does.
                _lapChanged = true;
            }

            _lapNumber = lapNumber;

            _gForceLat = gForceLat;
            _gForceLong = gForceLong;
        }

        /// <summary>
        /// Must run before the bitmaps are drawn in Render. Points are moved from the path into
        /// bitmaps only here.
        /// </summary>
        private void UpdateBackBuffer(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (_resetRequired)
            {
                _resetRequired = false;

                _traceLastLap?.Dispose();
                _traceLastLap = null;

                _traceThisLap?.Dispose();
                _traceThisLap = null;
            }

            // On a lap change the extents clear and a new last-lap bitmap receives the current
            // lap's bitmap, if one exists. Points still in the path are not in that copy, so they
            // land in the new lap's bitmap.
            if (_lapChanged)
            {
                _lapChanged = false;

                _extents = new SKRect();

                _traceLastLap?.Dispose();
                _traceLastLap = new SKBitmap((int)_ringBounds.Width, (int)_ringBounds.Height, false);
                if (_traceThisLap != null)
                {
                    using (SKCanvas skCanvas = new SKCanvas(_traceLastLap))
                        canvas.DrawBitmap(skCanvas, SKRect.Create(0, 0, _traceLastLap.Width, _traceLastLap.Height), _traceThisLap, 0, SKColors.DarkSlateBlue);

                    _traceThisLap.Dispose();
                    _traceThisLap = null;
                }
            }

            if (_traceThisLap == null)
            {
                _traceThisLap = new SKBitmap((int)_ringBounds.Width, (int)_ringBounds.Height, false);
            }

            // Fewer than 8 pending points stay in the path, so drawing into the bitmap happens in
            // batches across frames.
            if (_tracePath.PointCount < 8)
            {
                return;
            }

            using (SKCanvas skCanvas2 = new SKCanvas(_traceThisLap))
            using (SKPaint skPaint = new SKPaint())
            {
                skPaint.Color = SKColors.Yellow.WithAlpha(100);
                skPaint.Style = SKPaintStyle.Stroke;
                skPaint.StrokeWidth = 1;

                skCanvas2.DrawPath(_tracePath, skPaint);

                var ptLast = _tracePath.LastPoint;

                _tracePath.Reset();
                // The path restarts at its last drawn point, so the next batch joins the line
                // already drawn.
                _tracePath.MoveTo(ptLast);
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            var dstBounds = SKRect.Create(X + xOffset, Y + yOffset, Width, Height);

            // The ring rectangle in canvas coordinates: the entity's destination position plus the
            // ring's local inset.
            SKRect ringBoundsLarger = SKRect.Create(
                _ringBounds.Left + dstBounds.Left,
                _ringBounds.Top + dstBounds.Top,
                _ringBounds.Width,
                _ringBounds.Height);

            // Each grid ring steps in by 10% of the ring width per side. With a 320-pixel ring the
            // step is 32, so bounds1 to bounds4 have diameters 256, 192, 128 and 64.
            float scale = ringBoundsLarger.Width * 0.1f;

            SKRect bounds0 = SKRect.Create(
                ringBoundsLarger.Left + (0 * scale),
                ringBoundsLarger.Top + (0 * scale),
                ringBoundsLarger.Width - (0 * scale),
                ringBoundsLarger.Height - (0 * scale));

            SKRect bounds1 = SKRect.Create(
                ringBoundsLarger.Left + (1 * scale),
                ringBoundsLarger.Top + (1 * scale),
                ringBoundsLarger.Width - (2 * scale),
                ringBoundsLarger.Height - (2 * scale));

            SKRect bounds2 = SKRect.Create(
                ringBoundsLarger.Left + (2 * scale),
                ringBoundsLarger.Top + (2 * scale),
                ringBoundsLarger.Width - (4 * scale),
                ringBoundsLarger.Height - (4 * scale));

            SKRect bounds3 = SKRect.Create(
                ringBoundsLarger.Left + (3 * scale),
                ringBoundsLarger.Top + (3 * scale),
                ringBoundsLarger.Width - (6 * scale),
                ringBoundsLarger.Height - (6 * scale));

            SKRect bounds4 = SKRect.Create(
                ringBoundsLarger.Left + (4 * scale),
                ringBoundsLarger.Top + (4 * scale),
                ringBoundsLarger.Width - (8 * scale),
                ringBoundsLarger.Height - (8 * scale));


            // The same pixels-per-g as in Update, so the marker lines up with the trace.
            float fullScale = ringBoundsLarger.Width / (RangeMaxValue - RangeMinValue);

            // A 320-pixel ring gives Round(9.7) = 10 for the marker width, and the half of 5
            // centres it on the sample.
            int markerWidth = (int)Math.Round(ringBoundsLarger.Width / 33);
            int halfMarkerWidth = markerWidth / 2;

            SKRect bounds5 = SKRect.Create(
                ringBoundsLarger.MidX - halfMarkerWidth + (_gForceLat * fullScale),
                ringBoundsLarger.MidY - halfMarkerWidth + (_gForceLong * fullScale),
                markerWidth,
                markerWidth);

            // Drawing order sets layering: background, then grid lines, then traces, then labels,
            // and the marker last so it stays on top.
            canvas.FillCircle(bounds0, RingInternalColor, BorderColor, 1);

            canvas.DrawCircle(bounds1, BorderColor, 1);
            canvas.DrawCircle(bounds2, BorderColor, 1);
            canvas.DrawCircle(bounds3, BorderColor, 1);
            canvas.DrawCircle(bounds4, BorderColor, 1);


            canvas.DrawLine(ringBoundsLarger.MidX, ringBoundsLarger.Top, ringBoundsLarger.MidX, ringBoundsLarger.Bottom, BorderColor, 1, null);
            canvas.DrawLine(ringBoundsLarger.Left, ringBoundsLarger.MidY, ringBoundsLarger.Right, ringBoundsLarger.MidY, BorderColor, 1, null);


            (var xOffsetAngle15, var yOffsetAngle15) = MathExtensions.DegreesToXY(15, ringBoundsLarger.Height / 2, 0, 0);
            (var xOffsetAngle105, var yOffsetAngle105) = MathExtensions.DegreesToXY(105, ringBoundsLarger.Height / 2, 0, 0);

            // The two offsets come from MathExtensions.DegreesToXY at 15 and 105 degrees, with
            // half the ring height as radius. Each line runs between opposite offsets through the
            // centre.
            canvas.DrawLine(ringBoundsLarger.MidX - xOffsetAngle15, ringBoundsLarger.MidY + yOffsetAngle15, ringBoundsLarger.MidX + xOffsetAngle15, ringBoundsLarger.MidY - yOffsetAngle15, BorderColorSegment, 1, null);
            canvas.DrawLine(ringBoundsLarger.MidX - xOffsetAngle15, ringBoundsLarger.MidY - yOffsetAngle15, ringBoundsLarger.MidX + xOffsetAngle15, ringBoundsLarger.MidY + yOffsetAngle15, BorderColorSegment, 1, null);

            canvas.DrawLine(ringBoundsLarger.MidX - xOffsetAngle105, ringBoundsLarger.MidY + yOffsetAngle105, ringBoundsLarger.MidX + xOffsetAngle105, ringBoundsLarger.MidY - yOffsetAngle105, BorderColorSegment, 1, null);
            canvas.DrawLine(ringBoundsLarger.MidX + xOffsetAngle105, ringBoundsLarger.MidY + yOffsetAngle105, ringBoundsLarger.MidX - xOffsetAngle105, ringBoundsLarger.MidY - yOffsetAngle105, BorderColorSegment, 1, null);


            // Render is what flushes the trace. If it is not called, points keep building up in
            // the path.
            UpdateBackBuffer(canvas);

            // The last lap is drawn first, so the current lap covers it where they overlap.
            if (_traceLastLap != null)
            {
                canvas.DrawBitmap(ringBoundsLarger, _traceLastLap, 0, null);
            }

            if (_traceThisLap != null)
            {
                canvas.DrawBitmap(ringBoundsLarger, _traceThisLap, 0, null);
            }

            // Each label box is 2 * FontSize wide and FontSize tall. With FontSize 20 the box is
            // 40x20, and the offset of 10 centres it vertically on the ring's midline.
            int verticalTextOffset = (int)(FontSize / 2);
            int horizontalTextOffset = (int)(2 * FontSize);

            // The horizontal gap is about 1% of the entity width, so 400 gives 4. The vertical gap
            // is a fixed 4 pixels.
            int gapX = (int)Math.Round(Width / 100);
            int gapY = 4;

            // The lateral minimum is shown as a magnitude with one decimal, right-aligned in a box
            // ending gapX left of the ring.
            canvas.DrawText(
                SKRect.Create(dstBounds.Left + _ringBounds.Left - horizontalTextOffset - gapX, dstBounds.Top + _ringBounds.MidY - verticalTextOffset, horizontalTextOffset, FontSize),
                Math.Abs(_extents.Left).ToString("0.0"),
                SKColors.White,
                TextEntity.Font_Default,
                FontSize,
                AlignmentMethods.Right,
                true,
                false,
                false,
                0);

            // The lateral maximum is left-aligned in a box starting gapX right of the ring.
            canvas.DrawText(
                SKRect.Create(dstBounds.Left + _ringBounds.Right + gapX, dstBounds.Top + _ringBounds.MidY - verticalTextOffset, horizontalTextOffset, FontSize),
                Math.Abs(_extents.Right).ToString("0.0"),
                SKColors.White,
                TextEntity.Font_Default,
                FontSize,
                AlignmentMethods.Left,
                true,
                false,
                false,
                0);

            // The longitudinal minimum is centred above the ring. Negative longitudinal values
            // plot upward because Y grows downward.
            canvas.DrawText(
                SKRect.Create(dstBounds.Left + _ringBounds.MidX - horizontalTextOffset / 2, dstBounds.Top + _ringBounds.Top - FontSize - gapY, horizontalTextOffset, FontSize),
                Math.Abs(_extents.Top).ToString("0.0"),
                SKColors.White,
                TextEntity.Font_Default,
                FontSize,
                AlignmentMethods.Center,
                true,
                false,
                false,
                0);

            // The longitudinal maximum is centred below the ring, gapY under its bottom edge.
            canvas.DrawText(
                SKRect.Create(dstBounds.Left + _ringBounds.MidX - horizontalTextOffset / 2, dstBounds.Top + _ringBounds.Bottom + gapY, horizontalTextOffset, FontSize),
                Math.Abs(_extents.Bottom).ToString("0.0"),
                SKColors.White,
                TextEntity.Font_Default,
                FontSize,
                AlignmentMethods.Center,
                true,
                false,
                false,
                0);

            // The marker shows the latest stored sample, which is not necessarily the last flushed
            // trace point.
            canvas.FillCircle(bounds5, MarkerColor, BorderColor, 1);
        }
    }
}
