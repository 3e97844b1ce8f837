/*
 * Shows a paged list of license history entries. ExecuteLoadItemsCommand resets paging and
 * replaces Licenses with page 1. ExecuteNextPageCommand appends the following pages until one
 * comes back empty. Both methods receive the fetch function (page, pageSize) from the caller and
 * update the collection through invokeOnMainThread. A lock-guarded flag lets only one next-page
 * fetch run at a time.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using LanteTor.Shared.Models;

namespace LanteTor.Shared.ViewModels
{
    public class LicenseHistoryPageViewModelBase : BaseViewModel
    {
        public ObservableCollection<LicenseEntity> Licenses { get; } = new ObservableCollection<LicenseEntity>();

        bool _isLoadingData = false;
        int _page = 1;
        /// <summary>
        /// Acts as an upper bound until an empty page is seen. It is then set to that page's
        /// number, which stops further paging.
        /// </summary>
        int _lastPage = 999;
        int _pageSize = 16;
        object _syncLock = new object();

        bool _isError;
        public bool IsError
        {
            get { return _isError; }
            set { SetProperty(ref _isError, value); }
        }

        public LicenseHistoryPageViewModelBase()
        {
        }

        /// <summary>
        /// Only marks the page busy. Loading is left to the caller.
        /// </summary>
        public void OnAppearing()
        {
            IsBusy = true;
        }

        protected async Task ExecuteLoadItemsCommand(Func<int, int, Task<List<SyreBex.ViewModels.Licensing_UserLicenseViewModel>>> getLicenseHistoryFunc, Action<Action> invokeOnMainThread)
        {
            _lastPage = 999;
            _page = 1;
            IsBusy = true;

            try
            {
                var licenseHistory = await getLicenseHistoryFunc(_page, _pageSize);
                invokeOnMainThread(() =>
                {
                    // A null result sets IsError and leaves the current Licenses unchanged. A
                    // list, even an empty one, replaces them.
                    if (licenseHistory != null)
                    {
                        IsError = false;
                        Licenses.Clear();

                        foreach (var license in licenseHistory)
                        {
                            Licenses.Add(new LicenseEntity(license));
                        }
                    }
                    else
                    {
                        IsError = true;
                    }
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected async Task ExecuteNextPageCommand(Func<int, int, Task<List<SyreBex.ViewModels.Licensing_UserLicenseViewModel>>> getLicenseHistoryFunc, Action<Action> invokeOnMainThread)
        {
            // Checked before taking the lock, and checked again by nothing inside it.
            if (_page >= _lastPage)
                return;

            // A second call made while a fetch is in progress returns here without fetching.
            lock (_syncLock)
            {
                if (_isLoadingData)
                    return;

                _isLoadingData = true;
            }

            IsBusy = true;

            try
            {
                // The page number advances before the fetch. After a null result or an exception
                // it stays advanced, so the next call requests the page after it.
                _page += 1;
                var licenseHistory = await getLicenseHistoryFunc(_page, _pageSize);
                if (licenseHistory != null)
                {
                    invokeOnMainThread(() =>
                    {
                        foreach (var license in licenseHistory)
                        {
                            Licenses.Add(new LicenseEntity(license));
                        }
                    });

                    // Example: if page 4 returns no items, _lastPage becomes 4, and the next call
                    // stops at the 4 >= 4 check.
                    if (licenseHistory.Count == 0)
                    {
                        _lastPage = _page;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;

                // Cleared in finally so that a failed fetch does not block later next-page calls.
                lock (_syncLock)
                {
                    _isLoadingData = false;
                }
            }
        }
    }
}
