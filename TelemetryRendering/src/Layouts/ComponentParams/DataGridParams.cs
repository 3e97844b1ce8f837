using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings and contents of the data grid widget, stored as JSON under the names in
    /// each JsonProperty attribute. Columns and rows are keyed by their index from 0.
    /// </summary>
    public class DataGridParams
    {
        /// <summary>
        /// Starts as an empty text rather than null, as the editor clones it without a null check.
        /// </summary>
        [JsonProperty("Title")]
        public TextParams Title { get; set; } = new TextParams();
        /// <summary>
        /// Milliseconds between refreshes of the cell values.
        /// </summary>
        [JsonProperty("UpdateIntervalMS")]
        public int UpdateIntervalMS { get; set; }
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; } = Skins.DataGrid_BG;
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.DataGrid_Border;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; } = 1;
        [JsonProperty("RowColor")]
        public SKColorEx RowColor { get; set; } = Skins.DataGrid_BG_Row;
        [JsonProperty("RowColorAlternate")]
        public SKColorEx RowColorAlternate { get; set; } = Skins.DataGrid_BG_RowAlternate;
        [JsonProperty("Columns")]
        public Dictionary<int, DataGridColumnParams> Columns { get; set; } = new Dictionary<int, DataGridColumnParams>();
        [JsonProperty("Rows")]
        public Dictionary<int, DataGridRowParams> Rows { get; set; } = new Dictionary<int, DataGridRowParams>();
    }
}
