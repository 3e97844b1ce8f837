/*
 * Wraps a page for display in a list. IsLandscape is true for a missing page and for any page
 * whose width is at least its height, so square pages count as landscape.
 */
using TelemetryRendering.Layouts;

namespace TelemetryRendering.Editor
{
	public class SelectableDashboardPage
	{
		public Page? Page { get; set; }

		public string Name { get { return Page.PageName ?? ""; } }
		public bool IsLandscape { get { return Page == null || ! (Page.DesignWidth < Page.DesignHeight); } }
		public SelectableDashboardPage(Page page)
		{
			Page = page;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
