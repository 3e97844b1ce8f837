using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the fuel level gauge, stored as JSON under the names in each
    /// JsonProperty attribute.
    /// </summary>
    public class FuelLevelGaugeParams
    {
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; }
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.DataGrid_Border;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; }
    }
}
