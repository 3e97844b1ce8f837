/*
 * Shows a popup asking the user to confirm account deletion. Result holds the button choice, while
 * HasAgreed and Password come from the bound view model. Completed turns true once the popup goes
 * away by either button, the back key or any other disappearance, so callers can wait on it.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using LanteTor.Services;
using LanteTor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteAccountConfirmationPage : PopUpBase, IPopupPage
    {
        private DeleteAccountConfirmationPageViewModel _viewModel;
        public bool Result { get; set; }
        public bool Completed { get; private set; }

        public bool HasAgreed => _viewModel.HasAgreed;
        public string Password => _viewModel.Password;

        public DeleteAccountConfirmationPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new DeleteAccountConfirmationPageViewModel();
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

        protected override bool OnBackButtonPressed()
        {
            // Returning true suppresses default back handling; the cancel path pops the popup
            // itself with Result false.
            btnCancel_Clicked(this, EventArgs.Empty);
            return true;
        }

        private async void btnCancel_Clicked(object sender, EventArgs e)
        {
            Result = false;
            await PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        private async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            // Result is set before popping, so it is already final when OnDisappearing marks
            // Completed.
            Result = true;
            await PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }
    }
}
