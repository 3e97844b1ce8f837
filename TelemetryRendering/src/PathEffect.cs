using SkiaSharp;

namespace TelemetryRendering
{
    /// <summary>
    /// How a line or path is stroked: solid, or as a row of dots one line width apart.
    /// </summary>
    public class PathEffect
    {
        public enum LineEffect
        {
            Solid,
            Dots
        }

        public LineEffect Effect { get; }
        public float Width { get; }

        /// <summary>
        /// Dots have round ends; a solid line keeps square-cut ends.
        /// </summary>
        public SKStrokeCap StrokeCap => Effect == LineEffect.Dots ? SKStrokeCap.Round : SKStrokeCap.Butt;

        public PathEffect(LineEffect effect, float width)
        {
            Effect = effect;
            Width = width;
        }

        /// <summary>
        /// Returns null for a solid line (no effect); the caller owns what is returned.
        /// </summary>
        public SKPathEffect CreateEffect()
        {
            switch (Effect)
            {
                case LineEffect.Dots:
                    // a zero-length dash drawn with a round cap is a dot of the stroke's width
                    return SKPathEffect.CreateDash(new float[] { 0, Width * 2 }, 0);

                default:
                    return null;
            }
        }
    }
}
