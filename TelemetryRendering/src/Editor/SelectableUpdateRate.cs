/*
 * Pairs an update interval in milliseconds with its display label: zero gets a localized resource
 * string, other values read like "250 ms".
 */
using SkiaSharp;
using TelemetryRendering.Drawing;

namespace TelemetryRendering.Editor
{
    public class SelectableUpdateRate
    {
        public int UpdateRateMS { get; set; }
        public string Name { get; set; }

        public SelectableUpdateRate(int updateRateMS)
        {
            UpdateRateMS = updateRateMS;
            if (updateRateMS == 0)
            {
                Name = Strings.SelectableUpdateRate_Instant;
            }
            else
            {
                // Negative values are not rejected; -5 gives "-5 ms".
                Name = $"{updateRateMS} ms";
            }
        }


        /// <summary>
        /// UI Widgets using this class tend to call this method when showing the class
        /// </summary>
        public override string ToString()
        {
            // Name has a public setter, so a cleared Name falls back to the bare number without
            // the "ms" suffix.
            if (!string.IsNullOrEmpty(Name))
            {
                return Name;
            }
            else
            {
                return UpdateRateMS.ToString();
            }
        }

    }

}
