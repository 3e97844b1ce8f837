/*
 * Hosts a web view that shows one of two remote pages, chosen from a picker, and decides whether
 * the device can display it. OnAppearing picks the starting page and subscribes to web navigation
 * and display changes; OnDisappearing removes both handlers. A picker selection runs LoadContent,
 * which hides the content, locks the controls and points the web view at a URL built from the base
 * address, the page's query path and the service access token. Each finished navigation and each
 * display change then runs UpdateControls, which checks resolution and orientation, then shows
 * either the web view or an explanatory label. The bLoadingContent flag keeps display changes from
 * updating the controls while a load is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AnalysePage : ContentPage
    {
        /// <summary>
        /// Set by LoadContent and cleared by UpdateControls, so display changes are ignored between
        /// a load starting and the next update.
        /// </summary>
        bool bLoadingContent = false;
        public enum TargetPage
        {
            RacingHistory,
            Analysis
        }

        public class AnalysePageItem
        {
            public TargetPage TargetPage { get; set; }
            public string QueryPath { get; set; }
            public string PageName { get; set; } = "RS Dash";
            /// <summary>
            /// Both enum values are handled, so every item gets a name and path; the "RS Dash"
            /// default would remain only for another value, with QueryPath left null.
            /// </summary>
            public AnalysePageItem( TargetPage targetPage )
            {
                TargetPage = targetPage;
                switch ( targetPage )
                {
                    case TargetPage.RacingHistory:
                        PageName = "Racing History";
                        QueryPath = "/App/RedirectToSessionHistory";
                        break;
                    case TargetPage.Analysis:
                        PageName = "Advanced Analysis";
                        QueryPath = "/App/RedirectToAnalysis";
                        break;
                }
            }

            public override string ToString()
            {
                return PageName;
            }
        }

        Uri _baseUri;
        TargetPage _initialPage;
        public List<AnalysePageItem> AvailablePages { get; set; } = new List<AnalysePageItem>();
        public AnalysePageItem SelectedPage { get; set; }
        public string PageTitle { get; set; } = "RS Dash";
        /// <summary>
        /// Opens on Analysis when the account's license flags include the analysis storage access
        /// flag, otherwise on Racing History.
        /// </summary>
        public AnalysePage() : this ( App.Account.License.AccessFlags.HasFlag( SyreBex.Enums.LicenseAccessFlags.SelvoVan_AnalysisStorage ) ? TargetPage.Analysis : TargetPage.RacingHistory )
        {
        }

        public AnalysePage( TargetPage initialPage )
        {
            _initialPage = initialPage;
            _baseUri = new Uri( "https://analysis-portal.example/" );

            AvailablePages = new List<AnalysePageItem>()
            {
                new AnalysePageItem( TargetPage.RacingHistory ),
                new AnalysePageItem( TargetPage.Analysis ),
            };

            InitializeComponent();

            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            webView.Navigated += WebView_Navigated;

            // Falls back to the first list entry if the requested page is missing, so a page is
            // still selected when the list is non-empty.
            SelectedPage = AvailablePages.Where( e => e.TargetPage == _initialPage ).FirstOrDefault();
            if ( SelectedPage == null )
            {
                SelectedPage = AvailablePages.FirstOrDefault();
            }

            OnPropertyChanged( nameof( SelectedPage ) );

            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
            Services.PopupManager.BeginShowPopup( this, Shared.Enums.CustomPopup.AnalysisRecommendUseDesktop );
        }

        protected override void OnDisappearing()
        {
            DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
            webView.Navigated -= WebView_Navigated;
            base.OnDisappearing();
        }

        private void DeviceDisplay_MainDisplayInfoChanged( object sender, DisplayInfoChangedEventArgs e )
        {
            if ( bLoadingContent )
            {
                return;
            }

            UpdateControls();
        }

        void LoadContent()
        {
            // Cleared again at the end of UpdateControls, which runs after the navigation this
            // method starts.
            bLoadingContent = true;

            webView.IsVisible = false;
            labelRequiresLandscape.IsVisible = false;
            activityIndicator.IsVisible = true;
            valuePage.IsEnabled = false;
            btnDropdownPage.IsEnabled = false;
            btnBack.IsEnabled = false;

            // The title falls back to "RS Dash" when nothing is selected.
            PageTitle = SelectedPage?.PageName ?? "RS Dash";
            OnPropertyChanged( nameof( PageTitle ) );
            // The query path starts with "/", so it resolves against the host root of the base
            // address; the access token rides along as a query parameter.
            webView.Source = new Uri( _baseUri, $"{SelectedPage?.QueryPath}?token={Services.SelvoVan.Service.AccessToken}" );
        }

        protected override bool OnBackButtonPressed()
        {
            Back_Clicked( this, EventArgs.Empty );
            // Returning true consumes the hardware back press, so it steps back through web
            // history instead of leaving the page.
            return true;
        }

        void WebView_Navigated( object sender, WebNavigatedEventArgs e )
        {
            UpdateControls();
        }

        /// <summary>
        /// Analysis always needs landscape; Racing History needs it only when the screen's shorter
        /// side is below MinWidthForRacingHistory, so a wide enough screen can stay in portrait.
        /// </summary>
        bool _requiresRotationToLandscape => SelectedPage.TargetPage switch {
            TargetPage.Analysis => DeviceDisplay.MainDisplayInfo.Orientation != DisplayOrientation.Landscape,
            TargetPage.RacingHistory => DeviceDisplay.MainDisplayInfo.Orientation != DisplayOrientation.Landscape && (Math.Min( App.PlatformScreenWidth, App.PlatformScreenHeight ) < App.MinWidthForRacingHistory),
            _ => false
        };

        string _requiresRotationToLandscapeMessage => Shared.Strings.Message_Description_RotateToLandscape;

        /// <summary>
        /// Uses the longer side as width and the shorter as height, so the result does not depend
        /// on orientation: with minimums of 1000 by 600, an 800 by 1200 screen passes as 1200 by
        /// 800.
        /// </summary>
        bool _requiresHigherResolution => SelectedPage.TargetPage switch {
                TargetPage.Analysis => (Math.Max( App.PlatformScreenWidth, App.PlatformScreenHeight ) < App.MinWidthForAnalysis || Math.Min( App.PlatformScreenWidth, App.PlatformScreenHeight ) < App.MinHeightForAnalysis),
        TargetPage.RacingHistory => (Math.Max( App.PlatformScreenWidth, App.PlatformScreenHeight ) < App.MinWidthForRacingHistory),
                _ => false
        };
        string _requiresHigherResolutionMessage => SelectedPage?.TargetPage switch {
                TargetPage.Analysis => string.Format( Shared.Strings.Message_Description_AnalysisResolutionTooSmall, App.MinWidthForAnalysis, App.MinHeightForAnalysis ),
        TargetPage.RacingHistory => string.Format( Shared.Strings.Message_Description_RacingHistoryResolutionTooSmall, App.MinWidthForRacingHistory ),
                _ => string.Empty
        };

        void UpdateControls()
        {
            Device.BeginInvokeOnMainThread( () =>
            {
                // The resolution check goes first because rotating cannot fix a screen that is too
                // small.
                if (_requiresHigherResolution)
                {
                    webView.IsVisible = false;
                    labelRequiresLandscape.Text = _requiresHigherResolutionMessage;
                    labelRequiresLandscape.IsVisible = true;
                }
                else if ( _requiresRotationToLandscape )
                {
                    webView.IsVisible = false;
                    labelRequiresLandscape.Text = _requiresRotationToLandscapeMessage;
                    labelRequiresLandscape.IsVisible = true;
                }
                else
                {
                    webView.IsVisible = true;
                    labelRequiresLandscape.IsVisible = false;
                }

                valuePage.IsEnabled = true;
                btnDropdownPage.IsEnabled = true;
                activityIndicator.IsVisible = false;
                btnBack.IsEnabled = webView.CanGoBack;
            } );

            // Cleared once the update is queued, before the queued UI work runs.
            bLoadingContent = false;
        }

        public void Back_Clicked( object sender, EventArgs e )
        {
            if ( webView.CanGoBack )
            {
                webView.GoBack();
            }
        }

        async void btnClose_Clicked( object sender, EventArgs e )
        {
            await AppNav.Return();
        }

        void btnDropdownPage_Clicked( object sender, EventArgs e )
        {
            // Focusing the picker is how this button opens its list of pages.
            valuePage.Focus();
        }

        private void valuePage_SelectedIndexChanged( object sender, EventArgs e )
        {
            SelectedPage = (AnalysePageItem)valuePage.SelectedItem;
            // A cleared selection yields null, and no load is started.
            if ( SelectedPage == null )
            {
                return;
            }

            LoadContent();
        }
    }
}
