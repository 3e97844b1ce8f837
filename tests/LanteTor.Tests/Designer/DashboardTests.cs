/*
 * Drives the host from sign-in through the designer's mode choice to the dashboards and page
 * layouts. It then checks the screens printed at each show and the dashboard the service kept. The
 * second test runs the host again against the same fixture, to see the saved dashboard listed on a
 * fresh start.
 */
using System.Linq;
using System.Threading.Tasks;
using LanteTor.Tests.Host;
using LanteTor.Tests.Service;
using TelemetryRendering.Layouts;
using Xunit;

namespace LanteTor.Tests.Designer
{
    /// <summary>
    /// The designer's start (Edit Dashboard) and its dashboards, from the Launch page in the
    /// Android host, saved to the service stand-in.
    /// </summary>
    public class DashboardTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public DashboardTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// Show 0 is the mode choice and show 1 the dashboards after CONFIGURE. Show 2 is the
        /// small-screen note after DESIGN, and show 3 the page layouts once the note is closed with
        /// OK. btnBack leads back to where Edit Dashboard is tapped a second time.
        /// </summary>
        [Fact]
        public void DesignerMode_LeadsToTheDashboards_OrPastTheSmallScreenNoteToThePages()
        {
            using var host = new HostRun();
            string strScreen = host.Run(_standIn, DesignerRun.ToDesigner, new[]
            {
                "show", "tap CONFIGURE", "wait 3", "show", "tap btnBack", "wait 2",
                "tap Edit Dashboard", "wait 2", "tap DESIGN", "wait 1", "show", "tap OK", "wait 3", "show",
            });

            string strMode = DesignerRun.Shown(strScreen, 0), strDashboards = DesignerRun.Shown(strScreen, 1);
            Assert.Contains("SelectDesignerModePage", strMode);
            Assert.Contains("Button \"DESIGN\"", strMode);
            Assert.Contains("Button \"CONFIGURE\"", strMode);
            // The built-in dashboard is listed, locked.
            Assert.Contains("DashboardSelectionPage", strDashboards);
            // This is matched as exact text, so it depends on the printed tree's line breaks and
            // indentation, and on the lock label following the name.
            Assert.Contains("item 0: StackLayout\n                Label \"Default\"\n                Label \"\\uf023\"", strDashboards);
            Assert.Contains("Small Screen", DesignerRun.Shown(strScreen, 2));
            string strPages = DesignerRun.Shown(strScreen, 3);
            Assert.Contains("PageSelectionPage", strPages);
            Assert.Contains("Label \"Session Timing\"", strPages);
        }

        /// <summary>
        /// Show 0 is the refused blank name and show 1 the page list before creating. Show 2 is the
        /// refusal to edit Default.
        /// </summary>
        [Fact]
        public async Task Dashboards_AreCreatedRenamedDuplicatedDeleted_WithTheirPagesInOrder_AndKeptForTheNextStart()
        {
            using var host = new HostRun();
            string strScreen = host.Run(_standIn, DesignerRun.ToDashboards, new[]
            {
                // A new dashboard with no name is refused; then named, with two landscape pages,
                // the third (Track Map) moved above the second, and a portrait page.
                "tap \\uf055", "wait 2", "type Name  ", "tap btnCreateOrSave", "wait 1", "show", "tap Close", "wait 1",
                "type Name My Dash", "tap Switch:0", "tap Switch:2", "tap item 2 listColumns", "tap \\uf0aa",
                "tap Portrait", "tap Switch:0", "tap All", "wait 1", "show", "tap btnCreateOrSave", "wait 3",
                // Renamed.
                "tap item 1", "tap \\uf044", "wait 2", "type Name Race Dash", "tap btnCreateOrSave", "wait 3",
                // Duplicated, then the first deleted.
                "tap item 1", "tap \\uf0c5", "wait 1", "tap Yes", "wait 3",
                "tap item 1", "tap \\uf2ed", "wait 1", "tap Yes", "wait 3",
                // The built-in one is not edited.
                "tap item 0", "tap \\uf044", "wait 1", "show", "tap OK", "wait 1",
            });

            Assert.Contains("Enter a name for the dashboard.", DesignerRun.Shown(strScreen, 0));
            string strPages = DesignerRun.Shown(strScreen, 1);
            // [^#]+ lets other printed lines sit between the rows while keeping their order: Lap
            // Timing, then the moved Track Map, then Session Timing left off.
            Assert.Matches("Switch \\[on\\]\\s+Label \"Lap Timing\"[^#]+Switch \\[on\\]\\s+Label \"Track Map\"[^#]+Switch \\[off\\]\\s+Label \"Session Timing\"", strPages);
            Assert.Contains("Built-in dashboards cannot be edited.", DesignerRun.Shown(strScreen, 2));

            var saved = await DesignerRun.Saved(_standIn);
            // Single holds only after item 1, the original Race Dash, was deleted, which leaves
            // the copy as the one user dashboard.
            var dashboard = saved.GetDashboards().Single(e => e.IsUserDashboard);
            Assert.Equal("Race Dash (Copy)", dashboard.Name);
            var resolved = saved.ResolveDashboard(dashboard.Dashboard.DashboardID).Dashboard;
            // Ordering by SortID checks the order the move produced, not the order the list
            // happens to be stored in.
            Assert.Equal(new[] { "Lap Timing", "Track Map" }, resolved.DashboardPages_Landscape.OrderBy(e => e.SortID).Select(e => e.Page.PageName));
            Assert.Equal(PageOrientation.Portrait, resolved.DashboardPages_Portrait.Single().Page.PageOrientation);

            // The next start lists it again.
            string strNext = host.Run(_standIn, DesignerRun.ToDashboards, new[] { "show" });
            Assert.Contains("Label \"Race Dash (Copy)\"", DesignerRun.Shown(strNext, 0));
            Assert.DoesNotContain("Label \"Race Dash\"", DesignerRun.Shown(strNext, 0));
        }
    }
}
