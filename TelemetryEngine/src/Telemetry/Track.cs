namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The track being driven. Lengths are in metres.
    /// </summary>
    public class Track
    {
        public int TrackID { get; set; }
        public string TrackName { get; set; } = "";
        public int VariationID { get; set; }
        public string VariationName { get; set; } = "";
        public decimal TrackLength { get; set; }
        public byte NumSectors { get; set; }
        /// <summary>
        /// Names the track map to draw for this track.
        /// </summary>
        public string TrackMapReference { get; set; }
    }
}
