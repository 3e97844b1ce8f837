using Newtonsoft.Json;
using SkiaSharp;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One light of a shift indicator, stored as JSON under the names in each JsonProperty
    /// attribute.
    /// </summary>
    public class ShiftIndicatorLightParams
    {
        [JsonProperty("Color")]
        public SKColorEx Color { get; set; } = SKColors.Red;
        /// <summary>
        /// RPM relative to the redline (or max RPM when no redline is reported) at which the light
        /// comes on; -400 lights 400 RPM before it.
        /// </summary>
        [JsonProperty("RPMOffset")]
        public int RPMOffset { get; set; }
        [JsonProperty("CanBeep")]
        public bool CanBeep { get; set; }
    }
}
