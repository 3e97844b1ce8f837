using System;

namespace TelemetryInterfaces.RSTX.Helpers
{
    /// <summary>
    /// Converts a value to a smaller type, clamped to the given bounds first so it never wraps;
    /// a fraction is cut toward zero.
    /// </summary>
    public static class RSTXConverter
    {
        public static byte ToByte(decimal value, byte min, byte max)
        {
            return (byte)Clamp(value, min, max);
        }

        public static sbyte ToSByte(decimal value, sbyte min, sbyte max)
        {
            return (sbyte)Clamp(value, min, max);
        }

        public static short ToShort(decimal value, short min, short max)
        {
            return (short)Clamp(value, min, max);
        }

        public static ushort ToUShort(decimal value, ushort min, ushort max)
        {
            return (ushort)Clamp(value, min, max);
        }

        public static int ToInt(decimal value, int min, int max)
        {
            return (int)Clamp(value, min, max);
        }

        static decimal Clamp(decimal value, decimal min, decimal max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}
