using TelemetryRendering.Layouts.ComponentParams;

namespace LanteTor.Models
{
	/// <summary>
	/// Turns out a Tuple<DataGridParams,bool> is not sufficient as a XAML parameter, even with implicit conversions needed.
	/// Note Tuple<DataGridParams, TemplateSelectionType> conversion appears to work.
	/// </summary>
	public class DataGridTemplateSelection
	{
		/// <summary>
		/// Params from json
		/// </summary>
		public DataGridParams ComponentParams { get; set; }

		/// <summary>
		/// Default widths (for table views)
		/// </summary>
		public int? DefaultWidth { get; set; }

		/// <summary>
		/// Default heights (for table views)
		/// </summary>
		public int? DefaultHeight { get; set; }

		/// <summary>
		/// Constructor with no widths
		/// </summary>
		/// <param name="dgParams">Params from json</param>
		public DataGridTemplateSelection(DataGridParams dgParams)
		{
			// Both defaults are null here, meaning no table size was given.
			this.ComponentParams = dgParams;
			this.DefaultWidth = null;
			this.DefaultHeight = null;
		}

		/// <summary>
		/// Constructor (default widths)
		/// </summary>
		/// <param name="dgParams">Params from json</param>
		/// <param name="width">Default width (for tables)</param>
		/// <param name="height">Default height (for tables)</param>
		public DataGridTemplateSelection(DataGridParams dgParams, int width, int height)
		{
			// The sizes are stored as nullable so that XAML consumers can tell an explicit size
			// from none.
			this.ComponentParams = dgParams;
			this.DefaultWidth = width;
			this.DefaultHeight = height;
		}
	}
}
