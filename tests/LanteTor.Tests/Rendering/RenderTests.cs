/*
 * These tests draw a dashboard the way the app does and check the pixels. Each test builds a
 * one-page Dashboard from PageComponents and loads it into a RenderLayoutHelper. A TestCanvas
 * paints it onto a bitmap, and pixel counts over component rectangles are compared. Drive supplies
 * telemetry by playing F1 23 datagrams over loopback to a real reader and returning the last model
 * it reports; that telemetry is passed to UpdateDatasource before a paint. The UDP collection
 * keeps these tests from running alongside the other socket tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using SyreBex.Enums;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryRendering;
using TelemetryRendering.Components.SteeringIndicator;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using LanteTor.Tests.Interfaces;
using Xunit;
using F1 = LanteTor.Tests.Interfaces.F12023.F12023ReaderTests;

namespace LanteTor.Tests.Rendering
{
    /// <summary>
    /// A dashboard drawn as the app draws it: RenderLayoutHelper with a canvas renderer, fed by the
    /// F1 23 reader over loopback.
    /// </summary>
    [Collection("UDP")]
    public class RenderTests
    {
        /// <summary>
        /// The page size and the canvas size are the same. Area places a component's (x, y)
        /// relative to the centre of that canvas.
        /// </summary>
        internal const int W = 960, H = 640;

        /// <summary>
        /// The rectangle a component at (x, y) of size w x h covers on a canvas the page's size.
        /// </summary>
        internal static SKRectI Area(int x, int y, int w, int h) => SKRectI.Create(W / 2 - w / 2 + x, H / 2 - h / 2 + y, w, h);

        /// <summary>
        /// Builds a single landscape page that holds the given components. The page is linked to
        /// its DashboardPage entry by its own PageID.
        /// </summary>
        internal static Dashboard OnePageDashboard(params PageComponent[] components)
        {
            var page = new Page("Test", W, H);
            page.Components.AddRange(components);
            var dashboard = new Dashboard();
            dashboard.DashboardPages_Landscape.Add(new DashboardPage() { PageID = page.PageID, Page = page });
            return dashboard;
        }

        internal static RenderLayoutHelper Load(Dashboard dashboard)
        {
            var helper = new RenderLayoutHelper(W, H, W, H, 1f, DeviceType.Phone);
            helper.LoadDashboard(dashboard, UOM_Method_Fuel.Litre, UOM_Method_Pressure.Bar, UOM_Method_Speed.KPH, UOM_Method_Temperature.Celcius);
            return helper;
        }

        /// <summary>
        /// Plays a session, a lap and the car's telemetry at the given speed; returns the model.
        /// </summary>
        internal static Telemetry Drive(ushort speed, ushort rpm = 11000)
        {
            // Each OnUpdateUI event overwrites this value, so Drive returns whatever the reader
            // reported last.
            Telemetry telemetry = null;
            var reader = InterfaceFactory.NewInterface(GameInterfaces.F1_2023, InterfaceReaderOptions.UDPStream, "Tester", false, new F1.Licensed());
            int iUpdates = 0;
            reader.OnUpdateUI += (s, e) => { telemetry = e.Telemetry; iUpdates++; };
            reader.Start();
            try
            {
                // The session, participants, lap, telemetry and status datagrams are sent
                // together. The wait below needs at least five UI updates before the model is
                // used.
                UdpGame.Send(F1.Port, F1.Session(1), F1.Participants(1), F1.LapData(92500, 1000, 0, 0, 2, 0), F1.CarTelemetry(speed, rpm: rpm), F1.CarStatus());
                Assert.True(UdpGame.WaitFor(() => iUpdates >= 5));
            }
            finally
            {
                // The reader is stopped even when the wait fails, so a failed wait does not leave
                // the reader running.
                reader.Stop();
            }
            return telemetry;
        }

        /// <summary>
        /// Counts as ink only when all three channels are above 180, meaning near-white pixels; a
        /// dark pixel never passes.
        /// </summary>
        static bool Ink(SKColor c) => c.Red > 180 && c.Green > 180 && c.Blue > 180;

        [Fact]
        public void Dashboard_DrawsTheReadersValues()
        {
            var speed = new PageComponent(PageComponentTypes.Text, -200, -150, 300, 120, Anchor.None, new TextParams() { ValueType = TelemetryValueTypes.Speed, FontSize = 60, BackgroundColor = SKColors.Black });
            var throttle = new PageComponent(PageComponentTypes.ValueBar, 200, 0, 64, 400, Anchor.None, new ValueBarParams() { ValueType = TelemetryValueTypes.ThrottlePct, BarColor = SKColors.Lime, TextColor = SKColors.Black });
            var helper = Load(OnePageDashboard(speed, throttle));
            var canvas = new TestCanvas(helper, W, H);

            // The same canvas is painted twice, once after each Drive, so the two bitmaps differ
            // only in the telemetry they were given.
            helper.UpdateDatasource(Drive(250));
            var at250 = canvas.Paint();
            helper.UpdateDatasource(Drive(100));
            var at100 = canvas.Paint();

            // With W 960 and H 640, this rectangle is 130, 110, 300 wide by 120 high: 480 − 150 −
            // 200 = 130 across and 320 − 60 − 150 = 110 down.
            var speedArea = Area(-200, -150, 300, 120);
            Assert.True(TestCanvas.Count(at250, speedArea, Ink) > 50, "the speed is written");
            // Drawing "250" and drawing "100" must light a different number of pixels; if they
            // light the same number, the text is not following the telemetry.
            Assert.NotEqual(TestCanvas.Count(at250, speedArea, Ink), TestCanvas.Count(at100, speedArea, Ink));

            // Throttle 80%: the bar is lit over four fifths of its height.
            var barArea = Area(200, 0, 64, 400);
            // A row counts as lit when any pixel in it is strongly green. The bar's rectangle
            // starts at row 120 and is 400 rows high, so four fifths of it is 320 rows, the middle
            // of the accepted range.
            var litRows = Enumerable.Range(barArea.Top, barArea.Height).Count(y => TestCanvas.Count(at250, SKRectI.Create(barArea.Left, y, barArea.Width, 1), c => c.Green > 150 && c.Red < 120 && c.Blue < 120) > 0);
            Assert.InRange(litRows, 290, 350);
        }

        [Fact]
        public void ANarrowSteeringBar_IsDrawn()
        {
            // 40 wide and 64 high: the caret's padding leaves less than one pixel for each tick.
            var bar = new PageComponent(PageComponentTypes.SteeringIndicator, 0, 0, 40, 64, Anchor.None, new SteeringIndicatorParams() { IndicatorType = SteeringIndicatorType.Bar });
            var canvas = new TestCanvas(Load(OnePageDashboard(bar)), W, H);

            // The paint runs on another task with a 30-second limit, so a paint that never ends
            // fails this test instead of stalling the run.
            Assert.True(Task.Run(() => canvas.Paint()).Wait(TimeSpan.FromSeconds(30)), "the bar is drawn");
        }

        [Fact]
        public void EveryComponentType_Renders_WithAndWithoutTelemetry()
        {
            // Takes every component type except Editor_Toolbar and keeps only those that
            // ComponentFactory can create.
            var components = Enum.GetValues(typeof(PageComponentTypes)).Cast<PageComponentTypes>()
                .Where(t => t != PageComponentTypes.Editor_Toolbar)
                .Select(t => new PageComponent(t, 0, 0, 300, 200, Anchor.None))
                .Where(c => ComponentFactory.CreateComponent(c) != null)
                .ToList();
            // Guards against the filter silently dropping most of the types.
            Assert.True(components.Count > 40);
            var helper = Load(OnePageDashboard(components.ToArray()));
            var canvas = new TestCanvas(helper, W, H);
            var failures = new List<string>();

            // Used in place of DrawLayout. Each component is rendered on its own, and an exception
            // is recorded rather than thrown, so one failing type does not hide the others.
            void RenderEach(TestCanvas c)
            {
                foreach (var component in helper.GetComponents())
                {
                    c.BeginDrawComponent(component.GetRenderParams());
                    try
                    {
                        component.Render(c);
                    }
                    catch (Exception ex)
                    {
                        failures.Add($"{component.ComponentType}: {ex}");
                    }
                    finally
                    {
                        // Ends the component's drawing even after a throw, so the next component
                        // starts from a balanced canvas.
                        c.EndDrawComponent();
                    }
                }
            }

            Assert.Equal(components.Count, helper.GetComponents().Count);
            // Paints first with no telemetry loaded, then again after Drive, so each type renders
            // both without a datasource and with one.
            canvas.Paint(RenderEach);
            helper.UpdateDatasource(Drive(250));
            canvas.Paint(RenderEach);

            Assert.Empty(failures);
        }
    }
}
