/*
 * Describes one page slot in a dashboard: the page it points to by PageID, the symbol shown for
 * it, and its place in the SortID order. Page is left out of JSON, so a loaded entry keeps only
 * PageID and needs its Page set again before Dashboard treats it as usable.
 */
using System;

namespace TelemetryRendering.Layouts
{
    public class DashboardPage
    {
        public enum SymbolType
        {
            DefaultFont = 0,

            FontAwesome = 1,

            ImageResource = 2
        }

        [Newtonsoft.Json.JsonProperty("DashboardPageID")]
        public Guid DashboardPageID { get; set; } = Guid.NewGuid();

        [Newtonsoft.Json.JsonProperty("PageID")]
        public Guid PageID { get; set; }

        [Newtonsoft.Json.JsonProperty("PageSymbol")]
        public string PageSymbol { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("PageSymbolType")]
        public SymbolType PageSymbolType { get; set; }

        [Newtonsoft.Json.JsonProperty("SortID")]
        public int SortID { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public Page Page { get; set; }

        /// <summary>
        /// Copies PageID from the given page so the saved link survives serialisation; a null page
        /// therefore throws.
        /// </summary>
        public static DashboardPage FromDefault(Page page, int sortID, SymbolType symbolType, string pageSymbol)
        {
            return new DashboardPage()
            {
                DashboardPageID = Guid.NewGuid(),
                Page = page,
                PageID = page.PageID,
                PageSymbol = pageSymbol,
                PageSymbolType = symbolType,
                SortID = sortID
            };
        }
    }
}
