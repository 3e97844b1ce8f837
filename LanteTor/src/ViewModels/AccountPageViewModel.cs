/*
 * Connects the shared account page base class to this app's account service. LoadItemsCommand runs
 * the base class's load routine, which is handed two fetchers and a main-thread dispatcher. The
 * account fetcher refreshes the cached App.Account, while the license fetcher returns the
 * service's list directly.
 */
using SyreBex.ViewModels;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace LanteTor.ViewModels
{
    using Shared = LanteTor.Shared;

    public class AccountPageViewModel : LanteTor.Shared.ViewModels.AccountPageViewModelBase
    {
        /// <summary>
        /// The base class receives the cached App.Account at construction, so the page has an
        /// account before any load runs.
        /// </summary>
        public AccountPageViewModel()
            : base (App.Account)
        {
            // Wrapping the load in an AsyncCommand lets the view trigger a reload through binding.
            LoadItemsCommand = new AsyncCommand(async () =>
            {
                await ExecuteLoadItemsCommand();
            });
        }

        public AsyncCommand LoadItemsCommand { get; }

        private Color _syncStatusColor;
        public Color SyncStatusColor
        {
            get => _syncStatusColor;
            set => SetProperty(ref _syncStatusColor, value);
        }

        private async System.Threading.Tasks.Task<User_AccountViewModel> GetAccount()
        {
            // Seven seconds bounds the wait; on a null result the previously cached App.Account is
            // kept and returned.
            var (account, _) = await LanteTor.Services.SelvoVan.Service.GetAccount(timeout: System.TimeSpan.FromSeconds(7));
            if (account != null)
                App.Account = account;

            return App.Account;
        }

        private async System.Threading.Tasks.Task<System.Collections.Generic.List<Licensing_UserLicenseViewModel>> GetActiveLicenses()
        {
            // Unlike GetAccount, nothing is cached here, so whatever the service returns after the
            // seven-second wait is passed on unchanged.
            return await LanteTor.Services.SelvoVan.Service.GetActiveLicenses(timeout: System.TimeSpan.FromSeconds(7));
        }

        public async System.Threading.Tasks.Task ExecuteLoadItemsCommand()
        {
            // The base class drives the load; UI updates are marshalled through
            // BeginInvokeOnMainThread.
            await ExecuteLoadItemsCommand(
                getAccountFunc: GetAccount,
                getActiveLicensesFunc: GetActiveLicenses,
                invokeOnMainThread: Xamarin.Forms.Device.BeginInvokeOnMainThread
            );
        }
    }
}
