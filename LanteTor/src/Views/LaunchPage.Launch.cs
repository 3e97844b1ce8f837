/*
 * Checks the launch selections made on this page and, if they pass, replaces the app's main page
 * with a running dashboard. A click runs four checks in order: licensing, the console IP address,
 * the Windows-version flag and the relay-reader notice. Each of the first three can show an alert
 * and return before anything is saved. After that the handler stores the last-launch choices,
 * builds sync options, resolves the dashboard and wraps everything in a launch profile that feeds
 * a new dashboard form. Hooks on that form handle closing and alerts. A queue of tip popups is
 * started last, and any exception is only logged.
 */
using SelroLix.Shared.Logging;
using LanteTor.Shared;
using LanteTor.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using LanteTor.Shared.Models;
using System.Linq;
using SelroLix.Shared;
using LanteTor.Shared.Enums;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using LanteTor.Shared.Helpers;
using SyreBex.Sync;
using LanteTor.Shared.Profiles;
using System.Net;
using TelemetryRendering.Editor;
using TelemetryProcessing;
using Application = Xamarin.Forms.Application;

namespace LanteTor.Views
{
    public partial class LaunchPage : ContentPage
    {
        /// <summary>
        /// Assigned to the dashboard form's ShowAlertHook below, so the form can raise alerts
        /// against this page; the returned Task ends when the alert call ends, and the alert's
        /// result is dropped.
        /// </summary>
        private Task ShowAlert(string header, string message, string buttonText)
        {
            // The lambda runs on a thread-pool thread, so the popup call is started without the
            // caller's synchronization context.
            return Task.Run(async () => 
            {
                return await PopupManager.ShowAlert(this,
                    header, message, buttonText);
            });
        }

