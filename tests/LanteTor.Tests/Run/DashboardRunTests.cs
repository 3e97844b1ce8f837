/*
 * These tests run a launched dashboard inside the hosted app, feeding it F1 23 datagrams over
 * loopback. They check both the host's screen text and the saved canvas image. Each test launches
 * through BehindTheCheck and closes the dashboard in a finally block, which returns the app to its
 * home page for the next test. Tests that change shared settings, such as button maps, the shift
 * alert or event handlers, restore them in finally as well. The UDP collection keeps these tests
 * from running at the same time as other tests that use the game's port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using LanteTor.Services;
using LanteTor.Shared.Enums;
using LanteTor.Shared.Models;
using LanteTor.Shared.Services;
using LanteTor.Tests.Interfaces;
using LanteTor.ViewModels;
using LanteTor.Views;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ButtonMappings;
using Xamarin.Forms;
using Xunit;
using F1 = LanteTor.Tests.Interfaces.F12023.F12023ReaderTests;
using static LanteTor.Tests.Run.AppOnHost;

namespace LanteTor.Tests.Run
{
    /// <summary>
    /// The dashboard launched and run behind the licence check: the app in the host (AppOnHost),
    /// the launch page's steps past its check with the test's own licensing (BehindTheCheck), the
    /// games played over loopback, the screen and the canvas's PNG looked at through the host.
    /// </summary>
    [Collection("UDP")]
    public class DashboardRunTests
    {
        /// <summary>
        /// Resolved once on first use and then shared by every test in this class.
        /// </summary>
        static readonly Lazy<Guid> _dashboard = RunDashboard.Race;

        /// <summary>
        /// F1 23: a session, the cars, a lap of 1:32.500 done, the car at 250 km/h in seventh.
        /// </summary>
        static void PlayF12023() =>
            UdpGame.Send(F1.Port, F1.Session(1), F1.Participants(1), F1.LapData(0, 30000, 0, 0, 1, 0), F1.LapData(92500, 1000, 0, 0, 2, 0), F1.CarStatus(), F1.CarTelemetry(250));

        [Fact]
        public void Launch_FromTheLaunchPage_SavesTheLastLaunch_AndOpensTheChosenDashboard()
        {
            Guid dashboardID = _dashboard.Value;
            OnMain(() => Application.Current.MainPage = new LanteTor.MainPage());
            Do("tap LAUNCH");
            Shows("Button \"Standard\"");
            // Each field opens a popup. Once the choice is tapped, the test waits until the
            // field's button shows the chosen value.
            foreach (var (strField, strChoice) in new[] { ("Sim Racing Game", "Formula 1 2023"), ("Dashboard Layout", "Race") })
            {
                Do("tap " + strField);
                Shows("-- popup");
                Do("tap " + strChoice);
                Shows($"Button \"{strChoice}\"");
            }
            var chosen = OnMain(() => (LaunchPageViewModel)Application.Current.MainPage.BindingContext);
            Assert.False(chosen.SelectedGameInterface.IsLicensed);      // the page's own launch stops here

            var dash = BehindTheCheck.Launch(chosen);
            try
            {
                // A new SettingsService is used rather than App.SettingsSvc, so the check sees
                // what Launch saved.
                var saved = new SettingsService().Settings;
                Assert.Equal(dashboardID, saved.LastLaunch_DashboardID);
                Assert.Equal(GameInterfaces.F1_2023, saved.LastLaunch_GameInterface);
                Assert.Equal(chosen.SelectedRecordingOption.RecordingOption, saved.LastLaunch_RecordingOption);
                Assert.False(saved.LastLaunch_CreateAsRSTXReader);

                string strScreen = Shows("Showing the Menu");
                Assert.Contains("DashLayoutForm", strScreen);
                Assert.Contains("logo_f12023.png", strScreen);
                BehindTheCheck.CloseTips();
                var canvas = RunDashboard.Save();
                // Finding the speed box on the saved canvas shows that the dashboard's first page
                // is the one being drawn.
                Assert.False(RunDashboard.Find(canvas, RunDashboard.SpeedBox).IsEmpty, "the chosen dashboard's first page is drawn");
            }
            finally
            {
                BehindTheCheck.Close(dash);
            }
        }

        [Fact]
        public void Run_F12023_IsListenedFor_ThenDrawsTheSpeedGearAndLapTimeSent()
        {
            var dash = BehindTheCheck.Run(GameInterfaces.F1_2023, _dashboard.Value);
            try
            {
                string strWaiting = Do("show");
                Assert.Contains("Label #lblIPAddress \"127.0.0.1\"", strWaiting);
                Assert.Contains("Waiting for telemetry signal", strWaiting);
                Assert.True(OnMain(() => Xamarin.Essentials.DeviceDisplay.KeepScreenOn), "the reader's port is open: the screen stays on");

                PlayF12023();
                // Waits until the waiting message is gone, which shows the datagrams reached the
                // reader.
                Assert.DoesNotContain("Waiting for telemetry signal", WaitForScreen(e => !e.Contains("Waiting for telemetry signal")));
                var canvas = RunDashboard.Save();
                // Each check also passes back a description, which becomes the failure message.
                Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.SpeedBox, RunDashboard.SpeedText, out string strSpeed), strSpeed);
                Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.GearBox, RunDashboard.GearText, out string strGear), strGear);
                Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.LapBox, RunDashboard.LapText, out string strLap), strLap);
            }
            finally
            {
                BehindTheCheck.Close(dash);
            }
        }

        [Fact]
        public void Run_MalformedDatagram_ShowsTheFormatMessage()
        {
            var dash = BehindTheCheck.Run(GameInterfaces.F1_2023, _dashboard.Value);
            try
            {
                PlayF12023();
                // The size of 10 makes the telemetry datagram malformed after a valid session has
                // been played.
                UdpGame.Send(F1.Port, F1.CarTelemetry(100, size: 10));

                string strScreen = Shows("#lblAlert \"The");
                Assert.Contains("Label #lblAlert \"The telemetry received is not in the format Formula 1 2023 is expected to send.", strScreen);
            }
            finally
            {
                BehindTheCheck.Close(dash);
            }
        }

        /// <summary>
        /// Treats the page as the first one when the speed box is found on the saved canvas.
        /// </summary>
        static bool OnFirstPage() => !RunDashboard.Find(RunDashboard.Save(), RunDashboard.SpeedBox).IsEmpty;

        /// <summary>
        /// A tap on the page goes to the next page (the dashboard's OnPageClicked). A swipe is a
        /// drag, handed to the component under the finger: the page stays (no page change by swipe
        /// is in the app).
        /// </summary>
        [Fact]
        public void Run_ATapGoesToTheNextPage_ASwipeIsADragNotATap()
        {
            var dash = BehindTheCheck.Run(GameInterfaces.F1_2023, _dashboard.Value);
            try
            {
                PlayF12023();
                WaitForScreen(e => !e.Contains("Waiting for telemetry signal"));
                Assert.True(OnFirstPage());

                // A horizontal drag across the screen. The page must not change.
                Do("swipe 1800 600 300 600");
                Assert.True(OnFirstPage());

                // A single touch, which must move the dashboard to another page.
                Do("touch 200 600");
                Assert.False(OnFirstPage());
            }
            finally
            {
                BehindTheCheck.Close(dash);
            }
        }

        [Fact]
        public void Run_WheelButtonMappedToNextPage_ChangesPage()
        {
            const long UdpAction1 = 0x00100000;
            Guid dashboardID = _dashboard.Value;
            var settings = LanteTor.App.SettingsSvc.Settings;
            // Set before Run, because Launch builds its input monitoring from the settings'
            // ButtonMaps.
            settings.ButtonMaps = new List<ButtonMapAssignment>()
            {
                new ButtonMapAssignment()
                {
                    Source = ButtonMapInputSource.Telemetry, Function = ButtonMapFunctionTypes.NextPage,
                    RawMappingObject = new ButtonMap_Telemetry() { GameInterface = GameInterfaces.F1_2023, ControllerButtonFlags = UdpAction1, GameName = "Formula 1 2023", ButtonName = "UDP Action 1" },
                },
            };
            DashLayoutForm dash = null;
            try
            {
                dash = BehindTheCheck.Run(GameInterfaces.F1_2023, dashboardID);
                PlayF12023();
                WaitForScreen(e => !e.Contains("Waiting for telemetry signal"));
                Assert.True(OnFirstPage());

                // Presses the mapped button, then sends flags of 0 to release it.
                UdpGame.Send(F1.Port, F1.Event("BUTN", (uint)UdpAction1), F1.Event("BUTN", 0));
                Do("wait 0.5");
                Assert.False(OnFirstPage());
            }
            finally
            {
                // Cleared even on failure, so later launches have no page mapping.
                settings.ButtonMaps.Clear();
                if (dash != null) BehindTheCheck.Close(dash);
            }
        }

        [Theory]
        [InlineData(ShiftAlertOptions.All, true, true)]
        [InlineData(ShiftAlertOptions.BackgroundOnly, true, false)]
        [InlineData(ShiftAlertOptions.BeepOnly, false, true)]
        public void Run_AtTheShiftPoint_FlashesAndBeeps_AsTheUserSet(ShiftAlertOptions option, bool bFlash, bool bBeep)
        {
            Guid dashboardID = _dashboard.Value;
            var settings = LanteTor.App.SettingsSvc.Settings;
            settings.ShiftAlertOption = option;
            int iBeeps = 0;
            // Counts every sound the audio player reports as played.
            EventHandler<TimeSpan> played = (s, e) => iBeeps++;
            Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Played += played;
            DashLayoutForm dash = null;
            try
            {
                dash = BehindTheCheck.Run(GameInterfaces.F1_2023, dashboardID);
                PlayF12023();       // 11000 RPM of 13000
                WaitForScreen(e => !e.Contains("Waiting for telemetry signal"));
                Assert.True(RunDashboard.Find(RunDashboard.Save(), RunDashboard.Flash).IsEmpty);
                Assert.Equal(0, iBeeps);

                UdpGame.Send(F1.Port, F1.CarTelemetry(250, rpm: 12700));      // past the light at 500 below the top
                Do("wait 0.5");
                // A flash is taken to be a found area more than 2000 pixels wide.
                Assert.Equal(bFlash, RunDashboard.Find(RunDashboard.Save(), RunDashboard.Flash).Width > 2000);
                Assert.Equal(bBeep, iBeeps > 0);
            }
            finally
            {
                Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Played -= played;
                // Puts back the All option and removes the handler, so later tests launch with the
                // defaults.
                settings.ShiftAlertOption = ShiftAlertOptions.All;
                if (dash != null) BehindTheCheck.Close(dash);
            }
        }

        [Fact]
        public void Run_Close_StopsTheReader_AndTheSessionReachesTheServiceThroughTheLocalQueue()
        {
            var dash = BehindTheCheck.Run(GameInterfaces.F1_2023, _dashboard.Value, recording: RecordingMethods.SessionHistory);
            Guid sessionID;
            int iQueued = 0;
            try
            {
                // Three sector datagrams for lap 1, then lap 2 starting with 92500 as the last lap
                // time. This gives the session one completed lap.
                UdpGame.Send(F1.Port, F1.Session(1), F1.Participants(1),
                    F1.LapData(0, 10000, 0, 0, 1, 0), F1.LapData(0, 35000, 30000, 0, 1, 1), F1.LapData(0, 70000, 30000, 31000, 1, 2),
                    F1.LapData(92500, 2000, 0, 0, 2, 0), F1.CarTelemetry(250), F1.CarStatus());
                var processor = ServiceFactory.Factory.GetTelemetryProcessor(false);
                // Keeps the highest pending count reported, which shows that the session was
                // queued at least once.
                processor.OnStatusUpdated += (s, e) => iQueued = Math.Max(iQueued, e.PendingCount);
                Assert.True(UdpGame.WaitFor(() => processor.Session?.LapData?.Count > 0));
                sessionID = processor.Session.SessionGUID;

                // The menu, from the strip at the bottom, and its close (home).
                Do("touch 100 1050");
                Shows("Button #btnClose \"HOME\"");
                Do("tap btnClose");
            }
            catch
            {
                BehindTheCheck.Close(dash);
                throw;
            }
            // After the close, the home page must be the current page.
            Shows("-- page\nMainPage");

            // The game's port is free again: the reader has stopped.
            using (new UdpClient(F1.Port)) { }

            // Some seconds after the last update the session is finished, queued and sent.
            var storage = new LocalTelemetryStorageInterface(RuntimePlatform.Android);
            // The upload can take some seconds, so the test waits up to 30 seconds for the
            // session's GUID to reach the service.
            Assert.True(SpinWait.SpinUntil(() => RunDashboard.SessionsReceived().Contains(sessionID), 30000), "the session is uploaded");
            Assert.True(iQueued > 0, "it was queued first");
            // The local queue must become empty once the session has been sent.
            Assert.True(UdpGame.WaitFor(() => storage.PendingCount().Result == 0), "the queue is emptied once sent");
        }

        [Fact]
        public void EachLaunch_RecordsItsOwnSession()
        {
            var sessions = new List<Guid>();
            // Two launches in one run of the app: the first with laps of 92.5 s and 91.8 s, the next 95.0 s.
            foreach (uint[] laps in new[] { new uint[] { 92500, 91800 }, new uint[] { 95000 } })
            {
                var dash = BehindTheCheck.Run(GameInterfaces.F1_2023, _dashboard.Value, recording: RecordingMethods.SessionHistory);
                try
                {
                    var packets = new List<byte[]> { F1.Session(1), F1.Participants(1) };
                    uint last = 0;
                    // `last` is updated after each lap's datagrams are sent. For laps 92500 and
                    // 91800: lap 1 is sent with 0, lap 2 with 92500, and the closing lap 3 below
                    // is sent with 91800.
                    for (byte lap = 1; lap <= laps.Length; last = laps[lap - 1], lap++)
                        packets.AddRange(new[] { F1.LapData(last, 10000, 0, 0, lap, 0), F1.LapData(last, 35000, 30000, 0, lap, 1), F1.LapData(last, 70000, 30000, 31000, lap, 2) });
                    packets.AddRange(new[] { F1.LapData(last, 2000, 0, 0, (byte)(laps.Length + 1), 0), F1.CarTelemetry(250), F1.CarStatus() });
                    UdpGame.Send(F1.Port, packets.ToArray());
                    var processor = ServiceFactory.Factory.GetTelemetryProcessor(false);
                    // Waits until every finished lap is recorded before reading the session's
                    // GUID.
                    Assert.True(UdpGame.WaitFor(() => processor.Session?.LapData?.Count >= laps.Length));
                    sessions.Add(processor.Session.SessionGUID);
                }
                finally
                {
                    BehindTheCheck.Close(dash);
                }
            }

            // Each reaches the service as a session of its own, with its own laps.
            Assert.NotEqual(sessions[0], sessions[1]);
            // Only the later session is waited for. The earlier one was closed first.
            Assert.True(SpinWait.SpinUntil(() => RunDashboard.SessionsReceived().Contains(sessions[1]), 30000), "the second session is uploaded");
            var received = RunDashboard.SessionBodiesReceived();
            foreach (var (session, strLaps) in new[] { (sessions[0], "92.5 91.8"), (sessions[1], "95.0") })
            {
                // If a session was sent more than once, the last body received for it is the one
                // checked.
                var body = received.Last(e => Guid.Parse((string)e["sessionGUID"]) == session);
                // With the format "0.0#", 92.5 becomes "92.5" and 95 becomes "95.0", which matches
                // the expected strings.
                Assert.Equal(strLaps, string.Join(" ", body["lapData"].Select(e => ((decimal)e["lapTime"]).ToString("0.0#", System.Globalization.CultureInfo.InvariantCulture))));
            }
        }
    }
}
