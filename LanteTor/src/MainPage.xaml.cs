/*
 * Runs the home page: it builds and binds its view model, scales three labels by the platform
 * screen scale, fills in the decrypted user name and the display version, and starts a load-in
 * animation. Each time the page appears it reloads the view model and listens for app-update news.
 * It then either shows an update that is already known, or, if no check ran recently, shows change
 * notes and checks for updates in the background. It also refreshes the remote subscription status
 * when needed. The buttons hand navigation to AppNav, and the back button is swallowed.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using SelroLix.Shared.Logging;
using LanteTor.Interfaces;
using LanteTor.Services;
using LanteTor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        private ILog _log = LogFactory.CreateLogger(SyreBex.AppLogging.LogCategory.General, nameof(MainPage));
        private MainPageViewModel _viewModel;

        public MainPage()
        {
            InitializeComponent();
            // ApplyBindings runs before the view model is created and set as BindingContext.
            ApplyBindings();

            _viewModel = new MainPageViewModel();
            BindingContext = _viewModel;

            // Text elements
            lblStorageLabel.FontSize = (int)(lblStorageLabel.FontSize * App.PlatformScreenScale);
            // The cast truncates the scaled size, so a size of 14 with a scale of 1.3 gives 18.2,
            // which becomes 18.
            lblStoragePct.FontSize = (int)(lblStoragePct.FontSize * App.PlatformScreenScale);
            lblUserName.FontSize = (int)(lblUserName.FontSize * App.PlatformScreenScale);
            // A null decrypted name shows as an empty label instead of null text.
            lblUserName.Text = App.SettingsSvc.Settings.DecryptSelvoVanUserName() ?? "";

            // Other elements
            var versionAbility = DependencyService.Get<IAppVersionAndBuild>();
            // DependencyService returns null when no platform implementation is registered, and
            // then the label keeps its XAML text.
            if (versionAbility != null)
            {
                lblVersion.Text = versionAbility.GetDisplayVersion() ?? "";
            }

            imgBackground.Scale = 1.25;

            // Moves the statistics layout 50 units past the page height so that LoadInAnim starts
            // it away from its resting place.
            layoutStatistics.TranslationY = this.Height + 50;
            LoadInAnim();
        }

        protected override void OnAppearing()
        {
            _viewModel.OnAppearing();

            // Subscribing here and unsubscribing in OnDisappearing keeps the handler attached only
            // while the page is visible, so repeated appearances do not stack handlers.
            App.OnAppUpdateAvailable += App_OnAppUpdateAvailable;

            if (App.AppUpdateInfo != null)
            {
                // Update info may have arrived while the page was hidden, so the handler is called
                // directly to show it now.
                App_OnAppUpdateAvailable(null, EventArgs.Empty);
            }
            else if (!App.HasCheckedForAppUpdateRecently)
            {
                // This task is not awaited. Awaiting the change notes first means their popup is
                // closed before the update check begins.
                _ = Task.Run(async () =>
                {
                    await ShowChangeNotesIfRequired();

                    await App.CheckForAppUpdates();
                });
            }

            RefreshSubscriptionStatusIfRequired();

            base.OnAppearing();

        }

        protected override void OnDisappearing()
        {
            App.OnAppUpdateAvailable -= App_OnAppUpdateAvailable;

            base.OnDisappearing();
        }


        /// <summary>
        /// Returning true tells Xamarin.Forms the back press is handled, so it does nothing on this
        /// page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //
            // PREVENT BACK ACTION ON HOME                
            //
            return true;
        }

        private void App_OnAppUpdateAvailable(object sender, System.EventArgs e)
        {
            // The event can fire after the info has been cleared, so there is nothing to show.
            if (App.AppUpdateInfo == null)
            {
                return;
            }

            // Alerts must be shown on the UI thread, and this event may be raised from a
            // background task.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    string message = Shared.Strings.Message_Description_UpdateAvailable;

                    if (!string.IsNullOrEmpty(App.AppUpdateInfo.Notes))
                    {
                        message = message + "\r\n" + App.AppUpdateInfo.Notes;
                    }

                    if (string.IsNullOrEmpty(App.AppUpdateInfo.DownloadLink))
                    {
                        // No link so only info
                        await PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UpdateAvailable, message,
                         Shared.Strings.Message_Button_Ok);
                    }
                    else
                    {
                        // Link so offer download
                        bool download = await PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UpdateAvailable, message,
                         Shared.Strings.Message_Button_Download, Shared.Strings.Message_Button_Close);

                        // ShowAlert returns true when the accept button, here Download, is
                        // pressed.
                        if (download)
                        {
                            await Launcher.OpenAsync(new Uri(App.AppUpdateInfo.DownloadLink));
                        }
                    }
                }
                catch (Exception x)
                {
                    _log.AddExceptionLog("App_OnAppUpdateAvailable Exception:", x);
                }
                finally
                {
                    // Runs whether the user downloads, closes or an exception occurs, so the
                    // notification is cleared in every case.
                    App.ClearAppUpdateNotification();
                }
            });
        }

        private async void btnLogout_Clicked(object sender, EventArgs e)
        {
            // Logs out locally, then sends the user to the login page.
            App.Logout(false);
            await AppNav.Login();
        }

        private async void LicenseExploreLicensingOptions_Clicked(object sender, EventArgs e)
        {
            // Marks the account status stale before opening a page that shows licence details.
            App.SetAccountStatusStale();
            await AppNav.GoToAsync_SubscriptionPurchasePage();
        }

        private async void LicenseView_Clicked(object sender, EventArgs e)
        {
            App.SetAccountStatusStale();
            await AppNav.GoToAsync_AccountPage();
        }

        private async void LicenseRestore_Clicked(object sender, EventArgs e)
        {
            App.SetAccountStatusStale();
            await AppNav.GoToAsync_LicenseHistoryPage();
        }

        private async void btnLaunch_Clicked(object sender, EventArgs e)
        {
            await AppNav.GoToAsync_LaunchPage();
        }

        private async void btnSettings_Clicked(object sender, EventArgs e)
        {
            await AppNav.GoToAsync_MoreOptionsPage();
        }

        private async void btnAnalyse_Clicked(object sender, EventArgs e)
        {
            await AppNav.Analyse();
        }

        private async void btnAccount_Clicked(object sender, EventArgs e)
        {
            await AppNav.GoToAsync_AccountPage();
        }

        private async void btnHome_Clicked(object sender, EventArgs e)
        {
            await AppNav.Home();
        }

        private void RefreshSubscriptionStatusIfRequired()
        {
            try
            {
                // if not done on startup yet since launch, sync with server
                if (App.RemoteSubscriptionChecked)
                {
                    return;
                }

                // For a licensed app with an expiry date, the refresh is skipped while more than 3
                // days remain. For example, an expiry 2 days away gives 2 > 3 false, so the code
                // goes on to refresh. An unlicensed app or a licence with no date goes straight on
                // to refresh.
                if (App.IsAppLicensed)
                {
                    // If we just bought or subscription is to expire in near future refresh license details
                    if (!App.Account.License.LicenseExpiresUTC.HasValue || App.Account.License.LicenseExpiresUTC.Value.Subtract(DateTime.UtcNow).TotalDays > 3)
                    {
                        return;
                    }
                }

                // The refresh runs in the background, so the page is not blocked while the server
                // is contacted.
                Task.Run(async () =>
                {
                    await App.RefreshRemoteSubscriptionStatus();

                    // Reloads the view model on the main thread, because its data is bound to the
                    // UI.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _viewModel.OnAppearing();
                    });
                });
            }
            catch (Exception x)
            {
                _log.AddExceptionLog("RefreshSubscriptionStatusIfRequired Exception", x);
            }
        }

        private async Task ShowChangeNotesIfRequired()
        {
            try
            {
                // Check whether to show change notes for this version
                string message = Shared.Helpers.PopupHelper.GetChangeNotes(lblVersion.Text);

                // Notes are shown only when some exist for the current version text and the saved
                // last-shown version is empty or different.
                if (!string.IsNullOrEmpty(message) &&
                    (string.IsNullOrEmpty(App.SettingsSvc.Settings.LastChangeNotesVersionShown) ||
                    App.SettingsSvc.Settings.LastChangeNotesVersionShown != lblVersion.Text))
                {
                    await PopupManager.ShowAlert(this, string.Format(Shared.Strings.Message_Title_ChangeNotes, lblVersion.Text), message, Shared.Strings.Message_Button_Close);

                    // The version is saved only after the popup closes, so each version's notes
                    // are shown once.
                    App.SettingsSvc.Settings.LastChangeNotesVersionShown = lblVersion.Text;
                    App.SettingsSvc.Save();
                }

            }
            catch (Exception x)
            {
                _log.AddExceptionLog("ShowChangeNotesIfRequired Exception", x);
            }
        }
    }
}
