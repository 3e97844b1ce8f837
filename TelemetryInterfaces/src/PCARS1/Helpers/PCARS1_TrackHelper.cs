using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces.PCARS1.Helpers
{
    public static class PCARS1_TrackHelper
    {
        /// <summary>
        /// Looks a track up by its length. This build holds no table of track lengths, so nothing
        /// is found (OK is false, names empty) and callers use the names the game sends.
        /// </summary>
        public static (bool OK, string TrackName, string VariationName) ResolveTrackFromLength(GameInterfaces game, decimal trackLength)
        {
            return (false, string.Empty, string.Empty);
        }
    }
}
