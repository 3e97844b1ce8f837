using SkiaSharp;
using TelemetryRendering.Drawing;
using TelemetryRendering.Layouts;

namespace TelemetryRendering.Editor
{
    public class SelectablePage   // Wrapping class to enable DLL page options to be selectable items or the user library
    {
        public Page Page { get; set; }
        public bool IsUserPage { get; set; }
        public bool IsLandscape
        {
            get
            {
                // With no page set, the item reports landscape by default instead of failing.
                if (Page != null)
                {
                    // A square page (width equal to height) counts as landscape.
                    return Page?.DesignWidth >= Page?.DesignHeight;
                }
                return true;
            }
        }
        /// <summary>
        /// Reads straight through Page, so Page must be non-null before Name or ToString is used.
        /// </summary>
        public string Name
        {
            get
            {
                return Page.PageName;
            }
        }

        public SelectablePage(Page page, bool bIsUserPage)
        {
            Page = page;
            IsUserPage = bIsUserPage;
        }


        /// <summary>
        /// UI Widgets using this class tend to call this method when showing the class
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

    }

}
