/*
 * Copies display fields from a SelectablePage for a page list row and keeps the selection itself
 * in Page.
 */
using System;

using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;

namespace LanteTor.Shared.Models
{
    public class PageEntity
    {
        public string Name { get; set; }
        public bool IsLocked { get; set; }
        public string Orientation { get; set; }
        public string Dimensions { get; set; }
        public string Scaling { get; set; }
        public SelectablePage Page { get; set; }
        public string OrientationColor { get; set; } = "Black";

        public PageEntity(SelectablePage selection)
        {
            this.Name = selection.Name; 
            // Any page that is not a user page is shown as locked.
            this.IsLocked = !selection.IsUserPage;
            this.Orientation = selection.Page.PageOrientation.ToString();
            // Design width by height; for example 800 and 480 give "800x480".
            this.Dimensions = String.Format("{0}x{1}", selection.Page.DesignWidth, selection.Page.DesignHeight);
            this.Scaling = selection.Page.PageResizeMethod.ToString();
            this.Page = selection;
            // Landscape shows orange and any other orientation green; this always replaces the
            // Black initialiser.
            this.OrientationColor = selection.Page.PageOrientation == PageOrientation.Landscape ? "Orange" : "Green";
        }
    }
}
