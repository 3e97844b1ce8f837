using Newtonsoft.Json;
using TelemetryRendering.Components.RPMIndicator;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the RPM bar, stored as JSON under the names in each JsonProperty
    /// attribute.
    /// </summary>
    public class RPMIndicatorParams
    {
        [JsonProperty("IndicatorType")]
        public RPMIndicatorType IndicatorType { get; set; } = RPMIndicatorType.Rectangle;
        /// <summary>
        /// Null keeps the bar's own colour (light blue straight, orange curved).
        /// </summary>
        [JsonProperty("BarColor")]
        public SKColorEx BarColor { get; set; }
    }
}
