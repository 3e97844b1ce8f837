/*
 * Android entry activity that registers process-wide exception handlers, starts the popup,
 * Essentials, Forms and image-caching libraries, loads the shared App and records the screen size
 * in device-independent units. It keeps the window in immersive full-screen mode by reapplying the
 * flags on create, on resume and on every global focus change. That last trigger comes from the
 * focus listener attached in the SetContentView overrides. Exceptions reaching the handlers are
 * wrapped, written to the shared logger and the Android log, and then the calling thread is held
 * for five seconds.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Rg.Plugins.Popup;
using Xamarin.Essentials;

namespace LanteTor.Droid
{
    [Activity(Label = "LanteTor", Icon = "@mipmap/icon", Theme = "@style/MainTheme",
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity,
                                ViewTreeObserver.IOnGlobalFocusChangeListener
    {
        /// <summary>
        /// Assigned at the start of OnCreate, so it refers to the most recently created instance
        /// and is null before any activity exists.
        /// </summary>
        public static MainActivity MainActivityInstance { get; private set; }

        #region "FullScreen Attempts"

        protected override void OnCreate(Bundle savedInstanceState)
        {
            MainActivityInstance = this;

            // Both layouts are assigned before base.OnCreate and LoadApplication run, so the Forms
            // setup below can use them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);
            // Logging starts before the exception handlers are attached, so LogUnhandledException
            // can find an initialised logger.
            InitLogging();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            Popup.Init(this);

            Platform.Init(this, savedInstanceState);
            // Only adds the basic full-screen window flag; the navigation-hiding UI flags come
            // later from SetFullscreenFlags, after the app is loaded.
            Window.AddFlags(WindowManagerFlags.Fullscreen);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(enableFastRenderer: true);
            FFImageLoading.Forms.Platform.CachedImageRenderer.InitImageViewHandler();
            LoadApplication(new App());

            SetFullscreenFlags();

            // Raw pixels are divided by density and truncated. For example, 1080 x 2340 pixels at
            // density 2.75 gives a width of 392 and a height of 850. The values follow the
            // orientation at launch.
            App.PlatformScreenHeight = (int)(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density);
            App.PlatformScreenWidth = (int)(DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density);
            App.PlatformScreenDensity = (decimal)DeviceDisplay.MainDisplayInfo.Density;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Essentials must receive the result, or its pending permission requests never
            // complete.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // Popups get the back press first, and the base back behaviour runs only if no popup
            // consumes it.
            Popup.SendBackPressed(base.OnBackPressed);
        }

        /// <summary>
        /// Sets the app to full screen mode (no taskbar, no softbuttons).
        /// </summary>
        protected void SetFullscreenFlags()
        {
            // Failures are only logged, so lifecycle and focus callbacks that call this are never
            // interrupted.
            try
            {
                // Set full screen mode ***************
                var attrs = Window.Attributes;
                attrs.Flags |= WindowManagerFlags.Fullscreen;
                Window.Attributes = attrs;

                // Set Hide Navigation and full screen ***************
                var uiOptions = (int)Window.DecorView.SystemUiVisibility;
                // The new flags are ORed onto the current visibility, so flags already set stay in
                // place.
                var newUiOptions = uiOptions;


                newUiOptions |= (int)SystemUiFlags.HideNavigation;
                // Sticky immersive mode lets a swipe show the bars briefly, after which they hide
                // again without app action.
                newUiOptions |= (int)SystemUiFlags.ImmersiveSticky;
                newUiOptions |= (int)SystemUiFlags.Fullscreen;
                newUiOptions |= (int)SystemUiFlags.LayoutStable;
                newUiOptions |= (int)SystemUiFlags.LayoutHideNavigation;
                newUiOptions |= (int)SystemUiFlags.LayoutFullscreen;
                

                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)newUiOptions;
            }
            catch (Exception exception)
            {
                LogUnhandledException(exception);
            }
        }

        public override void SetContentView(View view)
        {
            base.SetContentView(view);

            try
            {
                // The activity itself is the listener, and it is added each time a content view is
                // set.
                if (view?.ViewTreeObserver != null)
                {
                    view.ViewTreeObserver.AddOnGlobalFocusChangeListener(this);
                }
            }
            catch (Exception exception)
            {
                LogUnhandledException(exception);
            }
        }

        /// <summary>
        /// Same listener registration as the single-argument overload, for callers that pass layout
        /// parameters.
        /// </summary>
        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            base.SetContentView(view, @params);

            try
            {
                if (view?.ViewTreeObserver != null)
                {
                    view.ViewTreeObserver.AddOnGlobalFocusChangeListener(this);
                }
            }
            catch (Exception exception)
            {
                LogUnhandledException(exception);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="T:Android.App.Activity" /> is resumed from a suspended state.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // The bars can come back while the activity is in the background, so the flags are
            // reapplied each time it returns.
            SetFullscreenFlags();
        }

        /// <summary>
        /// Called when the current global focus changes.
        /// </summary>
        /// <param name="oldFocus">Old focus.</param>
        /// <param name="newFocus">New focus.</param>
        public void OnGlobalFocusChanged(View oldFocus, View newFocus)
        {
            // Focus moves, such as the keyboard or dialogs appearing, can bring the bars back, so
            // every change reapplies the flags.
            SetFullscreenFlags();
        }

        #endregion

        #region "Logging, etc"

        private void InitLogging()
        {
            try
            {
                // Logs go to a "Logs" subfolder of the app's personal folder.
                var docPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                var LogPath = Path.Combine(docPath, "Logs");

                var verInfo = new VersionAndBuild();

                // The Initialised check keeps a second OnCreate from initialising again, and any
                // error is swallowed so startup continues without logging.
                if (!SelroLix.Shared.Logging.LogFactory.Initialised)
                    SelroLix.Shared.Logging.LogFactory.Initialise($"[Android] LanteTor {verInfo.GetDisplayVersion()}", LanteTor.Helpers.DeviceIDHelper.DeviceID, LogPath, null);
            }
            catch (Exception exception)
            {
            }
        }


        private static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            // Marking the exception observed stops the runtime from escalating it once it has been
            // logged here.
            unobservedTaskExceptionEventArgs.SetObserved();
            var Ex = new Exception("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception);
            LogUnhandledException(Ex);
        }

        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            // If ExceptionObject is not an Exception, the cast gives null and the wrapper has no
            // inner exception.
            var Ex = new Exception("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception);
            LogUnhandledException(Ex);
        }

        /// <summary>
        /// Logs an exception using the native platform service
        /// </summary>
        /// <param name="exception">The exception instance</param>
        internal static void LogUnhandledException(Exception exception)
        {
            try
            {
                var Log = SelroLix.Shared.Logging.LogFactory.CreateLogger(SyreBex.AppLogging.LogCategory.General, prefix:"[Application]", traceID:"");
                Log.AddExceptionLog("Unhandled Exception", exception);

                var message = $"Time: {DateTime.Now}\r\nError: Unhandled Exception\r\n{exception}";
                Android.Util.Log.Error("Crash Report", message);
                // Blocks the calling thread for five seconds before returning, which includes the
                // UI thread when it is called from there.
                Task.Delay(TimeSpan.FromSeconds(5)).Wait();
            }
            catch
            {
                // just suppress any error logging exceptions    
            }
        }

        #endregion



    }
}
