using LanteTor.Shared.Enums;
using LanteTor.Shared.Models;
using LanteTor.Shared.Services;
using SyreBex.BindingModels;
using SyreBex.Helpers;
using SyreBex.Sync;
using SyreBex.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TelemetryProcessing;
using Xunit;

namespace LanteTor.Tests.Shared
{
    /// <summary>
    /// LanteTor.Shared reads the service address (LANTETOR_SERVICE_ADDRESS) and its folders (HOME) from the
    /// process, so these tests run alone, after the parallel ones.
    /// </summary>
    [CollectionDefinition("Shared", DisableParallelization = true)]
    public class SharedCollection
    {
    }

    /// <summary>
    /// Points the process at a stand-in and at a temporary home folder (with Documents, where LanteTor.Shared
    /// keeps its settings and its Sqlite store on Android) for one test, and back afterwards. The
    /// home folder is one per test run: LanteTor.Shared migrates its store once per process (the app run in the
    /// host inside the test process has the same home).
    /// </summary>
    public sealed class AppScope : IDisposable
    {
        static readonly Lazy<string> _home = new Lazy<string>(() =>
        {
            string strHome = Path.Combine(Path.GetTempPath(), "lantetor-tests", "run-" + Guid.NewGuid().ToString("N"), "home");
            Directory.CreateDirectory(Path.Combine(strHome, "Documents"));
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Path.GetDirectoryName(strHome), true); } catch (IOException) { } };
            return strHome;
        });

        readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");
        readonly string _oldAddress = Environment.GetEnvironmentVariable("LANTETOR_SERVICE_ADDRESS");

        public static string Documents => Path.Combine(_home.Value, "Documents");

        /// <summary>
        /// The home folder; the app in the host (Run/AppOnHost) lives in it too.
        /// </summary>
        public static string Home => _home.Value;

        public AppScope(string serviceAddress)
        {
            Environment.SetEnvironmentVariable("HOME", _home.Value);
            Environment.SetEnvironmentVariable("LANTETOR_SERVICE_ADDRESS", serviceAddress);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _oldHome);
            Environment.SetEnvironmentVariable("LANTETOR_SERVICE_ADDRESS", _oldAddress);
        }
    }

    /// <summary>
    /// The app's service client as LanteTor's subclass makes it (platform android), opening the base's
    /// sign-in and, like LanteTor, the licence update through the signed-in token.
    /// </summary>
    public class TestSelvoVanService : SelvoVanServiceBase
    {
        public TestSelvoVanService() : base("android", "device-1", "RSDASR", "1.0") { }

        public new Task<(bool success, string errorMsg)> ValidateCredentials(string username, string password) => base.ValidateCredentials(username, password);

        public async Task<(bool success, string errorMessage)> UpdateLicenses(List<Licensing_PurchaseVerificationBindingModel> purchases)
        {
            var result = await new UserAccountHelper(_tokenHelper).UpdateLicenses(purchases);
            return (result.Success, result.ErrorMessage);
        }
    }

    /// <summary>
    /// The app's service factory as LanteTor's subclass joins it: the signed-in client's sync interface
    /// and dashboard helper, the account's licence and settings, and the Sqlite store (Android).
    /// </summary>
    public class TestServiceFactory : ServiceFactoryBase
    {
        readonly TestSelvoVanService _service;
        readonly User_AccountViewModel _account;

        public TestServiceFactory(TestSelvoVanService service, User_AccountViewModel account)
        {
            _service = service;
            _account = account;
        }

        protected override AppVersionInfo ResolveAppInfo() => new AppVersionInfo("RSDASR", "1.0", "device-1");
        protected override User_LicenseViewModel ResolveUserLicense() => _account?.License;
        protected override ILocalTelemetryStorageInterface ResolveStorageInterface() => new LocalTelemetryStorageInterface(RuntimePlatform.Android);
        protected override SyncInterface_Telemetry ResolveTelemetrySyncInterface() => _service.CreateSyncInterface();
        protected override DashboardHelper ResolveDashboardHelper() => _service.CreateDashboardHelper();
        protected override User_SettingsBindingModel ResolveUserSettings() => _account?.Settings ?? new User_SettingsBindingModel();
    }
}
