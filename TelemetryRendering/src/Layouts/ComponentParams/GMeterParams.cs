using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the G-meter widget, stored as JSON under the names in each
    /// JsonProperty attribute.
    /// </summary>
    public class GMeterParams
    {
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; } = Skins.DataGrid_BG;
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.DataGrid_Border;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; } = 1;
    }
}
