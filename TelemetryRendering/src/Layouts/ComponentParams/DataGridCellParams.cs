using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One cell of a data grid: a text with the number of columns it spans, stored as JSON under
    /// the names in each JsonProperty attribute.
    /// </summary>
    public class DataGridCellParams : TextParams
    {
        /// <summary>
        /// The editor offers 1 to 16.
        /// </summary>
        [JsonProperty("ColumnSpan")]
        public int ColumnSpan { get; set; } = 1;
    }
}
