using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the suspension wear widget, stored as JSON under the names in each
    /// JsonProperty attribute.
    /// </summary>
    public class SuspensionWearParams
    {
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; }
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.DataGrid_Border;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; }
    }
}
