// Part of the stand-in for the Android platform of Xamarin.Forms: the IPlatformServices that
// Forms.Init gives Device.PlatformServices. Runtime platform "Android"; main-thread work and timers
// on the main looper; sizes of native views measured from their text (NativeSizes.cs); named font
// sizes on Android's scale; URIs opened through Xamarin.Essentials' Launcher; streams fetched over
// HTTP; the application's file store in its local data folder.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient _http = new HttpClient();

        private readonly global::Android.App.Activity _activity;

        public AndroidPlatformServices(global::Android.App.Activity activity)
        {
            _activity = activity;
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public bool IsInvokeRequired
        {
            get { return !Looper.MainLooper.IsCurrentThread; }
        }

        public OSAppTheme RequestedTheme
        {
            // Always Light in this stub; Xamarin.Forms on Android reads the device's night-mode
            // setting and can report Dark.
            get { return OSAppTheme.Light; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            Looper.MainLooper.Post(action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    Looper.MainLooper.PostDelayed(Tick, interval);
            }

            Looper.MainLooper.PostDelayed(Tick, interval);
        }

        public Ticker CreateTicker()
        {
            return new LooperTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // Android's type scale, in scaled pixels (here one per device-independent unit).
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            // No system colours are named on this device.
            return Color.Default;
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return NativeSizes.Measure(view, widthConstraint, heightConstraint);
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await _http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new AppFileStore(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "IsolatedStorage"));
        }

        public void OpenUriAction(Uri uri)
        {
            Xamarin.Essentials.Launcher.OpenAsync(uri);
        }

        public void QuitApplication()
        {
            _activity.Finish();
        }

        /// <summary>
        /// Animation ticks on the main looper, about every 16 ms (a display refresh) while enabled.
        /// </summary>
        private sealed class LooperTicker : Ticker
        {
            private int _iGeneration;

            protected override void EnableTimer()
            {
                int iGeneration = ++_iGeneration;

                void Tick()
                {
                    if (iGeneration != _iGeneration)
                        return;
                    SendSignals();
                    // A fixed 16 ms step here; Xamarin.Forms' Android ticker is driven by a
                    // ValueAnimator, which follows the display's frames.
                    Looper.MainLooper.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
                }

                Looper.MainLooper.Post(Tick);
            }

            protected override void DisableTimer()
            {
                _iGeneration++;
            }
        }

        /// <summary>
        /// The application's file store: paths relative to folder.
        /// </summary>
        private sealed class AppFileStore : IIsolatedStorageFile
        {
            private readonly string _strFolder;

            public AppFileStore(string strFolder)
            {
                _strFolder = strFolder;
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path)
            {
                return Task.FromResult(Directory.Exists(Full(path)));
            }

            public Task<bool> GetFileExistsAsync(string path)
            {
                return Task.FromResult(File.Exists(Full(path)));
            }

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
            {
                return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            {
                return OpenFileAsync(path, mode, access, FileShare.Read);
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                string strFull = Full(path);
                Directory.CreateDirectory(Path.GetDirectoryName(strFull));
                return Task.FromResult<Stream>(new FileStream(strFull, mode, access, share));
            }

            private string Full(string path)
            {
                return Path.Combine(_strFolder, path);
            }
        }
    }

    /// <summary>
    /// The system resources Application asks for: Device.Styles' text styles on Android's type scale.
    /// </summary>
    internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = TextStyle(NamedSize.Title);
            resources[Device.Styles.SubtitleStyleKey] = TextStyle(NamedSize.Subtitle);
            resources[Device.Styles.BodyStyleKey] = TextStyle(NamedSize.Body);
            resources[Device.Styles.CaptionStyleKey] = TextStyle(NamedSize.Caption);
            resources[Device.Styles.ListItemTextStyleKey] = TextStyle(NamedSize.Medium);
            resources[Device.Styles.ListItemDetailTextStyleKey] = TextStyle(NamedSize.Small);
            return resources;
        }

        private static Style TextStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }
}
