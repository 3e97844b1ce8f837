using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// One row of a data grid, stored as JSON.
    /// </summary>
    public class DataGridRowParams
    {
        /// <summary>
        /// The row's cells by column index; a cell may span several columns.
        /// </summary>
        [JsonProperty("Cells")]
        public Dictionary<int, DataGridCellParams> Cells { get; set; } = new Dictionary<int, DataGridCellParams>();

        /// <summary>
        /// Shallow copy.
        /// </summary>
        public DataGridRowParams Clone()
        {
            return (DataGridRowParams)this.MemberwiseClone();
        }
    }
}
