/*
 * Code-behind for the launch page, which binds its controls to a view model created in the
 * constructor and routes button taps to navigation or popups. The view model holds the shared
 * state: appearing is forwarded to it, the IP prompt writes to it and the setup-guide handler
 * reads its selected interface. The back button goes through the cancel handler, so both close the
 * page the same way.
 */
using FFImageLoading.Forms;
using SyreBex.AppLogging;
using SelroLix.Shared.Logging;
using LanteTor.Models;
using LanteTor.Resources;
using LanteTor.Services;
using LanteTor.Shared;
using LanteTor.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LaunchPage : ContentPage
    {
        // Logging
        private ILog _log = LogFactory.CreateLogger(LogCategory.Telemetry, "LaunchPage");
        /// <summary>
        /// Created once in the constructor and used by every handler below.
        /// </summary>
        private LaunchPageViewModel _viewModel;

        public LaunchPage()
        {
            InitializeComponent();

            // init the view model
            _viewModel = new LaunchPageViewModel();

            // let the controls on the page bind to properties in the view model
            BindingContext = _viewModel;
        }

        // overriden functions
        protected override void OnAppearing()
        {
            // The view model is notified before the base page's appearing logic runs.
            _viewModel.OnAppearing();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // the device back button has been pressed
            btnCancel_Clicked(this, EventArgs.Empty);

            // Returning true suppresses the default back navigation, leaving AppNav.Return to
            // close the page.
            return true; // handled
        }

        private async void btnCancel_Clicked(object sender, EventArgs e)
        {
            await AppNav.Return(); // close the page
        }

        private EmbeddedResourceImageSource GetLogo(string logoFile)
        {
            ResourceHelper resourceHelper = new ResourceHelper();
            // A new ResourceHelper is built on each call to look up logoFile under the telemetry
            // rendering location.
            return resourceHelper.GetResource(ResourceHelper.ResourceLocation.TelemetryRendering, logoFile);
        }

        private async void btnEditDashboard_Clicked(object sender, EventArgs e)
        {
            await AppNav.GoToAsync_SelectDesignerMode();
        }

        private async void btnConsoleIP_Clicked(object sender, EventArgs e)
        {
            string ip = await PopupManager.PromptIPAddress(LanteTor.Shared.Strings.Launch_Title_EnterConsoleIP, _viewModel.ConsoleIPAddress);
            // A null result means the prompt was cancelled, so the previous address is kept.
            if (ip != null) // user did not cancel
            {
                _viewModel.ConsoleIPAddress = ip;
            }
        }

        private async void ViewSetupGuide_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A missing or empty URL makes the tap do nothing.
                if (string.IsNullOrEmpty(_viewModel.SelectedGameInterface.SetupPageUrl)) { return; }
                // A malformed URL makes the Uri constructor throw, which the catch below logs.
                Uri uri = new Uri(_viewModel.SelectedGameInterface.SetupPageUrl);
                await Application.Current.MainPage.Navigation.PushModalAsync(new WebViewPage("Telemetry Setup Guide", uri));
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, because nothing awaits this async void handler.
                _log.AddExceptionLog("ViewSetupGuide_Clicked Exception: ", ex);
            }
        }
    }
}
