/*
 * Backs a menu page whose click handlers each hand one choice off to another part of the app: app
 * navigation, a web view for a chosen target page, the device mail launcher, logout, or a network
 * diagnostics alert. The page binds to itself and swallows the hardware back button, so the page
 * is left only through a handler that navigates. Only the email and diagnostics handlers catch
 * exceptions.
 */
using LanteTor.Helpers;
using LanteTor.Services;
using LanteTor.Shared.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoreOptionsPage : ContentPage
    {

        public MoreOptionsPage()
        {
            InitializeComponent();
            // Setting the binding context to the page itself lets the XAML bind straight to
            // members of this class.
            BindingContext = this;
        }

        /// <summary>
        /// Returning true marks the press as handled, so the system never pops the page and
        /// btnBack_Clicked becomes the exit path.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // just disable the phone back button for this page
            return true;
        }


        //*---- Subscription
        private async void Subscription_Clicked(object sender, System.EventArgs e)
        {
            await AppNav.Home();
        }

        //*---- SelroLixWebsite
        private async void SelroLixWebsite_Clicked(object sender, System.EventArgs e)
        {
            await AppNav.GoToAsync_WebViewPage(TargetPages.Website);
        }

        //*---- EmailSupport
        private async void EmailSupport_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync(new System.Uri("mailto:support@helpdesk.example"));
            }
            catch
            {

            }
        }

        //*---- TOS
        private async void TOS_Clicked(object sender, System.EventArgs e)
        {
            await AppNav.GoToAsync_WebViewPage(TargetPages.TermsOfService);
        }

        //*---- Privacy Policy
        private async void PrivacyPolicy_Clicked(object sender, System.EventArgs e)
        {
            await AppNav.GoToAsync_WebViewPage(TargetPages.PrivacyPolicy);
        }

        //*---- Back
        private async void btnBack_Clicked(object sender, System.EventArgs e)
        {
            await AppNav.Back();
        }

        //*---- Logout
        private async void Logout_Clicked(object sender, System.EventArgs e)
        {
            // Logout is called first and is not awaited, and only then is the login page opened.
            App.Logout(false);
            await AppNav.Login();
        }

        //*---- User Prefs
        private async void UserPrefs_Clicked(object sender, System.EventArgs e)
        {
            await AppNav.GoToAsync_SettingsPage_UserPrefs();
        }

        //*---- Button Maps
        private async void ButtonMaps_Clicked(object sender, System.EventArgs e)
        {
            await AppNav.GoToAsync_SettingsPage_ButtonMaps();
        }

        //*---- Diagnostics and Maintenance
        private async void DiagsAndMaintenance_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var netInfoHelper = new LanteTor.Shared.Helpers.NetworkInformationHelper();
                // The false argument is passed through as given, and only a non-empty result is
                // shown, so a null or empty string ends the handler with no alert.
                var netInfoContent = netInfoHelper.GetNetworkDiagnosticsString(false);
                if (!String.IsNullOrEmpty(netInfoContent))
                {
                    await PopupManager.ShowAlert(this, "Network Diagnostics (Current)", netInfoContent, "Ok");
                }
            }
            catch (Exception ex)
            {
                // An exception from building the diagnostics string or from the first alert lands
                // here, and its message is shown in a second alert.
                await PopupManager.ShowAlert(this, "Network Diagnostics Exception", ex.Message, "Ok");
            }
        }
    }
}
