using System;

namespace TelemetryEngine.Extensions
{
    /// <summary>
    /// Plane geometry for track maps and gauges. Angles are in degrees unless named otherwise.
    /// </summary>
    public static class MathExtensions
    {
        /// <summary>
        /// Distance between two points.
        /// </summary>
        public static double Dist(double x1, double y1, double x2, double y2)
        {
            var dx = x2 - x1;
            var dy = y2 - y1;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Heading from the first point to the second, 0 to 360 degrees (0 along +x, counting
        /// towards +y).
        /// </summary>
        public static float XYToDegrees(double x1, double y1, double x2, double y2)
        {
            var degrees = Math.Atan2(y2 - y1, x2 - x1) * 180.0 / Math.PI;
            return (float)(degrees < 0 ? degrees + 360.0 : degrees);
        }

        public static double DegreesToRadians(float degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>
        /// The point at an angle and distance from a centre.
        /// </summary>
        public static (float x, float y) DegreesToXY(float degrees, float radius, float cx, float cy)
        {
            var radians = DegreesToRadians(degrees);
            return ((float)(cx + radius * Math.Cos(radians)), (float)(cy + radius * Math.Sin(radians)));
        }
    }
}
