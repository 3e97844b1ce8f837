using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanteTor.Shared.Models;
using LanteTor.Tests.Host;
using LanteTor.Tests.Service;
using Newtonsoft.Json;
using SyreBex.Enums;
using SyreBex.Helpers;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ButtonMappings;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using Xunit;

namespace LanteTor.Tests.Run
{
    /// <summary>
    /// The launch page from the start (MainActivity in the Android host, against the service
    /// stand-in, which licenses no game).
    /// </summary>
    public class LaunchPageFromTheStartTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public LaunchPageFromTheStartTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task LaunchPage_ShowsGamesDashboardsAndRecording_AsksTheConsoleIP_AndRefusesTheUnlicensedGame()
        {
            // The user's own dashboard, kept by the service.
            var sync = new EditorSyncHelper(new DashboardHelper(_standIn.NewTokenHelper()), null, UOM_Method_Fuel.Litre, UOM_Method_Pressure.Bar, UOM_Method_Speed.KPH, UOM_Method_Temperature.Celcius);
            await sync.Refresh();
            var page = new Page("My page", 960, 640);
            var dashboard = new Dashboard() { DashboardName = "My dashboard" };
            // The dashboard points at the page only by PageID, and the page is sent to the service
            // first.
            dashboard.DashboardPages_Landscape.Add(new DashboardPage() { PageID = page.PageID });
            // Update yields a (success, message) pair; (true, null) is success with no message.
            Assert.Equal((true, null), await sync.Update(new SelectablePage(page, true)));
            Assert.Equal((true, null), await sync.Update(new SelectableDashboard(dashboard, true)));

            using var host = new HostRun();
            string strScreen = host.Run(_standIn.Address, HostRun.SignIn.Concat(new[]
            {
                "tap LAUNCH", "wait 3", "show",
                "tap Sim Racing Game", "wait 1", "tap Assetto Corsa (Playstation)", "wait 1",
                "tap Dashboard Layout", "wait 1", "show", "tap My dashboard", "wait 1",
                "tap Recording Options", "wait 1", "show", "tap Cancel", "wait 1",
                // The console's address: a malformed one is refused, a whole one taken.
                "tap Console IP Address", "wait 1", "tap 1", "tap 2", "tap 7", "tap .", "tap 0", "tap .", "tap 0", "tap \\uf058", "wait 1", "show", "tap OK", "wait 1",
                "tap .", "tap 1", "tap \\uf058", "wait 1", "show",
                "tap Launch", "wait 2", "show", "tap Close", "wait 1", "show",
            }).ToArray());

            // IndexOf finds the first echo, so a repeated command such as "show" or "tap ." gives
            // the slice from its first use to the end of the transcript. If the command never
            // appears, Substring(-1) throws and the test fails there.
            string Step(string strCommand) => strScreen.Substring(strScreen.IndexOf("> " + strCommand));
            // The games, with the licence state and notes of the one chosen, the dashboards (the
            // default and the user's) and the recording options.
            string strLaunch = Step("show");
            // This slice runs to the end of the transcript, so text from later screens can also
            // match.
            Assert.Contains("You do not have a license for this game interface!", strLaunch);
            Assert.Contains("View Telemetry Setup Guide", strLaunch);
            Assert.Contains("Label \"Formula 1 2023\"", Step("tap Sim Racing Game"));
            string strDashboards = Step("tap Dashboard Layout");
            Assert.Contains("Label \"Default\"", strDashboards);
            Assert.Contains("Label \"My dashboard\"", strDashboards);
            Assert.Contains("Label \"Standard\"", Step("tap Recording Options"));
            string strIP = Step("tap Console IP Address");
            Assert.Contains("GetIPAddress", strIP);
            Assert.Contains("The console IP address is not valid", strIP);
            string strEntered = Step("tap .");
            // The first "tap ." belongs to the refused entry, so the slice is cut at "> tap
            // Launch" to require the full address before launching.
            Assert.Contains("Label \"127.0.0.1\"", strEntered.Substring(0, strEntered.IndexOf("> tap Launch")));
            Assert.Contains("Button \"My dashboard\"", strEntered);

