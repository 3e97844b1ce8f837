namespace TelemetryRendering.Components
{
    using TelemetryRendering.Layouts;
    using TelemetryRendering.Layouts.ComponentParams;

    /// <summary>
    /// Exposes basic details about a page so its properties can be shown on a UI
    /// </summary>
    public class EditablePageProperties
    {
        #region Public Properties
        /// <summary>
        /// Gets or Sets the page resizing method
        /// </summary>
        public PageResizeMethods PageResizeMethod { get; set; }

        /// <summary>
        /// Page orientation as copied from the page; it appears alongside the resize method in the
        /// editor.
        /// </summary>
        public PageOrientation PageOrientation { get; set; }

        /// <summary>
        /// Gets or Sets the width of the design canvas when in designer
        /// </summary>
        public int DesignWidth { get; set; }

        /// <summary>
        /// Gets or Sets the height of the design canvas when in designer
        /// </summary>
        public int DesignHeight { get; set; }

        /// <summary>
        /// Gets or Sets the friendly name of this page
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// Gets or Sets the background color
        /// </summary>
        public SKColorEx BackgroundColor { get; set; }

        /// <summary>
        /// Gets or Sets the background image
        /// </summary>
        public string BackgroundImage { get; set; }

        /// <summary>
        /// Gets or Sets the settings for the background shift indicator if this
        /// background includes it
        /// </summary>
        public PageBackgroundShiftIndicatorParams BackgroundShiftIndicatorParams { get; set; }

        #endregion
        #region Constructors

        /// <summary>
        /// A parameterless constructor used where the properties are filled in afterwards, leaving
        /// all values at their defaults.
        /// </summary>
        public EditablePageProperties()
        {
        }

        /// <summary>
        /// Copies the page's editable settings one by one. Reference-type values such as the shift
        /// indicator parameters are assigned rather than cloned, so changes to them are shared with
        /// the page.
        /// </summary>
        public EditablePageProperties(Page page)
        {
            PageName = page.PageName;
            PageOrientation = page.PageOrientation;
            PageResizeMethod = page.PageResizeMethod;
            DesignWidth = page.DesignWidth;
            DesignHeight = page.DesignHeight;
            BackgroundColor = page.BackgroundColor;
            BackgroundImage = page.BackgroundImage;
            BackgroundShiftIndicatorParams = page.BackgroundShiftIndicatorParams;
        }

        #endregion
    }
}
