using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.OS;
using LanteTor.Tests.Service;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace LanteTor.Tests.Run
{
    /// <summary>
    /// The app in the Android host inside the test process, once per run: the host sets the phone up
    /// and starts MainActivity as it does from the start, against a service stand-in of its own;
    /// the app is signed in through its login page. Tests open the app's pages themselves on the
    /// main looper and look and touch through the host's commands.
    /// </summary>
    public static class AppOnHost
    {
        static readonly Lazy<WebApplication> _standIn = new Lazy<WebApplication>(Start);

        /// <summary>
        /// The host's data folder: its home is the tests' (AppScope), so the app and the tests of
        /// LanteTor.Shared share one Sqlite store, migrated once per process.
        /// </summary>
        public static string DataFolder => Path.GetDirectoryName(LanteTor.Tests.Shared.AppScope.Home);

        public static string StandInAddress => _standIn.Value.Urls.First();

        static WebApplication Start()
        {
            WebApplication standIn = ServiceStandIn.Program.Start(0);
            Environment.SetEnvironmentVariable("LANTETOR_SERVICE_ADDRESS", standIn.Urls.First());
            Environment.SetEnvironmentVariable("LANTETOR_NETWORK_PROBE_ADDRESS", "127.0.0.1");
            AndroidHost.Program.Start(new[] { "--data", DataFolder }, () => new LanteTor.Droid.MainActivity());

            // Past the splash to the login page, as the start does once the splash ends.
            OnMain(() => Xamarin.Forms.Application.Current.MainPage = new LanteTor.Views.LoginPage());
            Do("type valueEmail " + StandInFixture.User, "type valuePassword " + StandInFixture.Password);
            Assert.True(SpinWait.SpinUntil(() => LanteTor.App.Account != null && OnMain(() => Xamarin.Forms.Application.Current.MainPage is LanteTor.MainPage), 10000), "signed in");
            return standIn;
        }

        /// <summary>
        /// Makes sure the app runs and is signed in.
        /// </summary>
        public static void Ensure() => _ = _standIn.Value;

        /// <summary>
        /// Host commands as typed; what the host printed.
        /// </summary>
        public static string Do(params string[] commands) => string.Concat(commands.Select(AndroidHost.Program.Command));

        /// <summary>
        /// Runs work on the main looper and hands back its result or its exception.
        /// </summary>
        public static T OnMain<T>(Func<T> work)
        {
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Looper.MainLooper.Post(() =>
                {
                    try { result = work(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                Assert.True(done.Wait(20000), "the main looper answers");
            }
            if (error != null) throw new AggregateException(error);
            return result;
        }

        public static void OnMain(Action work) => OnMain(() => { work(); return 0; });

        /// <summary>
        /// Waits for the screen to show strWanted (up to ten seconds); the screen, else the test
        /// fails with the screen shown.
        /// </summary>
        public static string Shows(string strWanted)
        {
            string strScreen = WaitForScreen(e => e.Contains(strWanted));
            Assert.True(strScreen.Contains(strWanted), $"\"{strWanted}\" not in\n{strScreen}");
            return strScreen;
        }

        /// <summary>
        /// Shows the screen until it reads as wanted (up to ten seconds); the last screen shown.
        /// </summary>
        public static string WaitForScreen(Func<string, bool> wanted)
        {
            string strScreen = null;
            for (int i = 0; i < 40 && !wanted(strScreen = Do("show")); i++)
                Thread.Sleep(250);
            return strScreen;
        }
    }
}
