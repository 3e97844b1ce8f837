/*
 * Signs a user in with stored or typed credentials. The constructor loads saved credentials, and
 * OnAppearing logs in by itself when both are present. Login_Clicked checks the fields, locks the
 * inputs, and sends the email, password and device info to the login service. On success it saves
 * the email, saves or clears the password according to the remember-me toggle, may set a default
 * player name, then checks for updates and goes home. Its finally block always restores the
 * controls.
 */
using SelvoVan = LanteTor.Services.SelvoVan;
using LanteTor.Models;
using LanteTor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using LanteTor.Shared.Enums;
using LanteTor.Services;
using LanteTor.Helpers;
using SyreBex.BindingModels;

namespace LanteTor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
        /// <summary>
        /// Bound to the entry fields through BindingContext = this, and read by OnAppearing and
        /// Login_Clicked.
        /// </summary>
        public string Email { get; set; }
        public string EmailResetPassword { get; set; }
        public string Password { get; set; }

        public LoginPage ()
		{
			InitializeComponent ();

            // Credentials are loaded before BindingContext is set, so the first binding pass shows
            // them.
            Email = App.SettingsSvc.Settings.DecryptSelvoVanUserName();
            Password = App.SettingsSvc.Settings.DecryptSelvoVanPassword();
            // The toggle starts on only when a password was stored, because Login_Clicked stores
            // an empty password whenever the toggle is off.
            cbRememberMe.IsToggled = !string.IsNullOrEmpty(Password);
            BindingContext = this;

            // Pressing Enter in the email field moves focus to the password field, and pressing
            // Enter there submits the form.
            valueEmail.Completed += (sender, e) =>
            {
                valuePassword.Focus();
            };

            valuePassword.Completed += (sender, e) =>
            {
                Login_Clicked(this, EventArgs.Empty);
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Focus goes to the first empty field. Only when both values are present does the page
            // log in without user input, which is what a remembered password makes possible.
            if (string.IsNullOrEmpty(Email))
            {
                valueEmail.Focus();
                return;
            }

            if (string.IsNullOrEmpty(Password))
            {
                valuePassword.Focus();
                return;
            }

            // The login is queued on the main thread rather than called inline, so it runs after
            // OnAppearing has returned.
            Device.BeginInvokeOnMainThread(() => { Login_Clicked(this, EventArgs.Empty); });
        }

        private async void ForgotPassword_Clicked(object sender, EventArgs e)
        {
            EmailResetPassword = Email;
            await Application.Current.MainPage.Navigation.PushModalAsync(new WebViewPage(TargetPages.SelvoVanForgotPassword));
        }

        private async void CreateAccount_Clicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushModalAsync(new WebViewPage(TargetPages.SelvoVanRegister));
        }

        private string ExtractPlayerTagFromEmail(string emailAddress)
        {
            const string playerNotDefined = "Player";

            try
            {
                if (string.IsNullOrEmpty(emailAddress))
                {
                    return playerNotDefined;
                }

                string[] emailParts = emailAddress.Split('@');

                if (emailParts.Length <= 1)
                {
                    return playerNotDefined;
                }

                return emailParts[0];
            }
            catch (Exception)
            {
                return playerNotDefined;
            }
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {
            string errorMessage = null;
            bool success = false;

            try
            {
                // Validate fields
                if (string.IsNullOrWhiteSpace(Email))
                {
                    // These validation returns still run the finally block with success false, so
                    // the fields are re-enabled.
                    await PopupManager.ShowAlert(this, Shared.Strings.Message_Title_Incomplete, Shared.Strings.Message_Description_InvalidEmailAddress, Shared.Strings.Message_Button_Close);
                    return;
                }

                if (string.IsNullOrWhiteSpace(Password))
                {
                    await PopupManager.ShowAlert(this, Shared.Strings.Message_Title_Incomplete, Shared.Strings.Message_Description_PasswordRequired, Shared.Strings.Message_Button_Close);
                    return;
                }

                // Hide login controls
                Device.BeginInvokeOnMainThread(() => { btnLogin.IsVisible = false; valueEmail.IsReadOnly = true; valueEmail.TextColor = Color.Gray; valuePassword.IsReadOnly = true; valuePassword.TextColor = Color.Gray; cbRememberMe.IsEnabled = false; activityIndicator.IsVisible = true;});

                // The device info is read on the main thread and awaited, so deviceInfo is set
                // before Login is called.
                User_DeviceBindingModel deviceInfo = null;
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    deviceInfo = DeviceIDHelper.GetDeviceInfo();
                });

                (success, errorMessage) = await SelvoVan.Service.Login(Email, Password, deviceInfo);
                if (!success)
                {
                    // If the service gives no message, the generic unknown-error text is shown
                    // instead.
                    await PopupManager.ShowAlert(this, Shared.Strings.Message_Title_LoginFailed, errorMessage ?? Shared.Strings.Message_Description_UnknownError, Shared.Strings.Message_Button_Close);
                    return;
                }

                // Store off to application settings
                App.SettingsSvc.Settings.EncryptSelvoVanUserName(Email);

                // With the toggle off, an empty password is stored. OnAppearing then stops at
                // focusing the password field on the next visit.
                if (cbRememberMe.IsToggled)
                {
                    App.SettingsSvc.Settings.EncryptSelvoVanPassword(Password);
                }
                else
                {
                    // Clear any existing value so we don't auto-login
                    App.SettingsSvc.Settings.EncryptSelvoVanPassword(String.Empty);
                }

                // Default player name to email address
                if (string.IsNullOrEmpty(App.SettingsSvc.Settings.DefaultPlayerName))
                {
                    // This is set only when no name exists yet, so a name the user chose is kept.
                    App.SettingsSvc.Settings.DefaultPlayerName = ExtractPlayerTagFromEmail(Email);
                }

                // Settings are saved after all changes. The update check finishes before
                // navigating home.
                App.SettingsSvc.Save();
                await App.CheckForAppUpdates();
                await AppNav.Home();

            }
            catch (Exception)
            {
                // Exceptions from the service, settings, update check or navigation all end up
                // here. Resetting success to false makes the finally block unlock the fields even
                // if the login itself had succeeded.
                success = false;
                await PopupManager.ShowAlert(this, Shared.Strings.Message_Title_LoginFailed, Shared.Strings.Message_Description_UnknownError, Shared.Strings.Message_Button_Close);
                return;
            }
            finally
            {
                // This runs on every exit path, including validation failures and the catch block.
                Device.BeginInvokeOnMainThread(() => 
                    {
                        btnLogin.IsVisible = true;
                        activityIndicator.IsVisible = false;
                        // On success the inputs stay read-only and the login button stays hidden.
                        // Otherwise every input, the toggle and its label are enabled again.
                        if (success)
                        {
                            // Hide Login fields
                            btnLogin.IsVisible = false;
                            valueEmail.IsReadOnly = true;
                            valueEmail.TextColor = Color.Gray;
                            valuePassword.IsReadOnly = true;
                            valuePassword.TextColor = Color.Gray;
                            cbRememberMe.IsEnabled = false;
                        }
                        else
                        {
                            // Login not succesful, display login fields again
                            valueEmail.IsReadOnly = false;
                            valueEmail.TextColor = Color.Black;
                            valuePassword.IsReadOnly = false;
                            valuePassword.TextColor = Color.Black;
                            cbRememberMe.IsEnabled = true;
                            lblRememberMe.IsEnabled = true;
                        }
                    });
            }
        }
    }
}
