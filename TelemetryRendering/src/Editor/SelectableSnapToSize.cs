/*
 * Pairs a snap size with the label a selection list shows for it: zero gets a localized resource
 * string, any other value its plain number.
 */
using SkiaSharp;
using TelemetryRendering.Drawing;

namespace TelemetryRendering.Editor
{
    public class SelectableSnapToSize
    {
        public int SnapToSize { get; set; }
        public string Name { get; set; }

        public SelectableSnapToSize(int snapTo)
        {
            SnapToSize = snapTo;
            if (snapTo == 0)
            {
                Name = Strings.SelectableSnapToSize_None;
            }
            else
            {
                // For example 10 gives the label "10".
                Name = $"{snapTo}";
            }
        }


        /// <summary>
        /// UI Widgets using this class tend to call this method when showing the class
        /// </summary>
        public override string ToString()
        {
            // Name has a public setter, so an emptied Name falls back to the number.
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }
            else
            {
                return SnapToSize.ToString();
            }
        }

    }

}
