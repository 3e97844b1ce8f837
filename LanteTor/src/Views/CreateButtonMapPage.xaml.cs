/*
 * Shows a popup where the user picks a game and a function, captures one button input from
 * telemetry, and confirms it as a mapping. An InputAssignmentHelper_Telemetry is created when the
 * page appears and disposed when it disappears. Its OnInput and OnTelemetryActive events drive the
 * labels and the activity indicator on the main thread. Capture starts from the capture button,
 * and starts again when the game selection changes while the helper reports InterfaceReady.
 * Confirm or cancel sets Result, pops the popup and sets Completed, after which a caller can read
 * ClickInfo, Function and GameInterface.
 */
using LanteTor.Services;
using LanteTor.Shared;
using LanteTor.Shared.Helpers;
using LanteTor.Shared.Models;
using LanteTor.ViewModels;
using System;
using System.Linq;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ButtonMappings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class CreateButtonMapPage : PopUpBase, IPopupPage
    {
        /// <summary>
        /// True only after confirm with a captured input. Cancel and the back button set it false
        /// before the popup is popped.
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// Set in OnDisappearing and again after each pop. Both handlers set Result before popping,
        /// so Result is final by the time this turns true.
        /// </summary>
        public bool Completed { get; private set; }
        /// <summary>
        /// Null until the helper reports an input. A game change clears it, so confirm needs an
        /// input captured for the current game.
        /// </summary>
        public InputAssignmentHelper_Telemetry.InputState ClickInfo { get; private set; }
        public ButtonMapFunctionTypes Function { get; private set; }
        public GameInterfaces GameInterface { get; private set; }

        private CreateButtonMapPageViewModel _viewModel;
        /// <summary>
        /// Exists only between OnAppearing and OnDisappearing. The selection handler checks for
        /// null because of this.
        /// </summary>
        private InputAssignmentHelper_Telemetry _helper;

        public CreateButtonMapPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new CreateButtonMapPageViewModel();

            lblState.Text = Strings.TelemetryStatus_WaitingForSignal;
            activityIndicator.Color = Color.Red;

            // Start state: only the capture button is shown until a capture is started.
            btnCapture.IsVisible = true;
            lblState.IsVisible = false;
            lblButtonName.IsVisible = false;
            activityIndicator.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            // Guard so that a repeated OnAppearing does not subscribe the handlers twice or
            // replace a live helper.
            if (_helper == null)
            {
                _helper = new InputAssignmentHelper_Telemetry();
                _helper.OnInput += _helper_OnInput;
                _helper.OnTelemetryActive += _helper_OnTelemetryActive;
            }

            //Populate network information
            UpdateWifiConnectivityState();

            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Handlers are detached before Dispose so this page's handlers receive no further
            // events from the helper.
            if (_helper != null)
            {
                _helper.OnInput -= _helper_OnInput;
                _helper.OnTelemetryActive -= _helper_OnTelemetryActive;
                _helper.Dispose();
                _helper = null;
            }

            base.OnDisappearing();
            Completed = true;
        }

        protected override bool OnBackButtonPressed()
        {
            // Goes through the cancel path so the hardware back button also gives Result false and
            // pops the popup. Returning true suppresses the default back handling.
            btnCancel_Clicked(this, EventArgs.Empty);
            return true;
        }


        #region Handlers

        private async void btnCancel_Clicked(object sender, EventArgs e)
        {
            Result = false;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        private async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            if (ClickInfo == null)
            {
                await PopupManager.ShowAlert(this, Strings.ButtonMapping_Label_IncompleteMapping, Strings.ButtonMapping_Label_MustClickAButton, Strings.Message_Button_Close);
                return;
            }

            // With no selection, the first entry of the game list and the first entry of the
            // function list are used.
            GameInterface = (_viewModel.SelectedGame?.Interface) ?? _viewModel.Games.First().Interface;
            Function = (_viewModel.SelectedFunction?.Function) ?? _viewModel.Functions.First().Function;
            Result = true;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        private void _helper_OnInput(object sender, InputAssignmentHelper_Telemetry.InputState e)
        {
            // UI changes are posted to the main thread because the helper events may be raised
            // from another thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                ClickInfo = e;
                lblButtonName.Text = e.ButtonName;

                btnCapture.IsVisible = false;
                lblState.Text = Strings.ButtonMapping_Label_Detected;
                lblState.IsVisible = true;
                activityIndicator.IsVisible = false;
                lblButtonName.IsVisible = true;
            });
        }

        private void _helper_OnTelemetryActive(object sender, bool bActive)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (bActive)
                    lblState.Text = Strings.ButtonMapping_Label_WaitingForInput;
                else
                    lblState.Text = Strings.TelemetryStatus_WaitingForSignal;

                // Green while telemetry is active, red while waiting for a signal.
                activityIndicator.Color = bActive ? Color.Green : Color.Red;
            });
        }

        private async void btnCapture_Clicked(object sender, EventArgs e)
        {
            // A game is required because its Interface and CreateAsRSTXReader tell StartCapture
            // what to listen to.
            if (_viewModel.SelectedGame == null)
            {
                await PopupManager.ShowAlert(this, Strings.ButtonMapping_Label_IncompleteMapping, Strings.ButtonMapping_Label_MustSpecifyGame, Strings.Message_Button_Close);
                return;
            }

            var game = _viewModel.SelectedGame;

            btnCapture.IsVisible = false;
            lblState.IsVisible = true;
            lblButtonName.IsVisible = false;
            activityIndicator.IsVisible = true;

            var licensingHelper = ServiceFactory.Factory.GetLicensingHelper();

            // If start fails, the controls go back to the start state and the helper's
            // InterfaceError is shown, or a generic message when it is null.
            if (!_helper.StartCapture(game.Interface, game.CreateAsRSTXReader, licensingHelper))
            {
                btnCapture.IsVisible = true;
                lblState.IsVisible = false;
                lblButtonName.IsVisible = false;
                activityIndicator.IsVisible = false;

                await PopupManager.ShowAlert(this, Strings.ButtonMapping_Label_IncompleteMapping, _helper.InterfaceError ?? "An unexpected error occured", Strings.Message_Button_Close);
            }
        }

        private void UpdateWifiConnectivityState()
        {
            // Wi-Fi or Ethernet shows the default IP address in gray. Any other connection state
            // shows the offline message in red.
            var profiles = Connectivity.ConnectionProfiles;

            Device.BeginInvokeOnMainThread(() =>
            {
                if (profiles.Contains(ConnectionProfile.WiFi) || profiles.Contains(ConnectionProfile.Ethernet))
                {
                    var helper = new NetworkInformationHelper();
                    lblIPAddress.Text = helper.DefaultIPAddress;
                    lblIPAddress.TextColor = Color.Gray;
                }
                else
                {
                    lblIPAddress.Text = Strings.Message_Description_WifiOffline;
                    lblIPAddress.TextColor = Color.Red;
                }
            });
        }

        private async void listGames_SelectedItemChanged(object sender, EventArgs e)
        {
            // The capture restarts only if the helper exists and reports InterfaceReady. Otherwise
            // the user has to press the capture button.
            if (_helper == null || _viewModel.SelectedGame == null)
                return;

            if (!_helper.InterfaceReady)
                return;

            var game = _viewModel.SelectedGame; 

            
            // The old input is dropped so it cannot be confirmed together with the newly selected
            // game.
            ClickInfo = null;
            btnCapture.IsVisible = false;
            lblState.IsVisible = true;
            lblButtonName.IsVisible = false;
            activityIndicator.IsVisible = true;

            var licensingHelper = ServiceFactory.Factory.GetLicensingHelper();

            if (!_helper.StartCapture(game.Interface, game.CreateAsRSTXReader, licensingHelper))
            {
                btnCapture.IsVisible = true;
                lblState.IsVisible = false;
                lblButtonName.IsVisible = false;
                activityIndicator.IsVisible = false;

                await PopupManager.ShowAlert(this, Strings.ButtonMapping_Label_IncompleteMapping, _helper.InterfaceError ?? "An unexpected error occured", Strings.Message_Button_Close);
            }
        }

        #endregion
    }
}
