/*
 * A popup that asks the user to accept trial terms, built from a view model that takes the number
 * of trial days. Result records which button closed it. Completed becomes true once it closes, so
 * a caller can wait for Completed and then read Result and HasAgreed.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrialTermsAndConditionsPage : PopUpBase, Services.IPopupPage
    {
        private ViewModels.TrialTermsAndConditionsPageViewModel _viewModel;

        public bool Result { get; set; }
        public bool Completed { get; private set; }
        /// <summary>
        /// HasAgreed is read live from the view model and is separate from Result.
        /// </summary>
        public bool HasAgreed => _viewModel.HasAgreed;

        public TrialTermsAndConditionsPage(int trialDays)
        {
            InitializeComponent();
            BindingContext = _viewModel = new ViewModels.TrialTermsAndConditionsPageViewModel(trialDays);
        }

        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Every way of dismissing the popup ends in Completed being true. Result keeps its
            // last value, which is false unless Confirm set it.
            Completed = true;
        }

        /// <summary>
        /// Returning true stops the default back handling, so the back button acts like Cancel.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //disable back
            btnCancel_Clicked(this, EventArgs.Empty);
            return true;
        }

        #endregion Overrides

        #region Event Handlers

        async void btnCancel_Clicked(object sender, EventArgs e)
        {
            Result = false;

            await PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        async void btnConfirm_Clicked(System.Object sender, System.EventArgs e)
        {
            // Result is set before the pop, so it is already in place when OnDisappearing marks
            // the popup completed.
            Result = true;
            await PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        #endregion Event Handlers
    }
}
