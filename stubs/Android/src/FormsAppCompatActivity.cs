// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity (the Android platform of
// Xamarin.Forms), the members LanteTor.Droid's MainActivity uses and overrides. LoadApplication shows the app
// on the host's screen: the application's MainPage with its modal pages above it (this activity
// is the application's modal navigation), each laid out by Xamarin.Forms in the screen less the
// system bars the window shows, again whenever a page is shown, the screen turns or the window's
// bars change; and the alerts the app shows (Page.DisplayAlert) above them. A page that comes
// into view gets Appearing and the one it covers Disappearing; a new MainPage closes the modal
// pages. The app hears start, sleep and resume from the activity's lifecycle. Back cancels an
// alert, else goes to the top page (a modal page that does not handle it is closed), then to
// Android, which finishes the activity.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private readonly List<Page> _modalPages = new List<Page>();
        private readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        private Application _application;
        private Page _mainPage;
        private bool _bStarted;
        private bool _bPaused;
        private bool _bLayoutPending;

        public FormsAppCompatActivity()
        {
            Navigation = new ModalNavigation(this);
        }

        /// <summary>
        /// The layout resource of the tab bar that tabbed pages show.
        /// </summary>
        public static int TabLayoutResource { get; set; }

        /// <summary>
        /// The layout resource of the toolbar that navigation pages show.
        /// </summary>
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Host hook: the part of the screen pages are laid out in, in device-independent units:
        /// the screen less the status bar (24 at the top) and the navigation bar (48 at the
        /// bottom, or at the right of a turned screen) while the window shows them.
        /// </summary>
        public Rectangle ContentBounds
        {
            get
            {
                DisplayInfo display = DeviceDisplay.MainDisplayInfo;
                double dblWidth = display.Width / display.Density;
                double dblHeight = display.Height / display.Density;
                double dblTop = Window.ShowsStatusBar ? 24 : 0;
                bool bNavigationBar = Window.ShowsNavigationBar;
                bool bLandscape = dblWidth > dblHeight;
                return new Rectangle(0, dblTop,
                    dblWidth - (bNavigationBar && bLandscape ? 48 : 0),
                    dblHeight - dblTop - (bNavigationBar && !bLandscape ? 48 : 0));
            }
        }

        /// <summary>
        /// Host hook: the alerts the app shows (Page.DisplayAlert) above its pages, oldest first,
        /// until the host answers them with Answer.
        /// </summary>
        public IReadOnlyList<AlertArguments> Alerts
        {
            get { return _alerts.ToList(); }
        }

        /// <summary>
        /// Host hook: closes alert with its accept button (bAccept) or its cancel button.
        /// </summary>
        public void Answer(AlertArguments alert, bool bAccept)
        {
            if (_alerts.Remove(alert))
                alert.SetResult(bAccept);
        }

        /// <summary>
        /// The application's modal navigation (its NavigationProxy's inner navigation).
        /// </summary>
        internal ModalNavigation Navigation { get; }

        /// <summary>
        /// Shows application in the activity.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            application.NavigationProxy.Inner = Navigation;
            application.PropertyChanged += OnApplicationPropertyChanged;
            DeviceDisplay.MainDisplayInfoChanged += (sender, e) => ScheduleLayout();
            Window.Changed += (sender, e) => ScheduleLayout();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _alerts.Add(alert));

            SetContentView(new global::Android.Views.View());
            Looper.MainLooper.Post(() => ShowMainPage(_application.MainPage));
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_bStarted)
            {
                _bStarted = true;
                _application.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application != null && _bPaused)
            {
                _bPaused = false;
                _application.SendResume();
            }
        }

        protected override void OnPause()
        {
            if (_application != null)
            {
                _bPaused = true;
                _application.SendSleep();
            }
            base.OnPause();
        }

        public override void OnBackPressed()
        {
            AlertArguments alert = _alerts.LastOrDefault();
            if (alert != null)
            {
                Answer(alert, false);
                return;
            }
            Page top = _modalPages.LastOrDefault();
            if (top != null)
            {
                if (!top.SendBackButtonPressed())
                    _application.NavigationProxy.PopModalAsync();
                return;
            }
            if (_mainPage != null && _mainPage.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                ShowMainPage(_application.MainPage);
        }

        private void ShowMainPage(Page page)
        {
            if (page == _mainPage)
                return;

            Page covered = TopPage;
            foreach (Page modal in _modalPages)
                modal.Parent = null;
            _modalPages.Clear();
            _mainPage = page;
            Reveal(covered, page);
        }

        /// <summary>
        /// The page in view: the top modal page, else MainPage.
        /// </summary>
        private Page TopPage
        {
            get { return _modalPages.LastOrDefault() ?? _mainPage; }
        }

        /// <summary>
        /// Lays the pages out and tells covered and shown that one went out of view and the other
        /// came in.
        /// </summary>
        private void Reveal(Page covered, Page shown)
        {
            if (shown != null)
                NativeViews.Attach(shown);
            LayoutPages();
            if (covered != null && covered != shown)
                covered.SendDisappearing();
            if (shown != null && shown != covered)
                shown.SendAppearing();
        }

        private void ScheduleLayout()
        {
            if (_bLayoutPending)
                return;
            _bLayoutPending = true;
            Looper.MainLooper.Post(() =>
            {
                _bLayoutPending = false;
                LayoutPages();
            });
        }

        private void LayoutPages()
        {
            Rectangle bounds = ContentBounds;
            foreach (Page page in new[] { _mainPage }.Concat(_modalPages).Where(e => e != null))
                page.Layout(bounds);
        }

        /// <summary>
        /// The application's modal pages, shown above MainPage. Pushing a page on Android's root
        /// (outside a NavigationPage) is not supported.
        /// </summary>
        internal sealed class ModalNavigation : INavigation
        {
            private const string strNotSupported = "Page navigation is not supported on Android's root; use a NavigationPage.";

            private readonly FormsAppCompatActivity _activity;

            public ModalNavigation(FormsAppCompatActivity activity)
            {
                _activity = activity;
            }

            public IReadOnlyList<Page> ModalStack
            {
                get { return _activity._modalPages.ToList(); }
            }

            public IReadOnlyList<Page> NavigationStack
            {
                get { return new List<Page>(); }
            }

            public Task PushModalAsync(Page page)
            {
                return PushModalAsync(page, true);
            }

            public Task PushModalAsync(Page page, bool animated)
            {
                Page covered = _activity.TopPage;
                page.Parent = _activity._application;
                page.NavigationProxy.Inner = _activity._application.NavigationProxy;
                _activity._modalPages.Add(page);
                _activity.Reveal(covered, page);
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync()
            {
                return PopModalAsync(true);
            }

            public Task<Page> PopModalAsync(bool animated)
            {
                Page page = _activity._modalPages.LastOrDefault();
                if (page == null)
                    return Task.FromException<Page>(new InvalidOperationException("There is no modal page to pop."));

                _activity._modalPages.RemoveAt(_activity._modalPages.Count - 1);
                _activity.Reveal(page, _activity.TopPage);
                page.Parent = null;
                return Task.FromResult(page);
            }

            public Task PushAsync(Page page)
            {
                return NotSupported();
            }

            public Task PushAsync(Page page, bool animated)
            {
                return NotSupported();
            }

            public Task<Page> PopAsync()
            {
                return NotSupported<Page>();
            }

            public Task<Page> PopAsync(bool animated)
            {
                return NotSupported<Page>();
            }

            public Task PopToRootAsync()
            {
                return NotSupported();
            }

            public Task PopToRootAsync(bool animated)
            {
                return NotSupported();
            }

            public void InsertPageBefore(Page page, Page before)
            {
                throw new InvalidOperationException(strNotSupported);
            }

            public void RemovePage(Page page)
            {
                throw new InvalidOperationException(strNotSupported);
            }

            private static Task NotSupported()
            {
                return NotSupported<object>();
            }

            private static Task<T> NotSupported<T>()
            {
                return Task.FromException<T>(new InvalidOperationException(strNotSupported));
            }
        }
    }
}
