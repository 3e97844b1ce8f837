using System;
using System.Collections.Generic;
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

        /// <summary>
        /// The F1 games' button names by bit, from the button flags of their UDP specifications.
        /// </summary>
        static readonly string[] _f1ButtonNames =
        {
            "Cross or A", "Triangle or Y", "Circle or B", "Square or X", "D-pad Left", "D-pad Right", "D-pad Up", "D-pad Down",
            "Options or Menu", "L1 or LB", "R1 or RB", "L2 or LT", "R2 or RT", "Left Stick Click", "Right Stick Click",
            "Right Stick Left", "Right Stick Right", "Right Stick Up", "Right Stick Down", "Special",
            "UDP Action 1", "UDP Action 2", "UDP Action 3", "UDP Action 4", "UDP Action 5", "UDP Action 6",
            "UDP Action 7", "UDP Action 8", "UDP Action 9", "UDP Action 10", "UDP Action 11", "UDP Action 12",
        };

        /// <summary>
        /// The names of the F1 buttons whose bits are set, joined by " + "; no bits give "".
        /// </summary>
        public static string GetF1ButtonName(long flags)
        {
            var names = new List<string>();
            for (int i = 0; i < _f1ButtonNames.Length; i++)
            {
                if ((flags & (1L << i)) != 0)
                {
                    names.Add(_f1ButtonNames[i]);
                }
            }
            return string.Join(" + ", names);
        }
    }
}
