using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TelemetryEngine.Telemetry;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Column layouts of the lap timing table, stored as JSON under the names in each JsonProperty
    /// attribute. Each session type points at a layout by ID, one set while racing and one once
    /// finished; Guid.Empty or a missing entry means the built-in columns.
    /// </summary>
    public class LapTimingParams
    {
        [JsonProperty("Layout_Racing")]
        public Dictionary<SessionTypes, Guid> Layout_Racing { get; set; } = new Dictionary<SessionTypes, Guid>();
        [JsonProperty("Layout_Finished")]
        public Dictionary<SessionTypes, Guid> Layout_Finished { get; set; } = new Dictionary<SessionTypes, Guid>();
        /// <summary>
        /// The user's layouts keyed by their LapTimingLayoutID.
        /// </summary>
        [JsonProperty("Layouts")]
        public Dictionary<Guid, LapTimingLayoutParams> Layouts { get; set; } = new Dictionary<Guid, LapTimingLayoutParams>();
    }
}
