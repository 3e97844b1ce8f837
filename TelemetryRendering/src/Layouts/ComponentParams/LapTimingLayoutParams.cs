using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One named column layout of the lap timing table, stored as JSON under the names in each
    /// JsonProperty attribute.
    /// </summary>
    public class LapTimingLayoutParams
    {
        [JsonProperty("LapTimingLayoutID")]
        public Guid LapTimingLayoutID { get; set; }
        [JsonProperty("LayoutName")]
        public string LayoutName { get; set; }
        /// <summary>
        /// Drawn in SortID order, not list order.
        /// </summary>
        [JsonProperty("Columns")]
        public List<LapTimingColumnParams> Columns { get; set; } = new List<LapTimingColumnParams>();
    }
}
