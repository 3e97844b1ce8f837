using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Lights of a page whose background flashes as a shift indicator, stored as JSON under the
    /// names in each JsonProperty attribute.
    /// </summary>
    public class PageBackgroundShiftIndicatorParams
    {
        /// <summary>
        /// Starts empty rather than null; with no lights the page background stays transparent.
        /// </summary>
        [JsonProperty("Lights")]
        public List<ShiftIndicatorLightParams> Lights { get; set; } = new List<ShiftIndicatorLightParams>();
    }
}
