using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the throttle, brake and clutch bars, stored as JSON under the names in
    /// each JsonProperty attribute. The defaults are the TBC colours of the skin.
    /// </summary>
    public class DriverInputParams
    {
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; } = Skins.TBC_BG;
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.TBC_Border;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; } = 1;
    }
}
