/*
 * Renders the built-in dashboard pages on a TestCanvas. Records a track map by driving F1 22 laps
 * through a real reader and layout. Saves, lists, resolves and deletes a user's dashboard and page
 * through EditorSyncHelper against StandInFixture's service on loopback. W, H, Load,
 * OnePageDashboard and Area are used unqualified through the static using of RenderTests.
 * DriveLaps sends each datagram, waits for its UI update, then passes the latest Telemetry to
 * RenderLayoutHelper.UpdateDatasource.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using SyreBex.Enums;
using SyreBex.Helpers;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryInterfaces.Helpers;
using TelemetryRendering;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.Layouts.Default;
using LanteTor.Tests.Interfaces;
using LanteTor.Tests.Service;
using Xunit;
using static LanteTor.Tests.Rendering.RenderTests;

namespace LanteTor.Tests.Rendering
{
    /// <summary>
    /// The built-in layouts and resources, track maps recorded from laps, and the user's dashboards
    /// kept by the service (the stand-in on loopback).
    /// </summary>
    [Collection("UDP")]
    public class DefaultsAndSyncTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public DefaultsAndSyncTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// Any pixel other than the 0x333333 background counts as drawn.
        /// </summary>
        static bool Drawn(SKColor c) => c != new SKColor(0x33, 0x33, 0x33);

        [Fact]
        public void DefaultDashboard_LoadsItsSixPages_AndEachRenders()
        {
            var dashboard = new DefaultsHelper().DefaultDashboard;
            Assert.Equal(Guid.Empty, dashboard.DashboardID);

            // Portrait swaps the width and height.
            foreach (var (pages, width, height) in new[] { (dashboard.DashboardPages_Landscape, W, H), (dashboard.DashboardPages_Portrait, H, W) })
            {
                // Three pages per orientation, six in all.
                Assert.Equal(3, pages.Count);
                foreach (var dashboardPage in pages)
                {
                    var helper = new RenderLayoutHelper(width, height, width, height, 1f, DeviceType.Phone);
                    // Each page is loaded alone, into both orientations, so the helper holds just
                    // that page's component.
                    helper.LoadDashboard(new Dashboard() { DashboardPages_Landscape = { dashboardPage }, DashboardPages_Portrait = { dashboardPage } }, UOM_Method_Fuel.Litre, UOM_Method_Pressure.Bar, UOM_Method_Speed.KPH, UOM_Method_Temperature.Celcius);
                    var component = Assert.Single(helper.GetComponents());
                    // The page name without spaces contains the component type; "Track Map"
                    // becomes "TrackMap".
                    Assert.Contains(component.ComponentType.ToString(), dashboardPage.Page.PageName.Replace(" ", ""));

                    var picture = new TestCanvas(helper, width, height).Paint();
                    // More than 1000 drawn pixels count as rendered. The page name is the failure
                    // message.
                    Assert.True(TestCanvas.Count(picture, SKRectI.Create(0, 0, width, height), Drawn) > 1000, dashboardPage.Page.PageName);
                }
            }
        }

        [Fact]
        public void EnumPicker_ShowsTheEnglishName()
        {
            var item = new SelectableEnum<PageComponentTypes>(PageComponentTypes.TrackMap);

            Assert.True(item.IsLocalisable);
            Assert.Equal("Track Map", item.ToString());
        }

        /// <summary>
        /// An F1 22 packet: the 24-byte header (player car 0), then the body; the rest zero.
        /// </summary>
        internal static byte[] F122(byte id, int size, Action<BinaryWriter> body)
        {
            // The stream is fixed to size bytes, so unwritten bytes stay zero and ToArray always
            // returns size bytes. Writing past size throws.
            var ms = new MemoryStream(new byte[size]);
            var w = new BinaryWriter(ms);
            // With the next line: 6 + 18 = 24 header bytes.
            w.Write((ushort)2022); w.Write((byte)1); w.Write((byte)5); w.Write((byte)1); w.Write(id);
            w.Write(9UL); w.Write(10f); w.Write(100u); w.Write((byte)0); w.Write((byte)255);
            body(w);
            return ms.ToArray();
        }

        /// <summary>
        /// Drives round a 1000 m circle at Silverstone, one lap data and one motion packet every 5 m,
        /// handing each update to the layout as the dashboard page does.
        /// </summary>
        static void DriveLaps(RenderLayoutHelper helper, int iLaps)
        {
            var reader = InterfaceFactory.NewInterface(GameInterfaces.F1_2022, InterfaceReaderOptions.None, "Tester", false, new Interfaces.F12023.F12023ReaderTests.Licensed());
            Telemetry telemetry = null;
            int iUpdates = 0;
            reader.OnUpdateUI += (s, e) => { telemetry = e.Telemetry; iUpdates++; };
            reader.Start();
            try
            {
                void Play(byte[] datagram)
                {
                    // Each datagram must raise one more update before the layout sees the latest
                    // Telemetry.
                    int iExpected = iUpdates + 1;
                    UdpGame.Send(20777, datagram);
                    Assert.True(UdpGame.WaitFor(() => iUpdates >= iExpected));
                    helper.UpdateDatasource(telemetry);
                }

                Play(F122(1, 632, w => { w.Write((byte)0); w.Write((sbyte)30); w.Write((sbyte)20); w.Write((byte)5); w.Write((ushort)1000); w.Write((byte)10); w.Write((sbyte)7); }));
                for (int iLap = 1; iLap <= iLaps; iLap++)
                {
                    // 200 steps per lap. Each step sends two datagrams, so one lap is 400 updates.
                    for (int iMetre = 0; iMetre < 1000; iMetre += 5)
                    {
                        // 60 ms per metre, plus 1 so the time is never zero; at 500 m the lap time
                        // is 30001 ms.
                        uint lapMs = (uint)(iMetre * 60 + 1);
                        Play(F122(2, 972, w =>
                        {
                            // The last lap time is 0 on lap 1 and 60000 after it. The lap distance
                            // runs 0–995, and the total distance adds 1000 per lap.
                            w.Write(iLap == 1 ? 0u : 60000u); w.Write(lapMs); w.Write((ushort)0); w.Write((ushort)0); w.Write((float)iMetre); w.Write((float)(iLap * 1000 + iMetre)); w.Write(0f);
                            w.Write(new byte[] { 1, (byte)iLap, 0, 0, 0, 0, 0, 0, 0, 0, 1, 4, 2 });
                        }));
                        double angle = iMetre / 1000.0 * 2 * Math.PI;
                        // A circle of radius 160 is 2π × 160 ≈ 1005 m round, close to the 1000 m
                        // track.
                        Play(F122(0, 1464, w => { w.Write((float)(160 * Math.Cos(angle))); w.Write(0f); w.Write((float)(160 * Math.Sin(angle))); }));
                    }
                }
            }
            finally
            {
                reader.Stop();
            }
        }

        [Fact]
        public void TrackMap_IsRecordedFromALap_SavedLoadedNextSession_DrawnAndToggled()
        {
            // Deleted first, so the map can only come from laps this test drives.
            var mapFile = Utils.ResolveTrackMapReference(GameInterfaces.F1_2022, new Track() { TrackName = "Silverstone" }).AsTrackMapLocalFilePath();
            if (File.Exists(mapFile)) File.Delete(mapFile);
            try
            {
                var map = new PageComponent(PageComponentTypes.TrackMap, 0, 0, 400, 400, Anchor.None, new TrackMapParams());
                DriveLaps(Load(OnePageDashboard(map)), 2);
                // The file may be written after DriveLaps returns, so the test polls for it.
                Assert.True(UdpGame.WaitFor(() => File.Exists(mapFile)), "the recorded map is saved");

                // The next session at the track: a new dashboard loads the saved map and draws it.
                var helper = Load(OnePageDashboard(new PageComponent(PageComponentTypes.TrackMap, 0, 0, 400, 400, Anchor.None, new TrackMapParams())));
                // Zero laps sends only the session packet, which is enough to name the track and
                // load the saved map.
                DriveLaps(helper, 0);
                var canvas = new TestCanvas(helper, W, H);
                var area = Area(0, 0, 400, 400);
                // More than 500 white pixels in the 400×400 area count as a drawn map.
                Assert.True(TestCanvas.Count(canvas.Paint(), area, c => c == SKColors.White) > 500, "the map is drawn");

                // Its mode toggle, bottom right, is shown once there is a map.
                Assert.True(helper.HandleClick(area.Right - 40, area.Bottom - 40, false));
                // One click is expected to switch the map to TrackPlayer_NoOrientation.
                Assert.Equal(TelemetryRendering.Components.TrackMapping.TrackMapViewMode.TrackPlayer_NoOrientation, ((TrackMapParams)helper.GetComponents()[0].GetProperties().ComponentParams).MapViewMode);
            }
            finally
            {
                // Removed again, so the next run starts with no saved map.
                if (File.Exists(mapFile)) File.Delete(mapFile);
            }
        }

        [Fact]
        public async Task UsersDashboardAndPage_AreSaved_Listed_Resolved_AndDeleted()
        {
            var sync = new EditorSyncHelper(new DashboardHelper(_standIn.NewTokenHelper()), null, UOM_Method_Fuel.Litre, UOM_Method_Pressure.Bar, UOM_Method_Speed.KPH, UOM_Method_Temperature.Celcius);
            await sync.Refresh();
            Assert.True(sync.ResolvedFromServer);
            // The count before saving, so exactly one user dashboard is expected to be added.
            int iBuiltInDashboards = sync.GetDashboards().Count;

            var page = new Page("My page", W, H);
            var dashboard = new Dashboard() { DashboardName = "My dashboard" };
            dashboard.DashboardPages_Landscape.Add(new DashboardPage() { PageID = page.PageID });
            // The page is saved before the dashboard that refers to it by PageID.
            Assert.Equal((true, null), await sync.Update(new SelectablePage(page, true)));
            Assert.Equal((true, null), await sync.Update(new SelectableDashboard(dashboard, true)));

            // A second helper refreshes from the service, so what it lists came from the server,
            // not from sync's memory.
            var again = new EditorSyncHelper(new DashboardHelper(_standIn.NewTokenHelper()), null, UOM_Method_Fuel.Litre, UOM_Method_Pressure.Bar, UOM_Method_Speed.KPH, UOM_Method_Temperature.Celcius);
            await again.Refresh();
            Assert.Equal(iBuiltInDashboards + 1, again.GetDashboards().Count);
            var resolved = again.ResolveDashboard(dashboard.DashboardID);
            Assert.Equal("My page", resolved.Dashboard.DashboardPages_Landscape.Single().Page.PageName);

            // The dashboard is deleted before the page it uses.
            Assert.Equal((true, null), await again.Delete(again.GetDashboards().Single(d => d.IsUserDashboard)));
            Assert.Equal((true, null), await again.Delete(again.GetPages().Single(p => p.IsUserPage)));
            // The first helper refreshes, so it sees the deletions from the server too.
            await sync.Refresh();
            Assert.DoesNotContain(sync.GetDashboards(), d => d.IsUserDashboard);
            Assert.DoesNotContain(sync.GetPages(), p => p.IsUserPage);
        }

        [Fact]
        public async Task RefusedSignIn_ReportsTheHelpersErrors()
        {
            // The token helper is given a wrong password, so sign-in is refused.
            var sync = new EditorSyncHelper(new DashboardHelper(_standIn.NewTokenHelper("wrong-password")), null, UOM_Method_Fuel.Litre, UOM_Method_Pressure.Bar, UOM_Method_Speed.KPH, UOM_Method_Temperature.Celcius);

            await sync.Refresh();
            var saved = await sync.Update(new SelectableDashboard(new Dashboard() { DashboardName = "Mine" }, true));

            Assert.False(sync.ResolvedFromServer);
            Assert.Equal("The dashboards could not be downloaded.", sync.LastErrorMessage);
            // The list still holds dashboards even though the download failed.
            Assert.NotEmpty(sync.GetDashboards());
            Assert.Equal((false, "Failed to update dashboard Mine"), saved);
        }
    }
}
