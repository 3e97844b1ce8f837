/*
 * Draws an open polyline, or a single line when given two points, at X, Y plus the render offset.
 * The constructor finds the bounding box of the coordinates, stores it as X, Y, Width and Height,
 * and keeps each point relative to its top-left corner, so changing X and Y moves the whole path.
 * Render sends two-point paths to DrawLine and longer ones to DrawPath as an SKPath with Angle.
 */
using SkiaSharp;

using System.Linq;
using System;

namespace TelemetryRendering.LayoutEntities
{
    public class PathEntity : ILayoutEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;
        public int LineWidth { get; private set; }

        /// <summary>
        /// Line width times Scale, truncated but never below 1 unless LineWidth is 0: LineWidth 3
        /// and Scale 0.2 give 0.6, which truncates to 0 and is raised to 1.
        /// </summary>
        public int ScaledLineWidth
        {
            get
            {
                if (LineWidth == 0) return 0;

                return Math.Max(1, (int)((decimal)LineWidth * Scale));
            }
        }
        public SKColor LineColor { get; set; } = SKColors.Black.WithAlpha(0);
        public SKPoint[] Points { get; set; } = new SKPoint[0];

        public decimal Scale { get; set; } = 1;

        public float Angle { get; set; } = 0;

        public PathEffect PathEffect { get; set; }

        public bool Visible { get; set; } = true;

        public PathEntity(float[] x, float[] y, SKColor lineColor, int lineWidth, decimal scale = 1, float angle = 0, PathEffect pathEffect = null)
        {
            // LINQ Min and Max throw on an empty array, so both arrays need at least one value.
            X = x.Min();
            Y = y.Min();
            Scale = scale;

            Width = x.Max() - x.Min();
            Height = y.Max() - y.Min();

            LineColor = lineColor;
            LineWidth = lineWidth;
            Angle = angle;
            PathEffect = pathEffect ?? new PathEffect(PathEffect.LineEffect.Solid, lineWidth);

            // If the arrays differ in length, Points stays empty and Render draws nothing.
            // Example: x {10, 30} and y {50, 20} give X 10, Y 20, Width 20, Height 30 and points
            // (0,30) and (20,0).
            if (x.Length == y.Length)
            {
                Points = new SKPoint[x.Length];

                for (int i = 0; i < x.Length; i++)
                {
                    Points[i] = new SKPoint(x[i] - X, y[i] - Y);
                }
            }
        }

        public PathEntity(float x1, float y1, float x2, float y2, SKColor lineColor, int lineWidth, decimal scale = 1, float angle = 0, PathEffect pathEffect = null)
            : this(new float[] { x1, x2 }, new float[] { y1, y2 }, lineColor, lineWidth, scale, angle, pathEffect)
        {

        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (!Visible) return;

            if (Points == null || Points.Length < 2) return;

            float x = X + xOffset, y = Y + yOffset;

            // The bounds are grown by the scaled width on the left and top; only their centre is
            // used, passed to DrawPath with Angle.
            SKRect destRect = SKRect.Create(x - ScaledLineWidth, y - ScaledLineWidth, Width + ScaledLineWidth, Height + ScaledLineWidth);

            if (Points.Length == 2)
            {
                // The two-point case uses the unscaled LineWidth, at least 1, rather than
                // ScaledLineWidth.
                canvas.DrawLine(x + Points[0].X, y + Points[0].Y, x + Points[1].X, y + Points[1].Y, LineColor, Angle, Math.Max(1, LineWidth), PathEffect);
            }
            else
            {
                using (SKPath path = new SKPath())
                {
                    // false leaves the polygon open, so the last point is not joined back to the
                    // first.
                    path.AddPoly(Points, false);
                    path.Offset(x, y);
                    canvas.DrawPath(path, LineColor, ScaledLineWidth, new SKPoint(destRect.MidX, destRect.MidY), Angle, PathEffect);
                }
            }
        }
    }
}