            // Launch: the upgrade alert, and the page stays; nothing of the launch is saved.
            string strLaunched = Step("tap Launch");
            Assert.Contains("\"Upgrade Required\"", strLaunched);
            Assert.Contains("Your licence does not include this game.", strLaunched);
            string strAfter = Step("tap Close");
            Assert.DoesNotContain("DashLayoutForm", strAfter);
            // The last "show" comes after Close; "-- page" followed by LaunchPage names the page
            // in view.
            Assert.Contains("-- page\nLaunchPage", strAfter.Substring(strAfter.LastIndexOf("> show")));
            var settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Path.Combine(host.Documents, "lantetor.settings")));
            // A refused launch must leave no game and no dashboard recorded as the last launch.
            Assert.Null(settings.LastLaunch_GameInterface);
            Assert.Null(settings.LastLaunch_DashboardID);
        }
    }

    /// <summary>
    /// The button-map settings from the start, over maps already in the settings.
    /// </summary>
    public class ButtonMapsFromTheStartTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public ButtonMapsFromTheStartTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        /// <summary>
        /// Builds a telemetry-sourced assignment for F1 2023, carrying the given controller flags
        /// and button name.
        /// </summary>
        static ButtonMapAssignment Map(ButtonMapFunctionTypes function, long flags, string strButton) => new ButtonMapAssignment()
        {
            Source = ButtonMapInputSource.Telemetry,
            Function = function,
            RawMappingObject = new ButtonMap_Telemetry() { GameInterface = GameInterfaces.F1_2023, GameName = "Formula 1 2023", ControllerButtonFlags = flags, ButtonName = strButton },
        };

        [Fact]
        public void ButtonMaps_ListsTheMapsInTheSettings_AndDeletesOne()
        {
            using var host = new HostRun();
            // The folder must exist so the settings file can be written before the host first
            // runs.
            Directory.CreateDirectory(host.Documents);
            var seeded = new Settings() { ButtonMaps = new List<ButtonMapAssignment>() { Map(ButtonMapFunctionTypes.NextPage, 0x00100000, "UDP Action 1"), Map(ButtonMapFunctionTypes.PreviousPage, 0x00200000, "UDP Action 2") } };
            File.WriteAllText(Path.Combine(host.Documents, "lantetor.settings"), JsonConvert.SerializeObject(seeded));

            string strScreen = host.Run(_standIn.Address, HostRun.SignIn.Concat(new[]
            {
                "tap SETTINGS", "wait 2", "tap BUTTON MAPS", "wait 2", "show",
                "tap item 1", "tap REMOVE", "wait 1", "show", "tap SAVE", "wait 2", "show",
            }).ToArray());

            // The list as first shown, cut between opening the page and tapping an item, before
            // anything is removed.
            string strList = strScreen.Substring(strScreen.IndexOf("> tap BUTTON MAPS"));
            strList = strList.Substring(0, strList.IndexOf("> tap item 1"));
            Assert.Contains("SettingsPage_ButtonMaps", strList);
            Assert.Contains("Label \"UDP Action 1\"", strList);
            Assert.Contains("Label \"NextPage\"", strList);
            Assert.Contains("Label \"UDP Action 2\"", strList);
            Assert.Contains("Label \"PreviousPage\"", strList);
            // The screen after REMOVE and before SAVE: tapping "item 1" took out the second seeded
            // map, "UDP Action 2".
            string strRemoved = strScreen.Substring(strScreen.IndexOf("> tap REMOVE"));
            strRemoved = strRemoved.Substring(0, strRemoved.IndexOf("> tap SAVE"));
            Assert.Contains("UDP Action 1", strRemoved);
            Assert.DoesNotContain("UDP Action 2", strRemoved);
            // After SAVE the app returns to MoreOptionsPage.
            Assert.Contains("MoreOptionsPage", strScreen.Substring(strScreen.LastIndexOf("> show")));

            var saved = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Path.Combine(host.Documents, "lantetor.settings")));
            // Only the first seeded map survives, with its function and its flags 0x00100000
            // intact through the save.
            var map = Assert.Single(saved.ButtonMaps);
            Assert.Equal(ButtonMapFunctionTypes.NextPage, map.Function);
            Assert.Equal(0x00100000, map.GetMappingAs_Telemetry().ControllerButtonFlags);
        }
    }
}
