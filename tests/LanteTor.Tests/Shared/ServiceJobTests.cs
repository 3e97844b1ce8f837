/*
 * Runs the account jobs against the in-process service from StandInFixture, through
 * TestSelvoVanService and the shared page view-model bases. The jobs are sign-in, account, device,
 * statistics, licences, licence history paging, settings, app version, refused trial and purchase
 * updates, and account deletion. Each test sets the environment with AppScope before creating
 * service objects. The deletion test uses its own service instance, so the class fixture keeps its
 * account.
 */
using LanteTor.Shared.Enums;
using LanteTor.Shared.ViewModels;
using LanteTor.Tests.Service;
using SyreBex.BindingModels;
using SyreBex.Enums;
using SyreBex.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelemetryEngine.Telemetry;
using TelemetryProcessing.Enums;
using Xunit;

namespace LanteTor.Tests.Shared
{
    /// <summary>
    /// The account jobs through LanteTor.Shared's service client and page view-model bases, against the stand-in.
    /// </summary>
    [Collection("Shared")]
    public class ServiceJobTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture _standIn;

        public ServiceJobTests(StandInFixture standIn) { _standIn = standIn; }

        /// <summary>
        /// Passes the account and active-licence loaders to the base. The delegate a =&gt; a()
        /// invokes directly each action the base hands it.
        /// </summary>
        class AccountPage : AccountPageViewModelBase
        {
            public AccountPage() : base(null) { }

            public Task Load(TestSelvoVanService service) =>
                ExecuteLoadItemsCommand(async () => (await service.GetAccount()).account, () => service.GetActiveLicenses(), a => a());
        }

        /// <summary>
        /// Wraps the history call so that every requested page number is appended to Pages, which
        /// shows when paging stops.
        /// </summary>
        class LicenseHistoryPage : LicenseHistoryPageViewModelBase
        {
            public readonly List<int> Pages = new List<int>();
            readonly Func<int, int, Task<List<Licensing_UserLicenseViewModel>>> _getHistory;

            public LicenseHistoryPage(TestSelvoVanService service)
            {
                _getHistory = (page, pageSize) => { Pages.Add(page); return service.GetLicenseHistory(page, pageSize); };
            }

            public Task Load() => ExecuteLoadItemsCommand(_getHistory, a => a());
            public Task NextPage() => ExecuteNextPageCommand(_getHistory, a => a());
        }

        static async Task<TestSelvoVanService> SignedIn()
        {
            var service = new TestSelvoVanService();
            Assert.True((await service.ValidateCredentials(StandInFixture.User, StandInFixture.Password)).success);
            return service;
        }

        [Fact]
        public async Task SignIn_ThenAccountDevicesStatisticsLicencesSettingsAndVersion()
        {
            using (new AppScope(_standIn.Address))
            {
                var service = new TestSelvoVanService();
                var refused = await service.ValidateCredentials(StandInFixture.User, "wrong-password");
                Assert.False(refused.success);
                Assert.False(string.IsNullOrEmpty(refused.errorMsg));
                // A refused sign-in must leave the client signed out and give a non-empty error
                // message.
                Assert.False(service.IsLoggedIn);
                Assert.True((await service.ValidateCredentials(StandInFixture.User, StandInFixture.Password)).success);

                var device = new User_DeviceBindingModel() { DeviceID = "device-1", DisplayName = "Test Phone" };
                // Loaders for account, device update and statistics. The device update supplies
                // DeviceName.
                var main = new MainPageViewModelBase(async () => (await service.GetAccount()).account, async () => (await service.UpdateDevice(device)).thisDevice,
                    async () => (await service.GetUserStatistics()).statistics, 0.01);
                await main.ExecuteLoadItemsCommand(a => a());
                Assert.Equal(StandInFixture.User, main.UserEmail);
                Assert.Equal("Test Phone", main.DeviceName);
                Assert.Equal("0", main.Statistic_Races);
                Assert.False(main.IsLicensed);
                Assert.Contains((await service.GetDevices()).devices, e => e.DeviceID == "device-1");

                var account = new AccountPage();
                await account.Load(service);
                // An account without licences still shows one entry, named "No Active
                // Subscription".
                Assert.Equal("No Active Subscription", Assert.Single(account.LanteTorLicenses).Name);
                Assert.False(account.HasOtherLicenses);

                // Page 1 and the empty page 2 are asked for; then the end is known.
                var history = new LicenseHistoryPage(service);
                await history.Load();
                await history.NextPage();
                await history.NextPage();
                // Only pages 1 and 2 are requested. After the empty page 2, the third NextPage
                // makes no request.
                Assert.Equal(new[] { 1, 2 }, history.Pages);
                Assert.Empty(history.Licenses);
                Assert.False(history.IsError);

                Assert.True((await service.UpdateUserSettings(new User_SettingsBindingModel() { UOM_Speed = UOM_Method_Speed.MPH })).success);
                // The MPH setting is read back through GetAccount, so it must have been stored by
                // the service.
                Assert.Equal(UOM_Method_Speed.MPH, (await service.GetAccount()).account.Settings.UOM_Speed);

                var version = await service.GetLatestAppVersion();
                // AnswerAppVersion is never called in this class, so the service's default answer
                // of 1.0 is expected.
                Assert.Equal((1, 0), (version.MajorVersion, version.MinorVersion));
            }
        }

