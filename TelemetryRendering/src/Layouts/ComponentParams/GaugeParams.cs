using Newtonsoft.Json;
using TelemetryRendering.Components.Gauge;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the round oil and water gauges, stored as JSON under the names in each
    /// JsonProperty attribute.
    /// </summary>
    public class GaugeParams
    {
        [JsonProperty("RingType")]
        public GaugeRingType RingType { get; set; } = GaugeRingType.Chrome;
        /// <summary>
        /// Null leaves the face and needle images untinted.
        /// </summary>
        [JsonProperty("FaceTintColor")]
        public SKColorEx FaceTintColor { get; set; }
    }
}
