namespace TelemetryInterfaces.TrackMapping
{
    /// <summary>
    /// Game and track a map was recorded for.
    /// </summary>
    public class TrackMap_Metadata
    {
        /// <summary>
        /// The game's interface code (Telemetry.ToInterfaceCode)
        /// </summary>
        public string interfaceCode { get; set; }

        /// <summary>
        /// Track length in metres, 0 when the game gives none
        /// </summary>
        public decimal trackLength { get; set; }

        /// <summary>
        /// Track name as the game gives it
        /// </summary>
        public string trackName { get; set; }

        /// <summary>
        /// Track layout (variation) name as the game gives it
        /// </summary>
        public string trackVariation { get; set; }

        /// <summary>
        /// The track's map reference, which names the map's file
        /// </summary>
        public string trackReference { get; set; }
    }
}
