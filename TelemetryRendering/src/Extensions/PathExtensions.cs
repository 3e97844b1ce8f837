using System;
using SkiaSharp;

namespace TelemetryRendering.Extensions
{
    public static class PathExtensions
    {
        /// <summary>
        /// Returns a copy of the path flattened into points about one unit apart along each contour,
        /// each point passed through the transform; so its points can be indexed by distance along
        /// the curve.
        /// </summary>
        public static SKPath CloneWithTransform(this SKPath path, Func<SKPoint, SKPoint> transform)
        {
            var clone = new SKPath();
            using (var measure = new SKPathMeasure(path, false))
            {
                do
                {
                    float length = measure.Length;
                    int iSteps = Math.Max(1, (int)Math.Ceiling(length));
                    for (int i = 0; i <= iSteps; i++)
                    {
                        if (!measure.GetPosition(length * i / iSteps, out SKPoint pt))
                        {
                            continue;
                        }
                        if (i == 0)
                        {
                            clone.MoveTo(transform(pt));
                        }
                        else
                        {
                            clone.LineTo(transform(pt));
                        }
                    }
                }
                while (measure.NextContour());
            }
            return clone;
        }
    }
}
