/*
 * Shows the license history page, binding it to a view model that is told each time the page
 * appears, and sizes the first grid row from the background image height on appearing and from the
 * page height on each size allocation. Hardware back and the back control share one return path,
 * and cancelling a subscription opens a modal web page.
 */
using SyreBex.AppLogging;
using SelroLix.Shared.Logging;
using LanteTor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicenseHistoryPage : ContentPage
    {
        ILog _log = LogFactory.CreateLogger(LogCategory.General, "LicenseHistoryPage");

        LicenseHistoryPageViewModel _viewModel;
        public string PageTitle { get; set; } = "License History";

        public LicenseHistoryPage()
        {
            InitializeComponent();
            // The view model is kept in a field so OnAppearing can reach it after binding.
            this.BindingContext = _viewModel = new LicenseHistoryPageViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();

            // For example, an image 500 high with Scale 1.25 gives 500 × 0.6 / 1.25 = 240.
            gridScrollView.RowDefinitions[0].Height = (int)((imgBackground.Height * .6) / layout.Scale); // 60% of total image height but adjusted for scaled layout
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            gridScrollView.RowDefinitions[0].Height =  (int)((height * .6) / layout.Scale);  // 60% of total height but adjusted for scaled layout
        }

        protected override bool OnBackButtonPressed()
        {
            Back_Clicked(this, EventArgs.Empty);
            // Returning true marks the press as handled, so the default pop is skipped and only
            // AppNav navigates.
            return true;
        }

        private async void Back_Clicked(object sender, EventArgs e)
        {
            await AppNav.ReturnFromAsync_LicenseHistoryPage();
        }

        private async void CancelSubscription_Clicked(object sender, EventArgs e)
        {
            // The modal is pushed on the application's main page instead of this page's own
            // navigation.
            await Application.Current.MainPage.Navigation.PushModalAsync(new WebViewPage(Shared.Enums.TargetPages.CancelSubscription));
        }
    }
}
