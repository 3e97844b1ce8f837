using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One column of a data grid, stored as JSON under the names in each JsonProperty attribute.
    /// </summary>
    public class DataGridColumnParams
    {
        /// <summary>
        /// The header cell of the column.
        /// </summary>
        [JsonProperty("ColumnHeader")]
        public TextParams ColumnHeader { get; set; }
        /// <summary>
        /// Zero means the width is worked out automatically.
        /// </summary>
        [JsonProperty("ColumnWidth")]
        public int ColumnWidth { get; set; }

        /// <summary>
        /// Returns a copy with its own header, because the header editor writes into the header
        /// it is given.
        /// </summary>
        public DataGridColumnParams Clone()
        {
            DataGridColumnParams C = (DataGridColumnParams)this.MemberwiseClone();
            C.ColumnHeader = ColumnHeader?.Clone();
            return C;
        }
    }
}
