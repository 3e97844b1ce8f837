using Newtonsoft.Json;
using TelemetryRendering.Components.Driver;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One entry of the driver aids widget, stored as JSON under the names in each JsonProperty
    /// attribute. The list order is the order the aids are drawn in.
    /// </summary>
    public class DriverAidParams
    {
        [JsonProperty("Type")]
        public DriverAidType Type { get; set; }
        [JsonProperty("Visible")]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// A new entry is visible. JSON loading also uses this constructor, matching the
        /// parameter to the Type property.
        /// </summary>
        public DriverAidParams(DriverAidType type)
        {
            Type = type;
        }
    }
}
