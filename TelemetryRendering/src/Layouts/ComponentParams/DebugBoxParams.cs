using Newtonsoft.Json;
using SkiaSharp;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Settings for the debug text box used while designing layouts, stored as JSON under the
    /// names in each JsonProperty attribute.
    /// </summary>
    public class DebugBoxParams
    {
        /// <summary>
        /// Null shows an empty box.
        /// </summary>
        [JsonProperty("Text")]
        public string Text { get; set; }
        /// <summary>
        /// Light grey by default, as the box always draws its text in black.
        /// </summary>
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; } = SKColors.LightGray;
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = SKColors.Red;
    }
}
