using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the brake temperature widget, stored as JSON under the names in each
    /// JsonProperty attribute.
    /// </summary>
    public class BrakeTempParams
    {
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; }
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.DataGrid_Border;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; }
        /// <summary>
        /// Colour ranges keyed by temperature in °C, always kept in ascending key order by
        /// SortedList. Starts empty, as JSON loading adds to the list it finds.
        /// </summary>
        [JsonProperty("ColorRangeC")]
        public SortedList<decimal, SKColorEx> ColorRangeC { get; set; } = new SortedList<decimal, SKColorEx>();
    }
}
