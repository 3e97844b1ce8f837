using System.Linq;
using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces.Helpers
{
    public static partial class Utils
    {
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
