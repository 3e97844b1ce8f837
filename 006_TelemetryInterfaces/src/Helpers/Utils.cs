using System;
using System.Linq;
using System.Text;
using TelemetryEngine.Telemetry;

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

        /// <summary>
        /// The key under which a track's map is stored: interface code, track name and variation,
        /// lower-cased, with every other character turned into '_' so it is safe as a file name.
        /// A track without a name has no map (null).
        /// </summary>
        public static string ResolveTrackMapReference(GameInterfaces game, Track track)
        {
            if (track == null || string.IsNullOrEmpty(track.TrackName))
            {
                return null;
            }
            string reference = $"{Telemetry.ToInterfaceCode(game)}_{track.TrackName}_{track.VariationName}";
            return new string(reference.Select(c => char.IsLetterOrDigit(c) ? char.ToLowerInvariant(c) : '_').ToArray());
        }
    }
}
