using Newtonsoft.Json;
using TelemetryRendering.Components.LapTiming;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One column of a lap timing layout, stored as JSON under the names in each JsonProperty
    /// attribute.
    /// </summary>
    public class LapTimingColumnParams
    {
        [JsonProperty("ColumnType")]
        public LapTimingColumnType ColumnType { get; set; }
        /// <summary>
        /// Columns are placed left to right in ascending SortID.
        /// </summary>
        [JsonProperty("SortID")]
        public int SortID { get; set; }
    }
}
