/*
 * Paged license history view model. Both commands and OnAppearing hand their work to the base
 * class, passing GetLicenseHistory as the page fetcher and the main-thread dispatcher.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;
using SyreBex.ViewModels;
using LanteTor.Services;
using LanteTor.Shared.ViewModels;
using System;

namespace LanteTor.ViewModels
{
    public class LicenseHistoryPageViewModel : LicenseHistoryPageViewModelBase
    {
        public AsyncCommand LoadItemsCommand { get; }
        public AsyncCommand NextPageCommand { get; }

        public LicenseHistoryPageViewModel()
        {
            LoadItemsCommand = new AsyncCommand(async () =>
            {
                await ExecuteLoadItemsCommand();
            });
            NextPageCommand = new AsyncCommand(async () =>
            {
                await ExecuteNextPageCommand();
            });
        }

        public void OnAppearing()
        {
            base.OnAppearing();
            // The load is queued on the main thread and not awaited, so OnAppearing returns before
            // loading finishes.
            Device.InvokeOnMainThreadAsync(async () =>
            {
                await ExecuteLoadItemsCommand();
            });
        }

        private async Task<List<Licensing_UserLicenseViewModel>> GetLicenseHistory(int page, int pageSize)
        {
            // The page number and page size are passed through unchanged, and each request is
            // allowed 15 seconds.
            return await SelvoVan.Service.GetLicenseHistory(page, pageSize, TimeSpan.FromSeconds(15));
        }

        private async Task ExecuteLoadItemsCommand()
        {
            await base.ExecuteLoadItemsCommand(GetLicenseHistory, Device.BeginInvokeOnMainThread);
        }

        private async Task ExecuteNextPageCommand()
        {
            await base.ExecuteNextPageCommand(GetLicenseHistory, Device.BeginInvokeOnMainThread);
        }
    }
}
