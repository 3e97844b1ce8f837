/*
 * Launches a dashboard through LaunchProfile and feeds its F1 23 reader with UDP packets sent over
 * loopback. The first test records a session while the service is set to answer 503 and checks
 * that the session stays in the Android Sqlite store. It then checks that a new processor uploads
 * it from there. The second test captures a wheel button, saves it in the settings, reloads it,
 * and maps later presses to functions. AppScope sets the service address and home folder for each
 * test. The "UDP" collection keeps these tests from running alongside others in that collection.
 */
using LanteTor.Shared.Enums;
using LanteTor.Shared.Helpers;
using LanteTor.Shared.Models;
using LanteTor.Shared.Profiles;
using LanteTor.Shared.Services;
using LanteTor.Tests.Interfaces;
using LanteTor.Tests.Service;
using Newtonsoft.Json.Linq;
using SyreBex.Enums;
using SyreBex.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryInterfaces.ButtonMappings;
using TelemetryProcessing;
using TelemetryRendering.Layouts;
using Xunit;
using Game = LanteTor.Tests.Interfaces.F12023.F12023ReaderTests;

namespace LanteTor.Tests.Shared
{
    /// <summary>
    /// A dashboard launched as the launch page launches it (LaunchProfile), the F1 23 reader fed
    /// over loopback; the test's own licensing lets the reader decode, the stand-in licenses nothing.
    /// </summary>
    [Collection("UDP")]
    public class LaunchTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Bit flags of the BUTN event's button field. They are ORed together to report several
        /// buttons held at once.
        /// </summary>
        const long UdpAction1 = 0x00100000, CrossOrA = 0x1;
        private readonly StandInFixture _standIn;

        public LaunchTests(StandInFixture standIn) { _standIn = standIn; }

        /// <summary>
        /// Fixes every launch option except licensing, dashboard, input helper, processor and sync
        /// options. The button test passes null for the last two.
        /// </summary>
        static LaunchProfile Launch(IInterfaceLicensing licensing, Dashboard dashboard, ITelemetryInputMonitoringHelper input, ITelemetryProcessor processor, SyncOptions syncOptions) =>
            new LaunchProfile(licensing, dashboard, GameInterfaces.F1_2023, false, input, processor, syncOptions, "device-1", "Test Phone",
                UOM_Method_Fuel.Litre, UOM_Method_Pressure.PSI, UOM_Method_Speed.KPH, UOM_Method_Temperature.Celcius, ShiftAlertOptions.All,
                "Player", InterfaceReaderOptions.UDPStream);

        /// <summary>
        /// Keeps only SaveSession posts for this session. The GUID is read from either the
        /// camelCase or the PascalCase key of the posted body.
        /// </summary>
        async Task<List<JToken>> SessionPosts(Guid sessionID)
        {
            return (await _standIn.Received()).Where(e => (string)e["route"] == "/api/v2/Telemetry/SaveSession")
                .Select(e => e["body"]).Where(e => (string)(e["sessionGUID"] ?? e["SessionGUID"]) == sessionID.ToString()).ToList();
        }

        [Fact]
        public async Task Recording_IsQueuedInSqlite_StaysThereOn503_AndIsUploadedFromIt()
        {
            // The app reads the service address and home folder from the environment, and only for
            // the duration of this scope.
            using (new AppScope(_standIn.Address))
            {
                var service = new TestSelvoVanService();
                Assert.True((await service.ValidateCredentials(StandInFixture.User, StandInFixture.Password)).success);
                // The factory takes the signed-in account, so licence and settings come from what
                // the service returned.
                var factory = new TestServiceFactory(service, (await service.GetAccount()).account);

                var editor = factory.GetEditorSyncHelper();
                await editor.Refresh();
                var dashboard = editor.ResolveDashboard(editor.GetDashboards()[0].Dashboard.DashboardID).Dashboard;
                var processor = factory.GetTelemetryProcessor(true);
                var syncStatuses = new List<SyncStatus>();
                // Status events can arrive from the processor's own work, so the list is locked on
                // every access.
                processor.OnStatusUpdated += (s, e) => { lock (syncStatuses) syncStatuses.Add(e.SyncStatus); };
                // Game.Licensed lets the reader decode the packets. The sync options record
                // session history only.
                var profile = Launch(new Game.Licensed(), dashboard, new InputMonitoringHelper_Telemetry(null), processor,
                    factory.GetLicensingHelper().ToSyncOptions(RecordingMethods.SessionHistory, false));
                var storage = new LocalTelemetryStorageInterface(RuntimePlatform.Android);

                // The sync run that attaching starts looks at the store first; once it is done, the
                // session's upload is the only one.
                Assert.True(processor.SyncWithServerTask?.Wait(5000) ?? true);
                // Armed only after the start-up sync has finished, so the 503 lands on this
                // session's upload rather than on that run.
                await _standIn.FailNext(503);
                profile.InterfaceReader.Start();
                Guid sessionID;
                try
                {
                    // The processor must hold lap data before its SessionGUID is read; otherwise
                    // the GUID may belong to no recorded session.
                    UdpGame.Send(Game.Port, Game.Session(1), Game.Participants(1),
                        Game.LapData(0, 10000, 0, 0, 1, 0), Game.LapData(0, 35000, 30000, 0, 1, 1), Game.LapData(0, 70000, 30000, 31000, 1, 2),
                        Game.LapData(92500, 2000, 0, 0, 2, 0));
                    Assert.True(UdpGame.WaitFor(() => processor.Session?.LapData?.Count > 0));
                    sessionID = processor.Session.SessionGUID;
                    // A packet for a second session. The wait below then sees SubmitSession
                    // followed by Idle, which is the first session's upload being answered with
                    // 503.
                    UdpGame.Send(Game.Port, Game.Session(2));

                    // The 503 answers the first upload; the session stays in the store.
                    Assert.True(UdpGame.WaitFor(() => { lock (syncStatuses) return syncStatuses.Contains(SyncStatus.SubmitSession) && processor.GetStatus().SyncStatus == SyncStatus.Idle; }));
                }
                finally
                {
                    // Stopping in finally frees the reader even when a wait fails.
                    profile.InterfaceReader.Stop();
                }
                // Exactly one pending entry: the session whose upload was refused.
                var queued = Assert.Single(await storage.GetPending(0));
                Assert.Equal(sessionID, queued.AsTelemetry_SessionBindingModel().SessionGUID);
                // The refused attempt leaves no SaveSession post for this session in the service's
                // log.
                Assert.Empty(await SessionPosts(sessionID));

                // A new processor (as after a sign-in) sends what the store holds.
                factory.GetTelemetryProcessor(true);
                // Polls, blocking on the count, until the new processor has emptied the store.
                Assert.True(UdpGame.WaitFor(() => storage.PendingCount().Result == 0));
                Assert.Single(await SessionPosts(sessionID));
                factory.Logout();
            }
        }

