/*
 * Shows a web page inside the app, chosen either from a fixed set of pages named by an enum or by
 * a caller-supplied title and address. The constructors store that choice on a view model that
 * also serves as the binding context, and OnAppearing reads it back to load the page each time the
 * page appears. While a fixed page loads, the web view is hidden behind an activity indicator
 * until the Navigated handler reverses this. Back actions step through the web view's own history,
 * and only the close button leaves the page.
 */
using LanteTor.ViewModels;
using System;
using LanteTor.Shared.Enums;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : Xamarin.Forms.ContentPage
    {
        WebViewModel _viewModel;

        public WebViewPage()
        {
            InitializeComponent();
            // Both other constructors chain here, so the view model exists before they set its
            // fields.
            BindingContext = _viewModel = new WebViewModel();
        }

        public WebViewPage(TargetPages doc) : this()
        {
            _viewModel.TargetPage = doc;
        }

        public WebViewPage(string pageTitle, Uri uri) : this()
        {
            _viewModel.CustomPageName = pageTitle;
            _viewModel.CustomPageUri = uri;
        }


        protected override void OnAppearing()
        {
            // The enum choice wins when both kinds are set; a custom page needs both title and
            // address, or this throws.
            if (_viewModel.TargetPage != null)
                LoadWebContent(_viewModel.TargetPage.Value);
            else if (_viewModel.CustomPageUri != null && _viewModel.CustomPageName != null)
                LoadWebContent(_viewModel.CustomPageName, _viewModel.CustomPageUri);
            else
                throw new ArgumentException("Incorrect arguments passed to WebViewPage. Must provide either a Doc Target or Custom Target");

            base.OnAppearing();

            // Subscribed here and removed in OnDisappearing, so repeated appearances never add a
            // second handler.
            webView.Navigated += WebView_Navigated;
        }

        protected override void OnDisappearing()
        {
            webView.Navigated -= WebView_Navigated;

            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            Back_Clicked(this, EventArgs.Empty);
            // Returning true consumes the press, so hardware back never pops this page, even when
            // there is no web history to go back to.
            return true;
        }

        private void NavigateTo(string pageTitle, string webAddress)
        {
            // A null title becomes an empty string.
            _viewModel.PageTitle = pageTitle ?? "";

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                btnBack.IsEnabled = false;
                webView.IsVisible = false;
                activityIndicator.IsVisible = true;
            });

            webView.Source = webAddress;
        }

        private void WebView_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            // After each navigation the back button is enabled only when the web view has history
            // to return to.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                btnBack.IsEnabled = webView.CanGoBack;
                webView.IsVisible = true;
                activityIndicator.IsVisible = false;
            });
        }

        private void LoadWebContent(TargetPages doc)
        {
            switch (doc)
            {
                case TargetPages.Website:
                    NavigateTo("Vendor Website", "https://www.vendor.example/");
                    break;
                case TargetPages.PrivacyPolicy:
                    NavigateTo("Privacy Policy", "https://www.vendor.example/privacy-policy");
                    break;
                case TargetPages.TermsOfService:
                    NavigateTo("Terms of Service", "https://www.vendor.example/tos");
                    break;
                case TargetPages.SelvoVanForgotPassword:
                    NavigateTo("Forgot Password", "https://cloud.vendor.example/Account/ForgotPassword");
                    break;
                case TargetPages.SelvoVanRegister:
                    NavigateTo("Create a new SelvoVan Account", "https://cloud.vendor.example/Account/Register");
                    break;
                case TargetPages.CancelSubscription:
                    // On other platforms nothing is loaded, and the title is left unchanged.
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                        NavigateTo("How to Cancel Subscription", "https://support.google.com/googleplay/answer/7018481?co=GENIE.Platform%3DAndroid&oco=1");
                    else if (DeviceInfo.Platform == DevicePlatform.iOS)
                        NavigateTo("How to Cancel Subscription", "https://support.apple.com/en-au/HT202039");
                    break;
                case TargetPages.LanteTorProductPage:
                    NavigateTo("RS Dash ASR Product Page", "https://www.vendor.example/lantetor");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike NavigateTo, this leaves the back button, web view and activity indicator as they
        /// are.
        /// </summary>
        private void LoadWebContent(string pageTitle, Uri uri)
        {
            _viewModel.PageTitle = pageTitle;
            webView.Source = uri;
        }

        public void Back_Clicked(object sender, EventArgs e)
        {
            if (webView.CanGoBack)
                webView.GoBack();
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            await AppNav.Back();
        }
    }
}
