/*
 * Acts as the Xamarin.Forms application object and holds app-wide static state: start parameters
 * loaded from saved settings, the signed-in account and how fresh its status is, a background
 * image picked at random for the current orientation, and a screen scale factor. Lifecycle hooks
 * tie these together. OnSleep records the suspend time. OnResume marks the account stale, clears
 * the remote-subscription flag after a day, resets the background after an hour away and may start
 * the weekly app-version check. Account staleness rests on one timestamp, which the Account setter
 * sets to now and SetAccountStatusStale pushes back to DateTime.MinValue. The background and
 * remote checks swallow their own exceptions.
 */
using LanteTor.Helpers;
using LanteTor.Interfaces;
using LanteTor.Services;
using LanteTor.Shared.Enums;
using LanteTor.Shared.Models;
using LanteTor.Shared.Services;
using SyreBex.BindingModels;
using SyreBex.Enums;
using SyreBex.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using TelemetryEngine.Telemetry;
using TelemetryProcessing;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: ResourcePackage("LanteTor.Resources.medialibrary.selrolix")]

namespace LanteTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Resource paths for landscape backgrounds, one of which BackgroundImage picks at random.
        /// The array must not be empty: Random.Next(0, 0) returns 0, and the lookup at that index
        /// would then throw.
        /// </summary>
        static string[] _bgLandscape = new string[] {
            "resource://LanteTor.Resources.bg_landscape_154571201.jpg",
            "resource://LanteTor.Resources.bg_landscape_154571210.jpg",
            "resource://LanteTor.Resources.bg_landscape_754585720.jpg",
            "resource://LanteTor.Resources.bg_landscape_1428158090.jpg",
            "resource://LanteTor.Resources.bg_landscape_1627617640a.jpg",
            "resource://LanteTor.Resources.bg_landscape_1627617640b.jpg",
            "resource://LanteTor.Resources.bg_landscape_1694619286.jpg"
        };

        /// <summary>
        /// Portrait counterpart with its own length; the two arrays need not match in size or
        /// order.
        /// </summary>
        static string[] _bgPortrait = new string[] {
            "resource://LanteTor.Resources.bg_portrait_154571201.jpg",
            "resource://LanteTor.Resources.bg_portrait_154571210.jpg",
            "resource://LanteTor.Resources.bg_portrait_754585720.jpg",
            "resource://LanteTor.Resources.bg_portrait_1428158090.jpg",
            "resource://LanteTor.Resources.bg_portrait_1627617640a.jpg",
            "resource://LanteTor.Resources.bg_portrait_1694619286.jpg"
        };
        /// <summary>
        /// Cached pick plus the orientation it was made for. A null value forces a fresh pick,
        /// which OnResume uses after a long absence.
        /// </summary>
        static string _bgImage = null;
        static bool _bgIsPortrait = false;

        public static int MinWidthForRacingHistory = 768;    // min 5.5" tablet (iPhone 7 Plus)
        public static int MinWidthForAnalysis = 1366;
        public static int MinHeightForAnalysis = 768;        

        public static string AppCode { get { return "RSDASR"; } }

        /// <summary>
        /// Screen size in pixels, supplied from outside this class; while either value stays zero,
        /// PlatformScreenScale returns 1.
        /// </summary>
        public static int PlatformScreenHeight { get; set; }
        public static int PlatformScreenWidth { get; set; }
        public static decimal PlatformScreenDensity { get; set; }

        /// <summary>
        /// Maps the Xamarin.Forms platform string to the shared enum and throws for any other
        /// value, so unsupported platforms fail at first read.
        /// </summary>
        public static RuntimePlatform RuntimePlatform
        {
            get
            {
                switch (Xamarin.Forms.Device.RuntimePlatform)
                {
                    case Xamarin.Forms.Device.iOS:
                        return RuntimePlatform.iOS;
                    case Xamarin.Forms.Device.Android:
                        return RuntimePlatform.Android;
                    case Xamarin.Forms.Device.UWP:
                        return RuntimePlatform.UWP;
                    default:
                        throw new NotImplementedException("Platform not supported");
                }
            }
        }

        /// <summary>
        /// Start parameters shared with the startup flow; the constructor overwrites their fields
        /// from the last-launch settings.
        /// </summary>
        public static StartParams StartParams = new StartParams();
        /// <summary>
        /// Created in the App constructor; Logout dereferences it, so it must exist before Logout
        /// is called.
        /// </summary>
        public static SettingsService SettingsSvc = null;

        public static AudioHelper Audio { get; private set; } = null;

        public static bool HasPromptedForReview { get; set; } = false;

        public static bool RemoteSubscriptionChecked { get; private set; } = false;
        public static bool HasShownSelroLixAppForSubscribersThisSession { get; set; } = false;

        public static App_AppVersion AppUpdateInfo { get; private set; } = null;

        /// <summary>
        /// Starts at MinValue, so the first OnResume sees more than a day elapsed and clears
        /// RemoteSubscriptionChecked.
        /// </summary>
        static DateTime _lastRemoteSubscriptionCheckUTC = DateTime.MinValue;
        /// <summary>
        /// Guard flag that stops RefreshRemoteSubscriptionStatus from starting a second restore
        /// while one is running.
        /// </summary>
        static bool _bCheckingRemoteSubscription = false;
        static DateTime? _lastSuspendDateTimeUTC = null;
        static DateTime? _lastAppVersionCheckDateTimeUTC = null;

        static User_AccountViewModel _account = null;
        /// <summary>
        /// Time the account was last assigned, compared in IsAccountStatusStale; setting it to
        /// MinValue forces the status to read as stale.
        /// </summary>
        static DateTime _lastAccountStatusUpdateUTC = DateTime.MinValue;

        public static User_DeviceViewModel DeviceInfo = null;

        /// <summary>
        /// Raised with a null sender once CheckForAppUpdates finds a newer version and stores it in
        /// AppUpdateInfo.
        /// </summary>
        public static event EventHandler OnAppUpdateAvailable;

        public static string BackgroundImage
        {
            get
            {
                // trigger load of a new random background image if full screen resolution has changed (so portrait/landscape mode should update accordingly)
                bool bIsPortrait = false;
                // Any orientation other than Portrait, including an unknown one, counts as
                // landscape.
                if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait)
                    bIsPortrait = true;

                // Picks again only on first use or after an orientation change, so repeated reads
                // in one orientation return the same image.
                if (string.IsNullOrEmpty(_bgImage) || _bgIsPortrait != bIsPortrait)
                {
                    // Seeded from the tick count cast to int. The upper bound to Next is
                    // exclusive, so the index covers every entry, e.g. 0 to 5 for the six portrait
                    // images.
                    var generator = new Random((int)DateTime.Now.Ticks);

                    if (bIsPortrait)
                    {
                        int iSelectedImageIndex = generator.Next(0, _bgPortrait.Length);
                        _bgImage = _bgPortrait[iSelectedImageIndex];
                    }
                    else
                    {
                        int iSelectedImageIndex = generator.Next(0, _bgLandscape.Length);
                        _bgImage = _bgLandscape[iSelectedImageIndex];
                    }

                    _bgIsPortrait = bIsPortrait;
                }

                return _bgImage;
            }
        }

        public static double PlatformScreenScale
        {
            get
            {
                // Zero means the size has not been supplied yet, so no scaling is applied.
                if (PlatformScreenWidth == 0 || PlatformScreenHeight == 0)
                    return 1;

                int iMinWidthOffset = 360;
                int iMinHeightOffset = 480;

                double dblMinWidthScale = 1.0;
                double dblMinHeightScale = 1.0;

                // Finds the first step i where 360 + 60i reaches the shorter side and adds 0.05 to
                // the scale per step. For a 414-pixel side, i = 0 gives 360, which is too small,
                // and i = 1 gives 420, so the scale is 1.05.
                int iMinDim = Math.Min(PlatformScreenHeight, PlatformScreenWidth);
                for (int i = 0; i < 32; ++i)
                {
                    if ((iMinWidthOffset + (i * 60)) >= iMinDim)
                    {
                        dblMinWidthScale = 1 + (i * 0.05);
                        break;
                    }
                }

                // Same stepping from 480 against the longer side. For 896, i = 7 gives 900, so
                // this scale is 1.35 and the result is the smaller value, 1.05. A side beyond the
                // 32 steps (over 2220 short or 2340 long) leaves its scale at 1.0.
                int iMaxDim = Math.Max(PlatformScreenHeight, PlatformScreenWidth);
                for (int i = 0; i < 32; ++i)
                {
                    if ((iMinHeightOffset + (i * 60)) >= iMaxDim)
                    {
                        dblMinHeightScale = 1 + (i * 0.05);
                        break;
                    }
                }

                // Taking the minimum stops a long, narrow screen from scaling by its long side
                // alone.
                return Math.Min(dblMinWidthScale, dblMinHeightScale);
            }
        }

        public static bool HasCheckedForAppUpdateRecently
        {
            get
            {
                // False until a check has recorded a time; after that, true for seven days from
                // that time.
                if (_lastAppVersionCheckDateTimeUTC != null)
                {
                    return (DateTime.UtcNow.Subtract(_lastAppVersionCheckDateTimeUTC ?? DateTime.UtcNow).TotalDays < 7);
                }

                return false;
            }
        }

        // Do not cache the return value of this call, since it may change if user resubscribes within same app session
        public static bool IsAccountStatusStale
        {
            get
            {
                if (_account != null)
                {                    
                    // Math.Abs makes a clock set back by an hour or more read as stale too. After
                    // SetAccountStatusStale, the MinValue timestamp gives a huge span, so the
                    // result is stale.
                    double dblHours = Math.Abs(DateTime.UtcNow.Subtract(_lastAccountStatusUpdateUTC).TotalHours);
                    if (dblHours < 1)
                    {
                        return false;
                    }
                }
                
                // A null account is always reported as stale.
                return true;
            }
        }

        // Do not cache the return value of this call, since it may change if user resubscribes within same app session
        public static User_AccountViewModel Account { 
            get
            {
                return _account;
            }
            set
            {
                // Assigning any value, including null, stamps the time, but the status reads as
                // fresh for the next hour only when the value is not null.
                _account = value;
                _lastAccountStatusUpdateUTC = DateTime.UtcNow;
            }
        }

        // Do not cache the return value of this call, since it may change if user resubscribes within same app session
        public static bool IsAnalysisEnabled {
            get
            {
                // Requires a license object with the analysis-storage access flag; a null account
                // or license gives false.
                return (Account?.License != null && Account.License.AccessFlags.HasFlag(LicenseAccessFlags.SelvoVan_AnalysisStorage));
            }
        }

        public static SelroLixLicenseFlags RSDL
        {
            get
            {
                // Falls back to None when the account or license is missing, which makes
                // IsAppLicensed false.
                return Account?.License?.RSDL ?? SelroLixLicenseFlags.None;
            }
        }

        public static bool IsAppLicensed
        {
            get
            {
                // Any non-zero flag value counts as licensed.
                return RSDL > 0;
            }
        }

        public static void Logout(bool bClearUserName = false)
        {
            // Signs out of both services before the local credentials are cleared and saved.
            Services.SelvoVan.Service.Logout();
            ServiceFactory.Factory.Logout();

            if (bClearUserName)
                SettingsSvc.Settings.EncryptSelvoVanUserName("");

            SettingsSvc.Settings.EncryptSelvoVanPassword("");
            SettingsSvc.Save();

            // Resets subscription tracking, so the next resume or refresh treats the subscription
            // as never checked.
            RemoteSubscriptionChecked = false;
            _lastRemoteSubscriptionCheckUTC = DateTime.MinValue;
            _bCheckingRemoteSubscription = false;
            _lastSuspendDateTimeUTC = null;

            // The setter stamps the current time, so the call that follows is what pushes the
            // timestamp back to MinValue.
            Account = null;

            SetAccountStatusStale();
        }

        public static void SetAccountStatusStale()
        {
            _lastAccountStatusUpdateUTC = DateTime.MinValue;
        }

        /// <summary>
        /// Only marks the status stale once the license expiry has passed, after which
        /// IsAccountStatusStale reports true. It does not clear the account, and with no account or
        /// no expiry date nothing changes.
        /// </summary>
        public static void CheckAccountStatusExpiry()
        {
            // check if expired, since DateTime.UtcNow should always be greater than LicenseExpiresUTC after expiry            
            if (Account != null)
            {
                if (Account.License?.LicenseExpiresUTC.HasValue == true)
                {
                    if (DateTime.UtcNow > (Account.License.LicenseExpiresUTC.Value))
                    {
                        SetAccountStatusStale();
                    }
                }
            }
        }

        public App()
        {
            // Turns off iOS accessibility scaling for named font sizes before the XAML is loaded.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

            InitializeComponent();

            // Settings must be loaded before StartParams is filled from them and before
            // HasPromptedForReview is read.
            SettingsSvc = new SettingsService();
            StartParams.DashboardID = SettingsSvc.Settings.LastLaunch_DashboardID;
            // When a stored value is null, the StartParams default is kept. RecordingOption
            // instead falls back to OnlyWhenSelroLixRunning.
            StartParams.GameInterface = SettingsSvc.Settings.LastLaunch_GameInterface ?? StartParams.GameInterface;
            StartParams.ConsoleIPAddress = SettingsSvc.Settings.LastLaunch_ConsoleIPAddress;
            StartParams.CreateAsRSTXReader = SettingsSvc.Settings.LastLaunch_CreateAsRSTXReader ?? StartParams.CreateAsRSTXReader;
            // A missing recording option falls back to RecordingMethods.SessionHistory, not to the
            // current StartParams value.
            StartParams.RecordingOption = SettingsSvc.Settings.LastLaunch_RecordingOption ?? RecordingMethods.SessionHistory;

            // Fire-and-forget: the constructor does not wait for the telemetry store to be set up,
            // and the task swallows any failure.
            Task.Run(async () =>
            {
                await InitialiseLocalTelemetryStorageInterface();
            });

            HasPromptedForReview = SettingsSvc.Settings.HasPromptedForReview;

            Audio = new AudioHelper();

            // The startup page is created last, after settings, start parameters and audio are in
            // place.
            MainPage = new StartupPage(false);
        }

        /// <summary>
        /// Once AppUpdateInfo is null again, OnResume may schedule another check after its
        /// seven-day condition holds.
        /// </summary>
        public static void ClearAppUpdateNotification()
        {
            AppUpdateInfo = null;
        }

        /// <summary>
        /// Forces the local telemetry database to be set up by asking for a pending count with a
        /// null argument; the count is discarded and errors are ignored.
        /// </summary>
        static async Task InitialiseLocalTelemetryStorageInterface()
        {
            try
            {
                // Access LocalTelemetryStorageInterface to ensure database is setup (in a background thread)
                await new LocalTelemetryStorageInterface(RuntimePlatform).PendingCount(null);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Restores store purchases, and if any come back, marks the account stale.
        /// RemoteSubscriptionChecked and the check time are set only when the restore completes
        /// without throwing.
        /// </summary>
        public static async Task RefreshRemoteSubscriptionStatus()
        {
            try
            {
                if (!_bCheckingRemoteSubscription)
                {
                    _bCheckingRemoteSubscription = true;

                    LicensingHelper licence_helper = new LicensingHelper(null);

                    var purchases = await licence_helper.RestoreAllPurchases();
                    // A null or empty result leaves the account status as it is.
                    if (purchases != null && purchases.Count() > 0)
                    {
                        // If there are purchases, then stale status (so account status info is refreshed)                        
                        SetAccountStatusStale();
                    }

                    RemoteSubscriptionChecked = true;
                    _lastRemoteSubscriptionCheckUTC = DateTime.UtcNow;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Cleared even after an exception, so a failed restore does not block later
                // attempts.
                _bCheckingRemoteSubscription = false;
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        /// <summary>
        /// Records the suspend time that OnResume compares against.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            _lastSuspendDateTimeUTC = DateTime.UtcNow;
        }

        /// <summary>
        /// Every resume marks the account status stale, however short the time away.
        /// </summary>
        protected override void OnResume()
        {
            // Handle when your app resumes
            SetAccountStatusStale();

            // More than a day since the last restore clears the checked flag. Before the first
            // restore this always holds, because the time starts at MinValue.
            if (DateTime.UtcNow.Subtract(_lastRemoteSubscriptionCheckUTC).TotalDays > 1)
            {
                // periodically refresh remote subscription status within same app session (in case appstore sandbox subscription has changed)
                RemoteSubscriptionChecked = false; // RefreshRemoteSubscriptionStatus() resets to true
            }

            if (_lastSuspendDateTimeUTC.HasValue)
            {
                // Only an absence longer than an hour swaps the background and notifies views; a
                // shorter sleep keeps the current image.
                if (Math.Abs(DateTime.UtcNow.Subtract(_lastSuspendDateTimeUTC ?? DateTime.UtcNow).TotalHours) > 1)
                {
                    _bgImage = null;

                    // trigger handler to refresh any view UI
                    AppNav.OnResume();
                }
            }

            // Only check for app updates if no recent notifications are already pending
            if (AppUpdateInfo == null)
            {
                // periodically check for app update
                if (DateTime.UtcNow.Subtract(_lastAppVersionCheckDateTimeUTC ?? DateTime.UtcNow).TotalDays >= 7)
                {
                    // Reached only when a check time exists and is at least seven days old. With
                    // no recorded check, the null falls back to now and gives zero days, so no
                    // check starts from here.
                    Task.Run(async () =>
                    {
                        await CheckForAppUpdates();
                    });
                }
            }
        }

        /// <summary>
        /// Throttles itself to once per seven days. It stamps the time before the network call, so
        /// a failure or a null answer still waits out the full interval.
        /// </summary>
        public static async Task CheckForAppUpdates()
        {
            try
            {
                if (_lastAppVersionCheckDateTimeUTC != null)
                {
                    if (DateTime.UtcNow.Subtract(_lastAppVersionCheckDateTimeUTC ?? DateTime.UtcNow).TotalDays < 7)
                        return;
                }

                _lastAppVersionCheckDateTimeUTC = DateTime.UtcNow;

                App_AppVersion info = await Services.SelvoVan.Service.GetLatestAppVersion();
                if (info == null)
                    return;

                // Without a registered version provider there is nothing to compare against, so
                // the check ends quietly.
                IAppVersionAndBuild ver = DependencyService.Get<IAppVersionAndBuild>();
                if (ver == null)
                    return;

                // Compares major, then minor, then the server Revision against the local Build.
                // For example, server 2.3.0 against local 2.2.9 is newer by minor, while 2.2.9
                // against 2.3.0 is not.
                if (((info.MajorVersion > ver.Major)) || ((info.MajorVersion == ver.Major) && (info.MinorVersion > ver.Minor)) || ((info.MajorVersion == ver.Major) && (info.MinorVersion == ver.Minor) && (info.Revision > ver.Build)))
                {
                    // Storing the info also stops OnResume from scheduling further checks until
                    // ClearAppUpdateNotification runs.
                    AppUpdateInfo = info;

                    OnAppUpdateAvailable?.Invoke(null, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