        [Fact]
        public void ButtonMap_FromAWheelButton_IsSavedLoadedAndReportedWhenPressedAgain()
        {
            // No service address is given; only the temporary home folder is needed, for the
            // settings file.
            using (new AppScope(null))
            {
                var inputs = new List<InputAssignmentHelper_Telemetry.InputState>();
                bool bActive = false;
                // Disposing ends the capture before the captured input is checked.
                using (var assignment = new InputAssignmentHelper_Telemetry())
                {
                    assignment.OnInput += (s, e) => { lock (inputs) inputs.Add(e); };
                    assignment.OnTelemetryActive += (s, e) => bActive = e;
                    Assert.True(assignment.StartCapture(GameInterfaces.F1_2023, false, new Game.Licensed()));

                    // A held as capture starts is the baseline; only the newly pressed button counts.
                    UdpGame.Send(Game.Port, Game.Event("BUTN", (uint)CrossOrA));
                    // Waits until telemetry is active, so the held CrossOrA becomes the baseline
                    // before the next press.
                    Assert.True(UdpGame.WaitFor(() => bActive));
                    // Only UdpAction1 is new in this packet, so exactly one input is expected.
                    UdpGame.Send(Game.Port, Game.Event("BUTN", (uint)(CrossOrA | UdpAction1)));
                    Assert.True(UdpGame.WaitFor(() => { lock (inputs) return inputs.Count == 1; }));
                }
                Assert.Equal(UdpAction1, inputs[0].ControllerButtonFlags);
                Assert.Equal("UDP Action 1", inputs[0].ButtonName);

                var settings = new SettingsService();
                settings.Settings.ButtonMaps = new List<ButtonMapAssignment>()
                {
                    new ButtonMapAssignment() { Source = ButtonMapInputSource.Telemetry, Function = ButtonMapFunctionTypes.NextPage, RawMappingObject = inputs[0] }
                };
                settings.Save();
                // A fresh SettingsService reads the file back. RawMappingObject returns as a
                // JObject, not an InputState, and the input helper below receives it in that form.
                var loaded = Assert.Single(new SettingsService().Settings.ButtonMaps);
                Assert.IsType<JObject>(loaded.RawMappingObject);

                // Null processor and sync options: only the button mapping is exercised here.
                var profile = Launch(new Game.Licensed(), new Dashboard(), new InputMonitoringHelper_Telemetry(new List<ButtonMapAssignment>() { loaded }), null, null);
                var functions = new List<ButtonMapFunctionTypes>();
                // Each UI update records the function the profile resolves from that frame's
                // telemetry.
                profile.InterfaceReader.OnUpdateUI += (s, e) => { lock (functions) functions.Add(profile.GetTelemetryInput(e.Telemetry)); };
                profile.InterfaceReader.Start();
                try
                {
                    // Pressed, held, released, pressed again, then held while another button is pressed.
                    UdpGame.Send(Game.Port, Game.Event("BUTN", (uint)UdpAction1), Game.Event("BUTN", (uint)UdpAction1), Game.Event("BUTN", 0), Game.Event("BUTN", (uint)UdpAction1),
                        Game.Event("BUTN", (uint)(UdpAction1 | CrossOrA)));
                    // Five BUTN events must produce five UI updates.
                    Assert.True(UdpGame.WaitFor(() => { lock (functions) return functions.Count == 5; }));
                }
                finally
                {
                    profile.InterfaceReader.Stop();
                }
                // NextPage fires only on a fresh press. The sequence reads: press gives NextPage,
                // hold gives None, release gives None, press again gives NextPage, and holding
                // while adding CrossOrA gives None.
                Assert.Equal(new[] { ButtonMapFunctionTypes.NextPage, ButtonMapFunctionTypes.None, ButtonMapFunctionTypes.None, ButtonMapFunctionTypes.NextPage, ButtonMapFunctionTypes.None }, functions);
            }
        }
    }
}
