using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One named column layout of the session timing table, stored as JSON under the names in
    /// each JsonProperty attribute.
    /// </summary>
    public class SessionTimingLayoutParams
    {
        [JsonProperty("SessionTimingLayoutID")]
        public Guid SessionTimingLayoutID { get; set; }
        [JsonProperty("LayoutName")]
        public string LayoutName { get; set; }
        /// <summary>
        /// Each column carries its place in SortID; the editor numbers a new column after the
        /// highest one.
        /// </summary>
        [JsonProperty("Columns")]
        public List<SessionTimingColumnParams> Columns { get; set; } = new List<SessionTimingColumnParams>();
    }
}
