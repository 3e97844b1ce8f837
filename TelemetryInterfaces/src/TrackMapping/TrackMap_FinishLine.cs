namespace TelemetryInterfaces.TrackMapping
{
    /// <summary>
    /// Centre of the finish line in map coordinates and its heading in degrees.
    /// </summary>
    public class TrackMap_FinishLine
    {
        /// <summary>
        /// Centre x
        /// </summary>
        public float x { get; set; }

        /// <summary>
        /// Centre z
        /// </summary>
        public float z { get; set; }

        /// <summary>
        /// Heading in degrees, 0 to 360
        /// </summary>
        public float rotation { get; set; }
    }
}
