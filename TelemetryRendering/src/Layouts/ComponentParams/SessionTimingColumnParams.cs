using Newtonsoft.Json;
using TelemetryRendering.Components.SessionTiming;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One column of a session timing layout, stored as JSON under the names in each JsonProperty
    /// attribute.
    /// </summary>
    public class SessionTimingColumnParams
    {
        [JsonProperty("ColumnType")]
        public SessionTimingColumnType ColumnType { get; set; }
        /// <summary>
        /// Place of the column in its layout; a new column gets one more than the highest.
        /// </summary>
        [JsonProperty("SortID")]
        public int SortID { get; set; }
    }
}
