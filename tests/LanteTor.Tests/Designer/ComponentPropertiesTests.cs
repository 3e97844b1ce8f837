/*
 * Builds one long script of host steps for a list of component types, runs it once, then checks
 * the printed screens, the canvas PNGs and the page the service kept. For each type the script
 * adds it, opens its properties, saves a PNG, sets X to -200 (plus a choice and a colour where the
 * type has them), shows the properties, confirms and saves a second PNG. The checks rely on that
 * fixed count of "show" and "save" steps per type, so the indexes they read come from the type's
 * position in the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanteTor.Tests.Host;
using LanteTor.Tests.Service;
using Newtonsoft.Json;
using SkiaSharp;
using TelemetryRendering.Layouts;
using Xunit;
using static LanteTor.Tests.Designer.DesignerRun;

namespace LanteTor.Tests.Designer
{
    /// <summary>
    /// Each component type's properties in the layout editor of the Android host: its editor
    /// opens with the common properties (as the short widget beside a type's own editor, or in
    /// full where the type has none), the location is set on the number pad, a choice made on
    /// the action sheet and a colour picked where the type has them; saved, the canvas shows the
    /// change and the service stand-in keeps it. The types are split over two classes so their
    /// runs go side by side.
    /// </summary>
    public abstract class ComponentPropertiesTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Supplies the service address the host runs against and the token helper Saved uses to
        /// read back what was kept.
        /// </summary>
        readonly StandInFixture _standIn;

        protected ComponentPropertiesTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// A type as the add menu names it, its own editor (null: the common one only, opened
        /// from the bar), the action sheet item picked in its first choice and that item's text
        /// (null: none), and whether it has a colour to pick.
        /// </summary>
        protected sealed class Type
        {
            /// <summary>
            /// Name is the exact text the add step taps, so it must match the add menu. When View
            /// is set, the properties open on adding, with a short common widget to expand.
            /// </summary>
            public string Name, View, Choice;
            /// <summary>
            /// Index of the action sheet item tapped for the first choice. It is 1 unless set; the
            /// gauges use 2.
            /// </summary>
            public int Item = 1;
            public bool Colour;
            /// <summary>
            /// Saved components are compared in order with these, so the order of the types is the
            /// order of the page's components.
            /// </summary>
            public PageComponentTypes ComponentType;
        }

        /// <summary>
        /// strPage must be unique among the user's pages the service keeps, because the saved page
        /// is found with Single by that name.
        /// </summary>
        protected async Task EachTypesPropertiesAreEditedAndSaved(string strPage, params Type[] types)
        {
            var steps = new List<string>(NewPageInEditor(strPage));
            foreach (Type type in types)
            {
                // A data grid takes one more tap, on Fuel Usage, after Data Grid. Every other type
                // is added by its name alone.
                if (type.ComponentType == PageComponentTypes.DataGrid)
                    steps.AddRange(new[] { Bar("Add"), "wait 1", "tap Data Grid", "wait 1", "tap Fuel Usage", "wait 2" });
                else
                    steps.AddRange(new[] { Bar("Add"), "wait 1", "tap " + type.Name, "wait 2" });
                // Types without their own view get the common editor from the bar's Edit. The page
                // background shift indicator is left out here, so the steps expect its properties
                // already open after adding.
                if (type.View == null && type.ComponentType != PageComponentTypes.PageBackgroundShiftIndicator)
                    steps.AddRange(new[] { Bar("Edit"), "wait 1", "tap Edit", "wait 2" });
                // The first save of the pair writes the canvas PNG before the edit. For the type
                // at index i it is save 2i+1, e.g. PNG 7 for i = 3.
                steps.Add("save");
                if (type.View != null)
                    steps.AddRange(new[] { "tap CommonParamsWidgetView:0", "wait 0.5" });
                if (type == types[0])
                {
                    // The number pad refuses a number out of its range.
                    steps.AddRange(new[] { "tap NumberButtonView:0", "wait 1", "tap 9", "tap 9", "tap 9", "tap 9", "tap 9", "tap \\uf058", "wait 1", "show", "tap OK", "wait 1",
                        "tap \\uf55a", "tap \\uf55a", "tap \\uf55a", "tap \\uf55a", "tap \\uf55a", "tap -", "tap 2", "tap 0", "tap 0", "tap \\uf058", "wait 1" });
                }
                else
                {
                    steps.AddRange(new[] { "tap NumberButtonView:0", "wait 1", "tap -", "tap 2", "tap 0", "tap 0", "tap \\uf058", "wait 1" });
                }
                // Opens the first choice's action sheet and picks item Item. The shown button's
                // text is later matched against Choice.
                if (type.Choice != null)
                    steps.AddRange(new[] { "tap ActionButtonView:0", "wait 1", $"tap item {type.Item}", "wait 1" });
                // The colour typed under More, #FF00A000, must reappear as 00A000 in the saved
                // component's serialized parameters.
                if (type.Colour)
                    steps.AddRange(new[] { "tap ColorButtonView:0", "wait 1", "tap More", "wait 1", "type Entry:0 #FF00A000", "tap \\uf058", "wait 1" });
                // The show prints the properties checked at Shown(i+1). The confirm closes them,
                // and this save writes the after PNG, number 2i+2.
                steps.AddRange(new[] { "show", "tap \\uf058", "wait 1", "save" });
            }
            steps.AddRange(new[] { Bar("Save"), "wait 2" });

            using var host = new HostRun();
            string strScreen = host.Run(_standIn, steps);

            Assert.Contains("Enter a value between -9999 and 9999.", Shown(strScreen, 0));
            var page = (await Saved(_standIn)).GetPages().Single(e => e.IsUserPage && e.Name == strPage).Page;
            // There is one component per type, in the order added, so a missing or extra add fails
            // here before the per-type checks.
            Assert.Equal(types.Select(e => e.ComponentType), page.Components.Select(e => e.ComponentType));
            for (int i = 0; i < types.Length; i++)
            {
                Type type = types[i];
                string strProperties = Shown(strScreen, i + 1);
                // A type without its own view must show the full CommonParamsView. A type with one
                // shows its own view and the short widget.
                Assert.Contains(type.View ?? "CommonParamsView", strProperties);
                if (type.View != null)
                    Assert.Contains("CommonParamsWidgetView", strProperties);
                Assert.Matches("Label \"X:\"\\s+NumberButtonView\\s+Button \"-200\"", strProperties);
                // Regex.Escape is needed because choices such as "LED (Circle)" hold regex
                // metacharacters.
                if (type.Choice != null)
                    Assert.Matches($"ActionButtonView\\s+Button \"{System.Text.RegularExpressions.Regex.Escape(type.Choice)}\"", strProperties);

                // Saved: the canvas changed and the stand-in keeps the location and the colour.
                using (SKBitmap before = Png(host, 2 * i + 1), after = Png(host, 2 * i + 2))
                {
                    // Three pixel rows are compared across the whole width. One differing pixel on
                    // any row is enough, and the type's name labels the failure.
                    Assert.True(new[] { 120, 540, 700 }.Any(y => Enumerable.Range(0, before.Width).Any(x => before.GetPixel(x, y) != after.GetPixel(x, y))), type.Name);
                }
                Assert.Equal(-200, page.Components[i].X);
                // Case is ignored, so the check passes whichever hex case the serializer writes.
                if (type.Colour)
                    Assert.Contains("00A000", JsonConvert.SerializeObject(page.Components[i].ComponentParams), System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    /// <summary>
    /// Types with their own views come first. The last two have none and are edited from the bar.
    /// </summary>
    public class InstrumentPropertiesTests : ComponentPropertiesTests
    {
        public InstrumentPropertiesTests(StandInFixture standIn) : base(standIn)
        {
        }

        [Fact]
        public Task Instruments_PropertiesAreEditedOnTheSheetPadAndPicker_AndSaved()
        {
            return EachTypesPropertiesAreEditedAndSaved("Instruments",
                new Type { Name = "Analog Speedo", ComponentType = PageComponentTypes.AnalogSpeedo, View = "AnalogSpeedoParamsView", Choice = "HalfCut", Colour = true },
                new Type { Name = "Analog Tacho", ComponentType = PageComponentTypes.AnalogTacho, View = "AnalogTachoParamsView", Choice = "HalfCut", Colour = true },
                new Type { Name = "Fuel Gauge", ComponentType = PageComponentTypes.FuelGauge, View = "GaugeParamsView", Choice = "Silver", Item = 2, Colour = true },
                new Type { Name = "Oil Gauge", ComponentType = PageComponentTypes.OilGauge, View = "GaugeParamsView", Choice = "Silver", Item = 2, Colour = true },
                new Type { Name = "Water Gauge", ComponentType = PageComponentTypes.WaterGauge, View = "GaugeParamsView", Choice = "Silver", Item = 2, Colour = true },
                new Type { Name = "Fuel Level Gauge", ComponentType = PageComponentTypes.FuelLevelGauge, View = "FuelLevelGaugeParamsView", Colour = true },
                new Type { Name = "RPM Indicator", ComponentType = PageComponentTypes.RPMIndicator, View = "RPMIndicatorParamsView", Choice = "Curved", Colour = true },
                new Type { Name = "Shift Indicator", ComponentType = PageComponentTypes.ShiftIndicator, View = "ShiftIndicatorParamsView", Choice = "LED (Circle)", Colour = true },
                new Type { Name = "Steering Indicator", ComponentType = PageComponentTypes.SteeringIndicator, View = "SteeringIndicatorParamsView", Choice = "Bar", Colour = true },
                new Type { Name = "G-Meter", ComponentType = PageComponentTypes.GMeter, View = "GMeterParamsView", Colour = true },
                new Type { Name = "Throttle/Brake/Clutch Gauge", ComponentType = PageComponentTypes.TBCGauge, View = "DriverInputParamsView", Colour = true },
                new Type { Name = "Brake Temps", ComponentType = PageComponentTypes.BrakeTemps, View = "BrakeTempParamsView", Colour = true },
                new Type { Name = "Tyre Temps and Wear", ComponentType = PageComponentTypes.TyreTempsAndWear, View = "TyreTempsAndWearParamsView", Colour = true },
                new Type { Name = "Suspension Wear", ComponentType = PageComponentTypes.SuspensionWear, View = "SuspensionWearParamsView", Colour = true },
                new Type { Name = "Brake Bias Indicator", ComponentType = PageComponentTypes.BrakeBiasIndicator },
                new Type { Name = "Drivetrain", ComponentType = PageComponentTypes.Drivetrain });
        }
    }

    /// <summary>
    /// Panels go on their own page name, so Saved finds this class's page apart from the other
    /// class's.
    /// </summary>
    public class PanelPropertiesTests : ComponentPropertiesTests
    {
        public PanelPropertiesTests(StandInFixture standIn) : base(standIn)
        {
        }

        [Fact]
        public Task Panels_PropertiesAreEditedOnTheSheetPadAndPicker_AndSaved()
        {
            // Data Grid takes the special add path. Page Background Shift Indicator is the one
            // viewless type that skips the bar's Edit.
            return EachTypesPropertiesAreEditedAndSaved("Panels",
                new Type { Name = "Text", ComponentType = PageComponentTypes.Text, View = "TextParamsView", Choice = "Ambient Temp", Colour = true },
                new Type { Name = "Shape", ComponentType = PageComponentTypes.Shape, View = "ShapeParamsView", Choice = "Circle", Colour = true },
                new Type { Name = "Value Bar", ComponentType = PageComponentTypes.ValueBar, View = "ValueBarParamsView", Choice = "Clutch %", Colour = true },
                new Type { Name = "Value Indicator", ComponentType = PageComponentTypes.ValueIndicator, View = "ValueIndicatorParamsView", Choice = "Best Lap: Avg Speed", Colour = true },
                new Type { Name = "Track Map", ComponentType = PageComponentTypes.TrackMap, View = "TrackMapParamsView", Choice = "Follow Player (Fixed)" },
                new Type { Name = "Data Grid", ComponentType = PageComponentTypes.DataGrid, View = "DataGridParamsView", Choice = "50 ms", Colour = true },
                new Type { Name = "Driver Aids", ComponentType = PageComponentTypes.DriverAids, View = "DriverAidsParamsView", Colour = true },
                new Type { Name = "Lap Timing", ComponentType = PageComponentTypes.LapTiming, View = "LapTimingParamsView" },
                new Type { Name = "Session Timing", ComponentType = PageComponentTypes.SessionTiming, View = "SessionTimingParamsView" },
                new Type { Name = "F1 Damage MFD", ComponentType = PageComponentTypes.F1_DamageMFD },
                new Type { Name = "F1 Engine MFD", ComponentType = PageComponentTypes.F1_EngineMFD },
                new Type { Name = "F1 Temperature MFD", ComponentType = PageComponentTypes.F1_TemperatureMFD },
                new Type { Name = "Fuel Usage Data Grid", ComponentType = PageComponentTypes.FuelUsageDataGrid },
                new Type { Name = "Gain/Loss Indicator", ComponentType = PageComponentTypes.GainLossIndicator },
                new Type { Name = "Page Background Shift Indicator", ComponentType = PageComponentTypes.PageBackgroundShiftIndicator },
                new Type { Name = "Session Info Bar", ComponentType = PageComponentTypes.SessionInfoBar });
        }
    }
}
