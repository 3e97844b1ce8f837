using System;
using System.Text;

namespace TelemetryInterfaces.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// Decodes a fixed-size, null-terminated UTF-8 name; the text ends at the first zero byte.
        /// </summary>
        public static string DecodeUTF8String(byte[] bytes)
        {
            int iLength = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, iLength < 0 ? bytes.Length : iLength);
        }

        /// <summary>
        /// True for the generic name the game gives a human player who shows no online name.
        /// </summary>
        public static bool NameTranslatesToPlayer(this string name)
        {
            return string.Equals(name?.Trim(), "Player", StringComparison.OrdinalIgnoreCase);
        }
    }
}
