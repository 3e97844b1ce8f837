using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanteTor.Tests.Host;
using LanteTor.Tests.Service;
using SkiaSharp;
using TelemetryRendering.Layouts;
using Xunit;
using static LanteTor.Tests.Designer.DesignerRun;

namespace LanteTor.Tests.Designer
{
    /// <summary>
    /// Every component the layout editor's add menu offers, and each data grid template, added in
    /// the Android host and saved to the service stand-in.
    /// </summary>
    public class EditorAddTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public EditorAddTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// The add menu's entries, as it lists them (by name), with the type each makes.
        /// </summary>
        static readonly (string Name, PageComponentTypes Type)[] Menu =
        {
            ("Analog Speedo", PageComponentTypes.AnalogSpeedo), ("Analog Tacho", PageComponentTypes.AnalogTacho),
            ("Brake Bias Indicator", PageComponentTypes.BrakeBiasIndicator), ("Brake Temps", PageComponentTypes.BrakeTemps),
            ("Data Grid", PageComponentTypes.DataGrid), ("Driver Aids", PageComponentTypes.DriverAids), ("Drivetrain", PageComponentTypes.Drivetrain),
            ("F1 Damage MFD", PageComponentTypes.F1_DamageMFD), ("F1 Engine MFD", PageComponentTypes.F1_EngineMFD),
            ("F1 Temperature MFD", PageComponentTypes.F1_TemperatureMFD), ("Fuel Gauge", PageComponentTypes.FuelGauge),
            ("Fuel Level Gauge", PageComponentTypes.FuelLevelGauge), ("Fuel Usage Data Grid", PageComponentTypes.FuelUsageDataGrid),
            ("G-Meter", PageComponentTypes.GMeter), ("Gain/Loss Indicator", PageComponentTypes.GainLossIndicator), ("Image", PageComponentTypes.Image),
            ("Lap Timing", PageComponentTypes.LapTiming), ("Oil Gauge", PageComponentTypes.OilGauge),
            ("Page Background Shift Indicator", PageComponentTypes.PageBackgroundShiftIndicator), ("RPM Indicator", PageComponentTypes.RPMIndicator),
            ("Session Info Bar", PageComponentTypes.SessionInfoBar), ("Session Timing", PageComponentTypes.SessionTiming), ("Shape", PageComponentTypes.Shape),
            ("Shift Indicator", PageComponentTypes.ShiftIndicator), ("Steering Indicator", PageComponentTypes.SteeringIndicator),
            ("Suspension Wear", PageComponentTypes.SuspensionWear), ("Text", PageComponentTypes.Text),
            ("Throttle/Brake/Clutch Gauge", PageComponentTypes.TBCGauge), ("Track Map", PageComponentTypes.TrackMap),
            ("Tyre Temps and Wear", PageComponentTypes.TyreTempsAndWear), ("Value Bar", PageComponentTypes.ValueBar),
            ("Value Indicator", PageComponentTypes.ValueIndicator), ("Water Gauge", PageComponentTypes.WaterGauge),
        };

        /// <summary>
        /// Each template's name as tapped after Data Grid, with the width and height its saved grid
        /// must have; the order matters because the saved grids are compared in this order.
        /// </summary>
        static readonly (string Name, int Width, int Height)[] DataGridTemplates =
        {
            ("Fuel Usage", 240, 640), ("Session Statistics", 280, 340), ("Track Conditions", 360, 180), ("Tyre Pressures", 360, 180), ("Tyre Temperatures", 640, 180),
        };

        /// <summary>
        /// One host run covers the whole menu, so a failure on any entry fails this single test.
        /// </summary>
        [Fact]
        public async Task AddMenu_AddsEachTypeItOffers_AndEachDataGridTemplate_ButImageMakesNothing()
        {
            // The first save captures the empty page, which Png(host, 1) reads back; the add menu
            // is then printed by the only show and cancelled, so Shown(strScreen, 0) is this menu.
            var steps = new List<string>(NewPageInEditor("All Components")) { "save", Bar("Add"), "wait 1", "show", "tap Cancel", "wait 1" };
            // Image is tapped like the others even though it adds no component; the last tap
            // confirms each new component's properties before the next is added.
            foreach (var (strName, _) in Menu.Where(e => e.Type != PageComponentTypes.DataGrid))
                steps.AddRange(new[] { Bar("Add"), "wait 0.5", "tap " + strName, "wait 1.5", "tap \\uf058", "wait 0.5" });
            // Six Data Grids in all: Empty first, then the five templates in table order, all
            // after every other component.
            foreach (string strTemplate in new[] { "Empty" }.Concat(DataGridTemplates.Select(e => e.Name)))
                steps.AddRange(new[] { Bar("Add"), "wait 0.5", "tap Data Grid", "wait 1", "tap " + strTemplate, "wait 1.5", "tap \\uf058", "wait 0.5" });
            // The canvas is captured before the page is saved, so Png(host, 2) is the filled page.
            steps.AddRange(new[] { "save", Bar("Save"), "wait 2" });

            using var host = new HostRun();
            string strScreen = host.Run(_standIn, steps);

            string strMenu = Shown(strScreen, 0);
            // The regex takes each list item's first label; Assert.Equal compares sequences, so
            // all 33 names must appear in exactly Menu's order.
            Assert.Equal(Menu.Select(e => e.Name), System.Text.RegularExpressions.Regex.Matches(strMenu, "item \\d+: StackLayout\\s+Label \"([^\"]+)\"").Select(e => e.Groups[1].Value));

            // Single also fails if the name matches no user page or more than one.
            var page = (await Saved(_standIn)).GetPages().Single(e => e.IsUserPage && e.Name == "All Components").Page;
            // Expected is 31 types in menu order (33 minus Image and Data Grid), followed by 6
            // Data Grids, 37 in all.
            var expected = Menu.Where(e => e.Type != PageComponentTypes.Image && e.Type != PageComponentTypes.DataGrid).Select(e => e.Type)
                .Concat(Enumerable.Repeat(PageComponentTypes.DataGrid, 1 + DataGridTemplates.Length));
            Assert.Equal(expected, page.Components.Select(e => e.ComponentType));
            // Skip(1) drops the Empty grid, whose size is not checked; the remaining five line up
            // with DataGridTemplates.
            var grids = page.Components.Where(e => e.ComponentType == PageComponentTypes.DataGrid).Skip(1);
            Assert.Equal(DataGridTemplates.Select(e => (e.Width, e.Height)), grids.Select(e => (e.Width, e.Height)));

            // The canvas shows them where the empty page was.
            using (SKBitmap empty = Png(host, 1), full = Png(host, 2))
            {
                // One pixel near the top middle must differ between the empty and the filled
                // canvas.
                Assert.NotEqual(empty.GetPixel(1170, 400), full.GetPixel(1170, 400));
            }
        }
    }
}
