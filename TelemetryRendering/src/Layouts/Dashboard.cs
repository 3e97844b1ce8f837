/*
 * Holds a named dashboard with separate landscape and portrait page lists and hands out the pages
 * to show for an orientation. GetUsablePages relies on GetUsablePages_Internal to drop entries
 * with no attached Page and order the rest by SortID, then can add a placeholder when nothing
 * remains. Clone copies through a JSON round trip, which leaves each entry's Page unset unless
 * bCloneLinkedPages reattaches clones of the source pages. CreateCopy builds on an unlinked clone
 * and passes it to the ID remapping helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static TelemetryRendering.Layouts.Page;

namespace TelemetryRendering.Layouts
{
    public class Dashboard
    {
        [Newtonsoft.Json.JsonProperty("DashboardID")]
        public Guid DashboardID { get; set; } = Guid.NewGuid();

        [Newtonsoft.Json.JsonProperty("DashboardName")]
        public string DashboardName { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("DashboardPages_Landscape")]
        public List<DashboardPage> DashboardPages_Landscape { get; set; } = new List<DashboardPage>();

        [Newtonsoft.Json.JsonProperty("DashboardPages_Portrait")]
        public List<DashboardPage> DashboardPages_Portrait { get; set; } = new List<DashboardPage>();

        /// <summary>
        /// The returned list is always newly built, so adding the placeholder never changes the
        /// stored lists. The placeholder appears only when bCreateEmptyPageIfNoResults is true;
        /// otherwise an orientation with no attached pages gives an empty list, never null.
        /// </summary>
        public List<DashboardPage> GetUsablePages(PageOrientation orientation, bool bCreateEmptyPageIfNoResults)
        {
            List<DashboardPage> pagesToUse = GetUsablePages_Internal(orientation);

            if (pagesToUse.Count == 0 && bCreateEmptyPageIfNoResults)
            {
                var defPages = Default.DefaultsHelper.DefaultPage_NoLayoutDefined();
                // DefaultPage_NoLayoutDefined returns a pair: Item2 is used for Portrait and Item1
                // for every other orientation.
                pagesToUse.Add(new DashboardPage() { DashboardPageID = Guid.NewGuid(), Page = orientation == PageOrientation.Portrait ? defPages.Item2 : defPages.Item1, PageID = Guid.NewGuid(), PageSymbol = Drawing.FontAwesomeGlyphs.exclamation_triangle, PageSymbolType = DashboardPage.SymbolType.FontAwesome, SortID = 0 });
            }
            return pagesToUse;
        }

        /// <summary>
        /// Entries whose Page is null are dropped, so entries loaded from JSON, where Page is not
        /// serialised, count as unusable until a Page is attached. OrderBy is stable, so equal
        /// SortIDs keep their stored order.
        /// </summary>
        List<DashboardPage> GetUsablePages_Internal(PageOrientation orientation)
        {
            switch (orientation)
            {
                case PageOrientation.Landscape:
                    {
                        if (DashboardPages_Landscape == null || DashboardPages_Landscape.Count == 0)
                        {
                            return new List<DashboardPage>();
                        }

                        return DashboardPages_Landscape.Where(e => e.Page != null).OrderBy(e => e.SortID).ToList();
                    }
                case PageOrientation.Portrait:
                // Any orientation other than Landscape is served from the portrait list.
                default:
                    {
                        if (DashboardPages_Portrait == null || DashboardPages_Portrait.Count == 0)
                        {
                            return new List<DashboardPage>();
                        }

                        return DashboardPages_Portrait.Where(e => e.Page != null).OrderBy(e => e.SortID).ToList();
                    }
            }
        }

        public Dashboard Clone(bool bCloneLinkedPages = false)
        {
            // Null lists are replaced on this instance itself, so calling Clone can change the
            // source object.
            if (DashboardPages_Landscape == null) { DashboardPages_Landscape = new List<DashboardPage>(); }
            if (DashboardPages_Portrait == null) { DashboardPages_Portrait = new List<DashboardPage>(); }

            string serialisedEntities = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            var clone = Newtonsoft.Json.JsonConvert.DeserializeObject<Dashboard>(serialisedEntities);

            // Source and clone entries are paired by DashboardPageID; the first clone entry with
            // that ID receives a fresh copy of the source Page.
            if (bCloneLinkedPages)
            {
                DashboardPages_Landscape.ForEach(p =>
                {
                    var match = clone.DashboardPages_Landscape.Where(e => e.DashboardPageID == p.DashboardPageID).FirstOrDefault();
                    if (match != null)
                    {
                        // Source pages with no Page attached leave the clone's Page unset.
                        match.Page = p.Page?.Clone();
                    }
                });

                DashboardPages_Portrait.ForEach(p =>
                {
                    var match = clone.DashboardPages_Portrait.Where(e => e.DashboardPageID == p.DashboardPageID).FirstOrDefault();
                    if (match != null)
                    {
                        match.Page = p.Page?.Clone();
                    }
                });
            }

            return clone;
        }

        /// <summary>
        /// Starts from an unlinked clone, so the copy's entries carry PageID values but no attached
        /// Page. PageID is named as a property for RemapIDGuids to skip, and the namespace of
        /// IRenderLayoutHelper is passed as an ignored type name.
        /// </summary>
        public Dashboard CreateCopy()
        {
            Dashboard newDashboard = Clone(false);

            var ignoredObjectTypeNames = new List<string> { typeof(IRenderLayoutHelper).Namespace };
            var ignoredPropertyNames = new List<string> { "PageID" };
            TelemetryEngine.Utils.DuplicationHelper.RemapIDGuids(newDashboard, ignoredObjectTypeNames, ignoredPropertyNames, true);

            return newDashboard;
        }
    }
}
