using Newtonsoft.Json;
using TelemetryRendering.Components;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One threshold rule for a text or value widget, stored as JSON under the names in each
    /// JsonProperty attribute. A reading that meets the rule takes its colours.
    /// </summary>
    public class TextValueAlertParams
    {
        [JsonProperty("CompareMethod")]
        public TelemetryValueAlertComparer CompareMethod { get; set; } = TelemetryValueAlertComparer.GreaterThanOrEqual;
        /// <summary>
        /// The threshold, compared with the raw reading in the same units.
        /// </summary>
        [JsonProperty("Value")]
        public decimal Value { get; set; }
        [JsonProperty("TextColor")]
        public SKColorEx TextColor { get; set; }
        /// <summary>
        /// Null leaves the background as it was, so a rule may change only the text colour.
        /// </summary>
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; }

        /// <summary>
        /// Shallow copy: the clone shares the SKColorEx objects, which editors replace rather than
        /// change.
        /// </summary>
        public TextValueAlertParams Clone()
        {
            return (TextValueAlertParams)this.MemberwiseClone();
        }
    }
}
