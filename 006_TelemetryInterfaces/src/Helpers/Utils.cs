using System;
using System.Text;

namespace TelemetryInterfaces.Helpers
{
    /// <summary>
    /// Small helpers shared by the game decoders.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Decodes a fixed-size, null-terminated UTF-8 name: the text before the first 0 byte,
        /// trimmed. A null array gives "".
        /// </summary>
        public static string DecodeUTF8String(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            int iLength = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, iLength < 0 ? bytes.Length : iLength).Trim();
        }

        /// <summary>
        /// True for the generic name a game sends when a player's own name is hidden ("Player",
        /// in any case).
        /// </summary>
        public static bool NameTranslatesToPlayer(this string name)
        {
            return string.Equals(name?.Trim(), "Player", StringComparison.OrdinalIgnoreCase);
        }
    }
}