        /// <summary>
        /// Because this handler is async void, an exception that escaped would not reach the
        /// caller; the outer try/catch logs every failure instead.
        /// </summary>
        private async void btnLaunch_Clicked(object sender, EventArgs e)
        {
            try
            {
                // All three selections must be present; if any is missing the click does nothing
                // and shows no message.
                if (_viewModel.SelectedGameInterface != null &&
                    _viewModel.SelectedDashboard != null &&
                    _viewModel.SelectedRecordingOption != null)
                {
                    // Check licensing
                    if (!_viewModel.SelectedGameInterface.IsLicensed)
                    {
                        // An unlicensed interface stops here, before any setting is saved or any
                        // object is built.
                        await PopupManager.ShowAlert(this,
                            Shared.Strings.Licensing_Title_UpgradeRequired,
                            Shared.Strings.Licensing_NotLicensedForInterface,
                            Shared.Strings.Message_Button_Close);
                        return;
                    }

                    // Check required settings
                    if (_viewModel.SelectedGameInterface.RequiresConsoleIPAddress)
                    {
                        // Null and empty both count as missing; a whitespace-only string passes
                        // this check and is rejected by the parse below.
                        if (string.IsNullOrEmpty(_viewModel.ConsoleIPAddress))
                        {
                            await PopupManager.ShowAlert(this,
                                 Shared.Strings.Launch_Warning_Title_ConsoleIPRequired,
                                 Shared.Strings.Launch_Warning_Description_ConsoleIPRequired,
                                 Shared.Strings.Message_Button_Close);
                            return;
                        }

                        try
                        {
                            // Used only as a validity check: the parsed value is discarded and the
                            // string is kept as typed. Input such as "abc" throws, and the
                            // exception's message is inserted into the alert text.
                            IPAddress.Parse(_viewModel.ConsoleIPAddress);
                        }
                        catch (Exception ex)
                        {
                            await PopupManager.ShowAlert(this,
                                Shared.Strings.Launch_Warning_Title_ConsoleIPRequired,
                                string.Format(Shared.Strings.Launch_Warning_Description_ConsoleIPInvalid, ex.Message),
                                Shared.Strings.Message_Button_Close);
                            return;
                        }
                    }

                    // See if we require a particular version of windows 10
                    if (_viewModel.SelectedGameInterface.RequireWindowsVersion)
                    {
                        // The four-argument overload offers two buttons; its boolean result
                        // decides whether the information page opens.
                        var result = await PopupManager.ShowAlert(this,
                            Shared.Strings.Message_Title_WindowsRequired,
                            Shared.Strings.Message_Description_WindowsRequired,
                            Shared.Strings.Message_Button_MoreInformation,
                            Shared.Strings.Message_Button_Close);

                        // See if we should navigate to the windows info
                        if (result)
                        {
                            // Opens the website page as a modal over the current main page; the
                            // launch is still cancelled by the return below.
                            await Application.Current.MainPage.Navigation.PushModalAsync(
                                new WebViewPage(TargetPages.Website));
                        }

                        // Cancel the startup
                        return;
                    }


                    // Check if this game interface has the RST Reader configured
                    if (_viewModel.SelectedGameInterface.CreateAsRSTXReader)
                    {
                        // Show the popups        
                        CustomPopup popup = CustomPopup.TelemetryRelayRequired;

                        // Get the popup, based on the game interface
                        switch (_viewModel.SelectedGameInterface.GameInterface)
                        {
                            // Interfaces not listed keep the TelemetryRelayRequired popup set above as the
                            // default.
                            case TelemetryEngine.Telemetry.GameInterfaces.ACC:
                                {
                                    popup = CustomPopup.ACC_TelemetryRelayRequired;
                                    break;
                                }
                            // Forza Horizon 4, Forza Horizon 5 and Forza Motorsport 7 all share
                            // the same limitations popup.
                            case TelemetryEngine.Telemetry.GameInterfaces.ForzaHorizon4:
                                {
                                    popup = CustomPopup.FM7_TelemetryLimitations;
                                    break;
                                }
                            case TelemetryEngine.Telemetry.GameInterfaces.ForzaHorizon5:
                                {
                                    popup = CustomPopup.FM7_TelemetryLimitations;
                                    break;
                                }
                            case TelemetryEngine.Telemetry.GameInterfaces.FORZA_MOTORSPORT_7:
                                {
                                    popup = CustomPopup.FM7_TelemetryLimitations;
                                    break;
                                }
                            case TelemetryEngine.Telemetry.GameInterfaces.GRAN_TURISMO_SPORT:
                                {
                                    popup = CustomPopup.GT6_TelemetryLimitations;
                                    break;
                                }
                            case TelemetryEngine.Telemetry.GameInterfaces.FORZA_MOTORSPORT_2023:
                                {
                                    popup = CustomPopup.FM8_TelemetryLimitations;
                                    break;
                                }
                        }

                        // Awaited, so the settings below are saved only after this popup call's
                        // task has completed.
                        await PopupManager.ShowPopup(this, popup);
                    }

                    // Save some settings
                    App.SettingsSvc.Settings.LastLaunch_DashboardID = _viewModel.SelectedDashboard?.Dashboard.Dashboard.DashboardID;
                    App.SettingsSvc.Settings.LastLaunch_GameInterface = _viewModel.SelectedGameInterface?.GameInterface;
                    App.SettingsSvc.Settings.LastLaunch_ConsoleIPAddress = _viewModel.ConsoleIPAddress;
                    App.SettingsSvc.Settings.LastLaunch_CreateAsRSTXReader = _viewModel.SelectedGameInterface?.CreateAsRSTXReader;
                    App.SettingsSvc.Settings.LastLaunch_RecordingOption = _viewModel.SelectedRecordingOption?.RecordingOption;
                    // Writes the updated settings out; the values above are lost if this call is
                    // skipped.
                    App.SettingsSvc.Save();

                    // Create the ASR input monitoring
                    var aiMonitoring = new InputMonitoringHelper_Telemetry(App.SettingsSvc.Settings.ButtonMaps);

                    // Set up syncing
                    var id = ServiceFactory.Factory.GetLicensingHelper();
                    // Passed into the launch profile below together with the licensing helper.
                    var sync = ServiceFactory.Factory.GetTelemetryProcessor(false);

                    // Create the recording object from the settings
                    var createAsReader = _viewModel.SelectedGameInterface.CreateAsRSTXReader;
                    // Combines the chosen recording option with the reader flag; the result
                    // becomes the profile's recording argument.
                    var recording = id.ToSyncOptions(
                        _viewModel.SelectedRecordingOption.RecordingOption, createAsReader);

                    var esh = ServiceFactory.Factory.GetEditorSyncHelper();

                    // Looks up the dashboard again by the selected ID instead of using the view
                    // model's copy; a null result means it could not be found.
                    var dashboard = esh.ResolveDashboard(_viewModel.SelectedDashboard.Dashboard.Dashboard.DashboardID);

                    if (dashboard == null)
                    {
                        await PopupManager.ShowAlert(this,
                            TelemetryRendering.Strings.Editor_Pages_SelectADashboard,
                            TelemetryRendering.Strings.Editor_Pages_SelectADashboard_FailedToResolve,
                            Shared.Strings.Message_Button_Ok);
                        // The settings saved above stay saved, but no dashboard page is created.
                        return;
                    }

                    // Create the launch profile
                    var profile = new LaunchProfile(id, dashboard.Dashboard, 
                        _viewModel.SelectedGameInterface.GameInterface,
                        createAsReader, aiMonitoring, sync, recording,
                        App.DeviceInfo?.DeviceID ?? "", App.DeviceInfo?.DisplayName ?? "Unknown Device",
                        App.Account.Settings.UOM_Fuel, App.Account.Settings.UOM_Pressure,
                        App.Account.Settings.UOM_Speed, App.Account.Settings.UOM_Temperature,
                        App.SettingsSvc.Settings.ShiftAlertOption,
                        "Player", TelemetryInterfaces.InterfaceReaderOptions.UDPStream, 
                        _viewModel.ConsoleIPAddress);

                    // Set the page backgrouand to the viewport color
                    Color? background = null;
                    // Both colours are left null, so DashLayoutForm receives no colour; the page
                    // itself is painted black below.
                    Color? viewport = null;

                    // Create the dash
                    var dash = new DashLayoutForm(profile, background, viewport);

                    // Runs when the dashboard closes: the account expiry is checked first, then
                    // the app navigates home, which is how the user leaves the dash.
                    dash.CloseFormHook = async () =>
                    {
                        App.CheckAccountStatusExpiry();

                        await AppNav.Home();
                    };
                    // Alerts raised from the dash go through ShowAlert above.
                    dash.ShowAlertHook = ShowAlert;

                    // On iOS, pads the dash so its content stays clear of the notch and home
                    // indicator.
                    dash.On<iOS>().SetUseSafeArea(true);
                    dash.BackgroundColor = Color.Black;
                    // Replaces the main page instead of pushing it, so there is no back stack to
                    // return through; leaving relies on CloseFormHook.
                    Application.Current.MainPage = dash;

                    // Build the popup flow
                    List<CustomPopup> popups = new List<CustomPopup>();
                    // The two general dash tips always come first, in this order.
                    popups.Add(CustomPopup.HowToUnhideDashMenu);
                    popups.Add(CustomPopup.ChangeDashPagesFromMenu);

                    // See if the interface has an additional customization popup
                    if (profile.InterfaceReader.GameInterface == TelemetryEngine.Telemetry.GameInterfaces.ACC)
                    {
                        popups.Add(CustomPopup.ACC_TelemetryLimitations);
                    }
                    else if (profile.InterfaceReader.GameInterface == TelemetryEngine.Telemetry.GameInterfaces.F1_2020)
                    {
                        popups.Add(CustomPopup.F1_2020);
                    }
                    else if (profile.InterfaceReader.GameInterface == TelemetryEngine.Telemetry.GameInterfaces.F1_2021)
                    {
                        popups.Add(CustomPopup.F1_2021);
                    }
                    else if (profile.InterfaceReader.GameInterface == TelemetryEngine.Telemetry.GameInterfaces.RF1)
                    {
                        popups.Add(CustomPopup.RFactor1);
                    }
                    else if (profile.InterfaceReader.GameInterface == TelemetryEngine.Telemetry.GameInterfaces.RF2)
                    {
                        popups.Add(CustomPopup.RFactor2);
                    }
                    else if (profile.InterfaceReader.GameInterface == TelemetryEngine.Telemetry.GameInterfaces.PROJECT_CARS_2 ||
                            profile.InterfaceReader.GameInterface == TelemetryEngine.Telemetry.GameInterfaces.PROJECT_CARS_3 ||
                            profile.InterfaceReader.GameInterface == TelemetryEngine.Telemetry.GameInterfaces.AMS2)
                    {
                        popups.Add(CustomPopup.Automobilista);
                    }

                    // Start the other popups
                    PopupManager.BeginShowPopups(dash, popups);
                }
            }
            catch (Exception exc)
            {
                // The failure is only logged; the user sees no alert, and the page may already
                // have been replaced.
                _log.AddExceptionLog("btnLaunch_Clicked Exception", exc);
            }
        }
    }
}
