namespace TelemetryRendering.Drawing
{
    /// <summary>
    /// Class encapsulating parameters for rendering a widget.
    /// </summary>
    public class RenderParams
    {
        /// <summary>
        /// The widget's position and size in float drawing units.
        /// </summary>
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        /// <summary>
        /// Tells the renderer whether drawing may be clipped.
        /// </summary>
        public bool CanClip { get; set; }
    }
}
