namespace TelemetryRendering
{
    /// <summary>
    /// Where a click landed on a component: the regions hit, and the click's position relative to
    /// the component's top-left.
    /// </summary>
    public class ComponentClickResult
    {
        public ComponentClickRegion ComponentClickRegion { get; set; }
        public int RelativeMouseX { get; set; }
        public int RelativeMouseY { get; set; }
    }
}
