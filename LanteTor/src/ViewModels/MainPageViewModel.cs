/*
 * Supplies MainPageViewModelBase with three async fetchers that pull the account, the current
 * device and the user statistics from the SelvoVan service, plus a numeric argument. GetAccount
 * reuses App.Account unless it is marked stale or has no licence. GetUserDevice looks up this
 * device and registers it if it is not listed. OnAppearing and the load command pass
 * Device.BeginInvokeOnMainThread to the matching base methods, and after a load the command may
 * ask once for a store review.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Plugin.StoreReview;
using SyreBex.ViewModels;
using static LanteTor.Services.SelvoVan;

using LanteTor.Shared.ViewModels;
using SharedStrings = LanteTor.Shared.Strings;


namespace LanteTor.ViewModels
{
    public class MainPageViewModel : MainPageViewModelBase
    {
        public AsyncCommand LoadItemsCommand { get; }


        public MainPageViewModel() : base(GetAccount, GetUserDevice, GetUserStats, 0.01)
		{
            LoadItemsCommand = new AsyncCommand(execute: async () => await ExecuteLoadItemsCommand());
        }

        private static async Task<User_AccountViewModel> GetAccount()
        {
            // The null-conditional makes a missing account count as needing a fetch, the same as a
            // missing licence.
            if(App.IsAccountStatusStale || App.Account?.License == null)
            {
                // The call gets a 7-second timeout; when Item1 is null the cached App.Account is
                // returned unchanged, even if it is null.
                var account = await LanteTor.Services.SelvoVan.Service.GetAccount(TimeSpan.FromSeconds(7));
                if(account.Item1 != null)
                {
                    App.Account = account.Item1;
                }
            }

            return App.Account;
        }

        private static async Task<User_StatisticsViewModel> GetUserStats()
        {
            var stats = await LanteTor.Services.SelvoVan.Service.GetUserStatistics();
            return stats.Item1;
        }

        private static async Task<User_DeviceViewModel> GetUserDevice()
        {
            // Item3 of the device list result is searched for the first entry whose ID matches
            // this device.
            var deviceInfo = (await LanteTor.Services.SelvoVan.Service.GetDevices()).Item3
                    .Where(e => e.DeviceID == Helpers.DeviceIDHelper.DeviceID)
                    .FirstOrDefault();

            // An unlisted device is registered, and on success a local view model is built from
            // the registration data with the last login set to now in UTC; if registration fails,
            // null is returned.
            if (deviceInfo == null)
            {
                var deviceRegistrationResult = Helpers.DeviceIDHelper.GetDeviceInfo();
                var deviceUpdate = await LanteTor.Services.SelvoVan.Service.UpdateDevice(deviceRegistrationResult);
                if (deviceUpdate.Item1)
                {
                    deviceInfo = new User_DeviceViewModel()
                    {
                        DeviceID = deviceRegistrationResult.DeviceID,
                        Description = deviceRegistrationResult.Description,
                        DeviceIdiom = deviceRegistrationResult.DeviceIdiom,
                        DisplayDensity = deviceRegistrationResult.DisplayDensity,
                        DisplayHeight = deviceRegistrationResult.DisplayHeight,
                        DisplayName = deviceRegistrationResult.DisplayName,
                        DisplayWidth = deviceRegistrationResult.DisplayWidth,
                        LastLoginDateTimeUTC = DateTime.UtcNow
                    };
                }
            }
            return deviceInfo;
        }

        public void OnAppearing()
        {
            base.OnAppearing(
                Device.BeginInvokeOnMainThread);
        }

        private async Task ExecuteLoadItemsCommand()
        {
            await base.ExecuteLoadItemsCommand(
                Device.BeginInvokeOnMainThread);
            // The review check runs only after the base load has finished.
            await PromptForReviewIfRequired();
        }

        private async Task PromptForReviewIfRequired()
        {
            try
            {
                // The flag is checked first so a user who was already prompted is never polled or
                // prompted again.
                if (App.HasPromptedForReview)
                {
                    return;
                }    

                if(CrossStoreReview.IsSupported == false)
                {
                    return;
                }

                using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(3)))
                {
                    // This polls every 100 ms for up to 3 seconds while the race count still shows
                    // "--", and gives up if it never changes.
                    while (cts.IsCancellationRequested == false && Statistic_Races.Equals("--", System.StringComparison.Ordinal))
                    {
                        await Task.Delay(100);
                    }

                    if (cts.IsCancellationRequested == true)
                    {
                        return;
                    }
                }

                if(int.TryParse(Statistic_Races, out var n) == false)
                {
                    return;
                }

                // Fewer than 15 races means no prompt, so "14" returns here and "15" continues.
                if(n < 15)
                {
                    return;
                }

                var sent = false;
                await CrossStoreReview.Current.RequestReview(sent);
                
                // The flag is set both in memory and in the saved settings.
                App.HasPromptedForReview = true;
                App.SettingsSvc.Settings.HasPromptedForReview = true;
                App.SettingsSvc.Save();
            }
            catch (Exception)
            {
            }
        }
    }
}
