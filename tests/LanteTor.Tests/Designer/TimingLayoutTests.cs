/*
 * Drives the layout editor to add a Lap Timing and then a Session Timing component to a page named
 * Timing. For each component, it builds column layouts in the component properties. A spare layout
 * is made, then a layout with no columns and one with no name are each refused. A named layout
 * gets its columns edited, the spare is deleted, and the remaining layout is renamed and chosen as
 * the default. The printed screens are checked for the refusal messages and the chosen default.
 * The component parameters saved with the page are then converted to their typed forms and checked
 * for the surviving layout, its columns and its assignment.
 */
using System.Linq;
using System.Threading.Tasks;
using LanteTor.Tests.Host;
using LanteTor.Tests.Service;
using Newtonsoft.Json.Linq;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Components.LapTiming;
using TelemetryRendering.Components.SessionTiming;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using Xunit;
using static LanteTor.Tests.Designer.DesignerRun;

namespace LanteTor.Tests.Designer
{
    /// <summary>
    /// The column layouts of the lap timing and session timing components, made in their
    /// properties in the Android host and saved with the page to the service stand-in.
    /// </summary>
    public class TimingLayoutTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Shared with any other test in this class through IClassFixture.
        /// </summary>
        readonly StandInFixture _standIn;

        public TimingLayoutTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// Both components follow the same script shape, so the five shows alternate between
        /// refusals and default-choice screens.
        /// </summary>
        [Fact]
        public async Task TimingLayouts_AreCreatedEditedAssignedAndDeleted_ButOneWithoutANameOrColumnsIsRefused()
        {
            using var host = new HostRun();
            // The editor steps are appended to the shared page-creation steps in one command list.
            string strScreen = host.Run(_standIn, NewPageInEditor("Timing"), new[]
            {
                Bar("Add"), "wait 1", "tap Lap Timing", "wait 2",
                // A layout left with no columns is refused; with one it is kept.
                "tap \\uf055", "wait 2", "type Entry:0 Spare", "tap \\uf2ed", "wait 1", "tap OK", "wait 1", "tap \\uf2ed", "wait 1", "tap OK", "wait 1",
                "tap \\uf058", "wait 1", "show", "tap OK", "wait 1", "tap \\uf055", "wait 1", "tap Lap", "wait 1", "tap \\uf058", "wait 1",
                // A layout with no name is refused; named, a column added, one deleted, one moved up.
                "tap \\uf055", "wait 2", "type Entry:0 ", "tap \\uf058", "wait 1", "show", "tap OK", "wait 1",
                "type Entry:0 Sectors", "tap \\uf055", "wait 1", "tap Sector 1", "wait 1", "tap \\uf2ed", "wait 1", "tap OK", "wait 1",
                "tap item 1 listColumns", "tap \\uf0aa", "tap \\uf058", "wait 1",
                // The first deleted, the other renamed and assigned to running sessions by default.
                "tap \\uf2ed", "wait 1", "tap OK", "wait 1", "tap \\uf044", "wait 2", "type Entry:0 Sector Times", "tap \\uf058", "wait 1",
                "tap Use Default", "wait 1", "tap Sector Times", "wait 1", "show", "tap \\uf058", "wait 1",

                Bar("Add"), "wait 1", "tap Session Timing", "wait 2",
                "tap \\uf055", "wait 2", "type Entry:0 Spare", "tap \\uf058", "wait 1",
                "tap \\uf055", "wait 2", "type Entry:0 ", "tap \\uf058", "wait 1", "show", "tap OK", "wait 1",
                "type Entry:0 Gaps", "tap \\uf2ed", "wait 1", "tap OK", "wait 1", "tap \\uf055", "wait 1", "tap Car", "wait 1", "tap \\uf058", "wait 1",
                "tap \\uf2ed", "wait 1", "tap OK", "wait 1", "tap \\uf044", "wait 2", "type Entry:0 Gap Board", "tap \\uf058", "wait 1",
                "tap Use Default", "wait 1", "tap Gap Board", "wait 1", "show", "tap \\uf058", "wait 1",
                Bar("Save"), "wait 2",
            });

            // Shows are numbered in script order: 0 and 1 are the lap timing refusals, 2 its
            // default choice, 3 the session timing name refusal, 4 its default choice.
            Assert.Contains("Add at least one column.", Shown(strScreen, 0));
            Assert.Contains("Enter a name for the layout.", Shown(strScreen, 1));
            // \s+ lets the label and button sit on separate printed lines.
            Assert.Matches("Label \"Default:\"\\s+Button \"Sector Times\"", Shown(strScreen, 2));
            Assert.Contains("Enter a name for the layout.", Shown(strScreen, 3));
            Assert.Matches("Label \"Default:\"\\s+Button \"Gap Board\"", Shown(strScreen, 4));

            var page = (await Saved(_standIn)).GetPages().Single(e => e.IsUserPage && e.Name == "Timing").Page;
            // ComponentParams is round-tripped through Json.NET into LapTimingParams so its typed
            // layouts and assignments can be read.
            var lapTiming = JToken.FromObject(page.Components.Single(e => e.ComponentType == PageComponentTypes.LapTiming).ComponentParams).ToObject<LapTimingParams>();
            // Single: the spare layout was deleted, so exactly one layout must remain.
            var lapLayout = lapTiming.Layouts.Values.Single();
            Assert.Equal("Sector Times", lapLayout.LayoutName);
            // The whole column list is compared in order, so both the surviving columns and the
            // effect of the move up are checked.
            Assert.Equal(new[] { LapTimingColumnType.S1Time_Full, LapTimingColumnType.LapTime }, lapLayout.Columns.Select(e => e.ColumnType));
            // The layout picked with Use Default must be the one stored under
            // SessionTypes.Default.
            Assert.Equal(lapLayout.LapTimingLayoutID, lapTiming.Layout_Racing[SessionTypes.Default]);

            var sessionTiming = JToken.FromObject(page.Components.Single(e => e.ComponentType == PageComponentTypes.SessionTiming).ComponentParams).ToObject<SessionTimingParams>();
            var sessionLayout = sessionTiming.Layouts.Values.Single();
            Assert.Equal("Gap Board", sessionLayout.LayoutName);
            // Only the first and last columns are checked here, not the full list.
            Assert.Equal(SessionTimingColumnType.CarRaceNumber, sessionLayout.Columns.First().ColumnType);
            Assert.Equal(SessionTimingColumnType.CarName, sessionLayout.Columns.Last().ColumnType);
            Assert.Equal(sessionLayout.SessionTimingLayoutID, sessionTiming.Layout_Racing[SessionTypes.Default]);
        }
    }
}
