using System.Linq;
using System.Reflection;
using LanteTor.Shared.Helpers;
using LanteTor.Shared.Services;
using LanteTor.Tests.Interfaces;
using LanteTor.Views;
using Rg.Plugins.Popup.Services;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ButtonMappings;
using Xamarin.Forms;
using Xunit;
using F1 = LanteTor.Tests.Interfaces.F12023.F12023ReaderTests;
using static LanteTor.Tests.Run.AppOnHost;

namespace LanteTor.Tests.Run
{
    /// <summary>
    /// A button map made as the user makes it: the settings' button maps, CreateButtonMapPage
    /// capturing a wheel button from F1 23 datagrams, confirmed and saved. The page's capture
    /// hands the reader the app's licensing, which licenses no game here: the capture hears
    /// nothing until it is started again with the test's own licensing, where the page hands in
    /// the app's (btnCapture_Clicked).
    /// </summary>
    [Collection("UDP")]
    public class ButtonMapRunTests
    {
        const uint CrossOrA = 0x1, UdpAction1 = 0x00100000;

        [Fact]
        public void CreateButtonMap_CapturesAWheelButtonFromF12023_AndTheListShowsIt()
        {
            Ensure();
            LanteTor.App.SettingsSvc.Settings.ButtonMaps.Clear();
            OnMain(() => Application.Current.MainPage = new LanteTor.MainPage());
            Do("tap SETTINGS");
            Shows("#btnButtonMaps");
            Do("tap btnButtonMaps");
            Shows("#btnAddButtonMap");
            Do("tap btnAddButtonMap");
            Shows("Create new button mapping");
            Do("tap and a supported racing sim interface");
            Shows("Formula 1 2023");
            Do("tap Formula 1 2023");
            WaitForScreen(e => e.Contains("Button \"Formula 1 2023\"") && !e.Contains("RGActionPage"));

            try
            {
                // The page's own capture, with the app's licensing: the game's datagrams are refused.
                Do("tap CAPTURE");
                UdpGame.Send(F1.Port, F1.Event("BUTN", CrossOrA), F1.Event("BUTN", CrossOrA | UdpAction1));
                Do("wait 1");
                string strRefused = Do("show");
                Assert.Contains("Label #lblState \"Waiting for telemetry...\"", strRefused);
                Assert.DoesNotContain("UDP Action 1", strRefused);

                // Behind the check: the page's capture started again with the test's licensing.
                var page = OnMain(() => PopupNavigation.Instance.PopupStack.OfType<CreateButtonMapPage>().Single());
                var helper = (InputAssignmentHelper_Telemetry)typeof(CreateButtonMapPage).GetField("_helper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
                Assert.True(OnMain(() => helper.StartCapture(GameInterfaces.F1_2023, false, new BehindTheCheck.Licensed())));

                // A held as the capture starts is the baseline; the button pressed with it is the one.
                UdpGame.Send(F1.Port, F1.Event("BUTN", CrossOrA));
                Shows("Waiting for a button press");
                UdpGame.Send(F1.Port, F1.Event("BUTN", CrossOrA | UdpAction1));
                Shows("Label #lblButtonName \"UDP Action 1\"");
            }
            catch
            {
                Do("tap btnClose");     // the page closes and its capture stops
                throw;
            }

            Do("tap CONFIRM");
            string strList = WaitForScreen(e => !e.Contains("Create new button mapping") && e.Contains("UDP Action 1"));
            Assert.Contains("Label \"Formula 1 2023\"", strList);
            Assert.Contains("Label \"UDP Action 1\"", strList);
            Assert.Contains("Label \"NextPage\"", strList);

            Do("tap btnSave");
            var saved = new SettingsService().Settings.ButtonMaps.Single();
            Assert.Equal(ButtonMapFunctionTypes.NextPage, saved.Function);
            Assert.Equal(GameInterfaces.F1_2023, saved.GetMappingAs_Telemetry().GameInterface);
            Assert.Equal((long)UdpAction1, saved.GetMappingAs_Telemetry().ControllerButtonFlags);
            LanteTor.App.SettingsSvc.Settings.ButtonMaps.Clear();
        }
    }
}