        [Fact]
        public async Task TrialAndLicenceUpdate_AreRefused_AndTheAccountLicensesNothing()
        {
            using (new AppScope(_standIn.Address))
            {
                var service = await SignedIn();

                // Both the trial activation and the purchase update must be refused.
                Assert.False((await service.ActivateTrialLicense("lantetor.pro.monthly", "device-1")).bSuccess);
                Assert.False((await service.UpdateLicenses(new List<Licensing_PurchaseVerificationBindingModel>()
                {
                    new Licensing_PurchaseVerificationBindingModel() { PurchaseProductId = "lantetor.pro.monthly", PurchaseId = "order-1", PurchasePlatform = LicensePurchasePlatforms.Android }
                })).success);

                // Licensing is built from the account the service returns, which holds no licence.
                var licensing = new TestServiceFactory(service, (await service.GetAccount()).account).GetLicensingHelper();
                // Generic and the Forza relay are written to need no game flag, only a licence.
                Assert.All(Enum.GetValues<GameInterfaces>().Except(new[] { GameInterfaces.Generic, GameInterfaces.ForzaMotorsportRelay }), e => Assert.False(licensing.IsLicensed(e)));
                Assert.False(licensing.IsLicensedForAnalysis(GameInterfaces.F1_2023));

                // Analysis without the access flag falls back to session history; the relay reader records nothing.
                var options = licensing.ToSyncOptions(RecordingMethods.AdvancedAnalysisAllLaps, false);
                // Session history stays on for race and practice, while analysis mode falls to
                // None.
                Assert.True(options.SyncSessionRace && options.SyncSessionPractice);
                Assert.Equal(AnalysisSyncMode.None, options.AnalysisModeRace);
                // With the second argument true, even session history turns off race sync.
                Assert.False(licensing.ToSyncOptions(RecordingMethods.SessionHistory, true).SyncSessionRace);
            }
        }

        [Fact]
        public async Task DeleteAccount_NeedsThePassword_ThenSignInIsRefused()
        {
            // A separate service instance, so deleting the account leaves the class fixture's
            // account in place.
            var app = ServiceStandIn.Program.Start(0);
            try
            {
                using (new AppScope(app.Urls.First()))
                {
                    var service = await SignedIn();

                    Assert.False((await service.DeleteAccount(new User_DeleteAccountBindingModel() { Password = "wrong-password" })).success);
                    Assert.True((await service.DeleteAccount(new User_DeleteAccountBindingModel() { Password = StandInFixture.Password })).success);

                    // A new client is used, so nothing cached from the deleted session affects the
                    // sign-in.
                    Assert.False((await new TestSelvoVanService().ValidateCredentials(StandInFixture.User, StandInFixture.Password)).success);
                }
            }
            finally
            {
                // Disposed in finally so the extra service stops even when an assertion fails.
                await app.DisposeAsync();
            }
        }
    }
}
