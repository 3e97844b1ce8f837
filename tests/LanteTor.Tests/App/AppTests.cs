using LanteTor.Shared.Enums;
using SyreBex.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace LanteTor.Tests.App
{
    /// <summary>
    /// App's static rules: the runtime platform the storage and service are set up for, and when
    /// the cached account must be fetched again. Both tests set process-wide state (the Forms
    /// platform, App.Account), so they run in one collection, one at a time.
    /// </summary>
    [Collection("App statics")]
    public class AppTests
    {
        [Theory]
        [InlineData(Device.Android, RuntimePlatform.Android)]
        [InlineData(Device.iOS, RuntimePlatform.iOS)]
        [InlineData(Device.UWP, RuntimePlatform.UWP)]
        public void RuntimePlatform_FollowsTheFormsPlatform(string strFormsPlatform, RuntimePlatform expected)
        {
            Device.PlatformServices = new PlatformServices(strFormsPlatform);

            Assert.Equal(expected, LanteTor.App.RuntimePlatform);
        }

        [Fact]
        public void RuntimePlatform_RefusesAnyOtherPlatform()
        {
            Device.PlatformServices = new PlatformServices(Device.GTK);

            Assert.Throws<NotImplementedException>(() => LanteTor.App.RuntimePlatform);
        }

        [Fact]
        public void AccountStatus_IsFreshAfterAFetchUntilMarkedStaleOrTheLicenceExpires()
        {
            var account = new User_AccountViewModel() { License = new User_LicenseViewModel() { LicenseExpiresUTC = DateTime.UtcNow.AddDays(30) } };

            LanteTor.App.Account = account;
            Assert.False(LanteTor.App.IsAccountStatusStale);

            // A licence that has not expired leaves the status fresh
            LanteTor.App.CheckAccountStatusExpiry();
            Assert.False(LanteTor.App.IsAccountStatusStale);

            LanteTor.App.SetAccountStatusStale();
            Assert.True(LanteTor.App.IsAccountStatusStale);

            // A fresh fetch of an account whose licence has run out goes stale at the expiry check
            account.License.LicenseExpiresUTC = DateTime.UtcNow.AddMinutes(-1);
            LanteTor.App.Account = account;
            Assert.False(LanteTor.App.IsAccountStatusStale);
            LanteTor.App.CheckAccountStatusExpiry();
            Assert.True(LanteTor.App.IsAccountStatusStale);

            // With no account the status is always stale
            LanteTor.App.Account = null;
            Assert.True(LanteTor.App.IsAccountStatusStale);
        }

        /// <summary>
        /// The Forms platform as far as Device.RuntimePlatform needs it: its name.
        /// </summary>
        private class PlatformServices : IPlatformServices
        {
            public PlatformServices(string strRuntimePlatform)
            {
                RuntimePlatform = strRuntimePlatform;
            }

            public string RuntimePlatform { get; }

            public bool IsInvokeRequired => false;

            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

            public void BeginInvokeOnMainThread(Action action) => action();

            public Ticker CreateTicker() => throw new NotSupportedException();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => throw new NotSupportedException();

            public string GetMD5Hash(string input) => throw new NotSupportedException();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => throw new NotSupportedException();

            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

            public void QuitApplication() => throw new NotSupportedException();

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        }
    }
}
