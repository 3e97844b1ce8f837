namespace TelemetryInterfaces.TrackMapping
{
    /// <summary>
    /// How a map is drawn: mirrored on either axis (flipY mirrors the z axis) and turned by
    /// rotation degrees.
    /// </summary>
    public class TrackMap_Options
    {
        /// <summary>
        /// Mirror the x axis
        /// </summary>
        public bool flipX { get; set; }

        /// <summary>
        /// Mirror the z axis
        /// </summary>
        public bool flipY { get; set; }

        /// <summary>
        /// Turn in degrees
        /// </summary>
        public float rotation { get; set; }
    }
}
