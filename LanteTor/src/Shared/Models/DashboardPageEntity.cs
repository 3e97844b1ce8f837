using TelemetryRendering.Layouts;

using LanteTor.Shared.ViewModels;

namespace LanteTor.Shared.Models
{
	/// <summary>
	/// Dashboard page (for dashboard viewmodel listview display)
	/// </summary>
	public class DashboardPageEntity : BaseViewModel
	{
		/// <summary>
		/// Current dashboard page
		/// </summary>
		public DashboardPage DashboardPage { get; set; }

		/// <summary>
		/// Page orientation
		/// </summary>
		public PageOrientation PageOrientation { get; set; }

		/// <summary>
		/// Page name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Enabled
		/// </summary>
		private bool _bEnabled = false;

		/// <summary>
		/// True if the user created this layout
		/// </summary>
		public bool IsUserPage { get; set; }

		/// <summary>
		/// Portrait or Landscape
		/// </summary>
		public string Orientation { get; set; }

		/// <summary>
		/// Design dimensions
		/// </summary>
		public string Dimensions { get; set; }

		/// <summary>
		/// Icon rotation
		/// </summary>
		public int OrientationIconRotation { get; set; }

		/// <summary>
		/// Basic constructor (uses Name property)
		/// </summary>
		/// <param name="dashboardPage">Current dashboard page</param>
		/// <param name="page">Page to display</param>
		/// <param name="bUserPage">Specify if this was created by the user (rather than API downloaded store layout, etc.)</param>
		/// <param name="bEnabled">Current enabled page</param>
		public DashboardPageEntity(DashboardPage dashboardPage, Page page, bool bUserPage, bool bEnabled)
		{
			// The name, orientation and dimensions are copied from the page at construction time
			// and are not refreshed later.
			this.DashboardPage = dashboardPage;
			this.PageOrientation = page.PageOrientation;
			this.Name = page.PageName;
			this.Enabled = bEnabled;
			this.IsUserPage = bUserPage;
			this.Orientation = page.PageOrientation.ToString();
			// For example, a design of 800 by 480 gives the string "800x480".
			this.Dimensions = $"{page.DesignWidth}x{page.DesignHeight}";
			// Any orientation other than portrait rotates the icon by 270 degrees.
			this.OrientationIconRotation = page.PageOrientation == PageOrientation.Portrait ? 0 : 270;
		}

		/// <summary>
		/// Selected
		/// </summary>
		public bool Enabled
		{
			get => _bEnabled;
			set {
				// OrientationColor depends on Enabled, so its change is raised as well to keep
				// bindings in step.
				SetProperty(ref _bEnabled, value);
				OnPropertyChanged(nameof(OrientationColor));
			}
		}

		/// <summary>
		/// Selection color
		/// </summary>
		public string OrientationColor
		{
			get {
				// Don't rely on function of CheckBox control so that it can be disabled coupled with Gray
				if (!Enabled)
					return "Gray";

				// When enabled, portrait pages show orange and all other orientations show green.
				return PageOrientation == PageOrientation.Portrait ? "Orange" : "Green";
			}
		}
	}
}
