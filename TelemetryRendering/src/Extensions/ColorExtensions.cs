/*
 * Linearly interpolates every channel, alpha included, from one SkiaSharp colour toward another by
 * a percentage: red 100 blended toward 200 at 25% gives 125.
 */
using SkiaSharp;

namespace TelemetryRendering.Extensions
{
    public static class ColorExtensions
    {
        public static SKColor Blend(this SKColor src, SKColor dst, byte blendPct)
        {
            decimal x = blendPct / 100m;

            return new SKColor(
                (byte)(src.Red + (dst.Red - src.Red) * x),
                (byte)(src.Green + (dst.Green - src.Green) * x),
                (byte)(src.Blue + (dst.Blue - src.Blue) * x),
                (byte)(src.Alpha + (dst.Alpha - src.Alpha) * x));
        }

    }
}
