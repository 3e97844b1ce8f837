/*
 * Sets up the app at startup. It calls ZenderiaFileManager.CreateAllFolders, then registers
 * service factories with SimpleIoc. Next it applies the theme stylesheet and calls
 * InitializeComponent. The usage-stats service is registered last, and only if it is not already
 * registered.
 */
using LanteTor.Helpers;
using LanteTor.Interfaces;
using LanteTor.Services;
using LanteTor.Shared.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor
{
    public partial class App : Application
    {
        #region Public Fields

        /// <summary>
        /// The device orientation
        /// </summary>
        public static string DeviceOrientation = null;

        /// <summary>
        /// The iphone safe bounds
        /// </summary>
        public static Rectangle iPhoneSafeBounds = Rectangle.Zero;

        /// <summary>
        /// Scale variable
        /// </summary>
        public static double PlatformScreenScale = 1;

        #endregion Public Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            // Runs before any service is registered.
            ZenderiaFileManager.CreateAllFolders();
            SimpleIoc.Default.Register<IZenderiaFileManager>(() => new ZenderiaFileManager());
            SimpleIoc.Default.Register<IUserSettings>(() => new UserSettings());
            SimpleIoc.Default.Register<IVersionTracking>(() => new VersionTrackingService());
            SimpleIoc.Default.Register<ITelemetryStoreService>(() => new TelemetryStoreService());
            SimpleIoc.Default.Register<ICrashReportService>(() => new CrashReportService());

            // When a stylesheet is returned, it goes into a new ResourceDictionary under the key
            // "theme", and that dictionary replaces Resources before InitializeComponent runs.
            // When the result is null, Resources is left as it was.
            var stylesheetForTheme = ViewHelper.GetStyleSheetForTheme();
            if (null != stylesheetForTheme)
            {
                var resources = new ResourceDictionary();
                resources.Add("theme", stylesheetForTheme);
                Resources = resources;
            }

            InitializeComponent();

            // This check keeps any earlier registration of IUsageStatsService rather than adding a
            // second factory.
            if (SimpleIoc.Default.IsRegistered<IUsageStatsService>() == false)
                SimpleIoc.Default.Register<IUsageStatsService>(() => new UsageStatsService());
        }

        #endregion Public Constructors
    }
}
