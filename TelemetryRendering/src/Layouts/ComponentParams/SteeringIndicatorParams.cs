using Newtonsoft.Json;
using TelemetryRendering.Components.SteeringIndicator;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the steering widget, stored as JSON under the names in each
    /// JsonProperty attribute.
    /// </summary>
    public class SteeringIndicatorParams
    {
        /// <summary>
        /// The wheel keeps a fixed aspect ratio; the bar can be stretched.
        /// </summary>
        [JsonProperty("IndicatorType")]
        public SteeringIndicatorType IndicatorType { get; set; } = SteeringIndicatorType.Wheel;
        /// <summary>
        /// Null means no background is painted behind the wheel or bar.
        /// </summary>
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; }
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.DataGrid_Border;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; }
    }
}
