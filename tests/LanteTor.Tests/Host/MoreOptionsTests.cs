/*
 * Signs in, then walks the settings menu: it opens network diagnostics, then changes the speed
 * unit and the shift alert in user preferences and saves. Afterwards it reopens the preferences
 * page and captures it. Each saved choice is then checked where it lands: the shift alert in the
 * local settings file, the speed unit in the account the service returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanteTor.Shared.Enums;
using LanteTor.Shared.Models;
using LanteTor.Tests.Service;
using Newtonsoft.Json;
using SyreBex.Enums;
using SyreBex.Helpers;
using Xunit;

namespace LanteTor.Tests.Host
{
    /// <summary>
    /// The settings menu: network diagnostics and the user preferences.
    /// </summary>
    public class MoreOptionsTests : IClassFixture<StandInFixture>
    {
        readonly StandInFixture _standIn;

        public MoreOptionsTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public async Task Settings_ShowNetworkDiagnostics_AndSaveUserPreferencesToTheServiceAndLocally()
        {
            using var host = new HostRun();
            // Each option button opens a picker page (RGActionPage) before the choice is tapped.
            // Reopening USER PREFERENCES after SAVE and waiting for mph shows the change outlasted
            // the save, and show captures that page for the checks below.
            string strScreen = host.Run(_standIn.Address, HostRun.SignIn.Concat(new[]
            {
                "tap SETTINGS", "wait 10 MoreOptionsPage", "tap DIAGNOSTICS", "wait 10 Network Diagnostics", "tap Ok",
                "tap USER PREFERENCES", "wait 10 km/h", "tap km/h", "wait 10 RGActionPage", "tap mph", "wait 10 mph",
                "tap All", "wait 10 RGActionPage", "tap Beep Only", "wait 10 Beep Only", "tap SAVE", "wait 10 MoreOptionsPage",
                "tap USER PREFERENCES", "wait 10 mph", "show",
            }).ToArray());

            Assert.Contains("BoundClient IP: 127.0.0.1", HostRun.After(strScreen, "tap DIAGNOSTICS", "tap Ok"));
            string strPrefs = HostRun.After(strScreen, "show");
            Assert.Contains(HostRun.Page("SettingsPage_UserPrefs"), strPrefs);
            Assert.Contains("Button \"mph\"", strPrefs);
            Assert.Contains("Button \"Beep Only\"", strPrefs);

            var local = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Path.Combine(host.Documents, "lantetor.settings")));
            Assert.Equal(ShiftAlertOptions.BeepOnly, local.ShiftAlertOption);
            var account = await new UserAccountHelper(_standIn.NewTokenHelper()).GetAccount();
            Assert.Equal(UOM_Method_Speed.MPH, account.ResponseData.Settings.UOM_Speed);
        }
    }
}
