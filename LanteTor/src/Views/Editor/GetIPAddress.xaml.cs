/*
 * Collects an address typed on on-screen buttons, checks it, and hands it back through Result,
 * Value and Completed. Number and backspace handlers edit the view model's ValueString. Ok
 * requires four dot-separated parts and a successful IPAddress.Parse before it stores Value and
 * closes the popup. Cancel and the back button close it with Result false. Completed turns true
 * after a button closes the popup, and also in OnDisappearing.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanteTor.ViewModels.Editor.Common;
using System.Net;
using LanteTor.Shared;

namespace LanteTor.Views.Editor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GetIPAddress : PopUpBase, Services.IPopupPage
    {
        private GetIPAddressViewModel _viewModel;

        public bool Result { get; set; }

        public bool Completed { get; private set; }

        public string Value { get; set; }

        public GetIPAddress(string title, string initialValue)
        {
            _viewModel = new GetIPAddressViewModel(title, initialValue);

            InitializeComponent();

            BindingContext = _viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Completed = true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Button height steps with the available height: below 400 gives 40, 400 to 499 gives
            // 50, and anything larger gives 64. For example, a height of 450 yields 50.
            int nextButtonHeight = height < 400 ? 40 : height < 500 ? 50 : 64;
            // Writes only on a change, so repeated layout passes don't reassign the same value.
            if (_viewModel.NumberButtonHeight != nextButtonHeight)
            {
                _viewModel.NumberButtonHeight = nextButtonHeight;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            Cancel_Clicked(this, EventArgs.Empty);
            // Returning true consumes the back press, and the popup closes through the cancel path
            // instead.
            return true;
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            Result = false;
            await PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        private async void Ok_Clicked(object sender, EventArgs e)
        {
            // Empty input keeps the popup open without showing an alert.
            if (string.IsNullOrEmpty(_viewModel.ValueString))
                return;

            try
            {
                // IPAddress.Parse also accepts shortened forms such as "10.1", so this split check
                // insists on four parts. Input like "1.2.3" throws here.
                if (_viewModel.ValueString.Split('.').Length != 4)
                    throw new Exception(Strings.Editor_Prompt_GetIPAddress_InvalidIPAddress);

                _ = IPAddress.Parse(_viewModel.ValueString);
            }
            catch (Exception ex)
            {
                // Both this check's message and any parse error are shown in the warning, and the
                // popup stays open for correction.
                await Services.PopupManager.ShowAlert(this,
                    _viewModel.PageTitle,
                    string.Format(Strings.Launch_Warning_Description_ConsoleIPInvalid, ex.Message),
                    Strings.Message_Button_Ok);
                return;
            }

            // Value is assigned only after validation succeeds.
            Value = _viewModel.ValueString;
            Result = true;
            await PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        private void Number_Clicked(object sender, EventArgs e)
        {
            if (!(sender is Button))
                return;

            // Get the text of the button
            Button button = sender as Button;
            string buttonText = button.Text;

            // Length and format are not checked while typing; validation waits until Ok.
            _viewModel.ValueString += buttonText;
        }

        private void Backspace_Clicked(object sender, EventArgs e)
        {
            // Ensure there is at least 1 character
            if (_viewModel.ValueString.Length > 0)
            {
                // Remove the last character
                _viewModel.ValueString = _viewModel.ValueString.Substring(0, _viewModel.ValueString.Length - 1);
            }
        }
    }
}
