/*
 * Loads editor pages from an EditorSyncHelper into Pages, sorted by name, and exposes the helper's
 * last error message as IsError and ErrorMessage. The helper is refreshed only if it is not yet
 * initialised. Find looks up a page by ID under the same lock that guards rebuilding the
 * collection, and SelectedPage tracks the user's choice.
 */
using LanteTor.Shared.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TelemetryRendering.Editor;

namespace LanteTor.Shared.ViewModels
{
    public class PageSelectionViewModelBase : BaseViewModel
    {
        object _lock = new object();
        public ObservableCollection<PageEntity> Pages { get; } = new ObservableCollection<PageEntity>();

        bool _isError;
        public bool IsError
        {
            get { return _isError; }
            set { SetProperty(ref _isError, value); }
        }

        string _errorMessage = string.Empty;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { SetProperty(ref _errorMessage, value); }
        }

        PageEntity _selectedPage;
        public PageEntity SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                SetProperty(ref _selectedPage, value);
                // HasSelectedPage is computed, so its change must be announced by hand.
                OnPropertyChanged("HasSelectedPage");
            }
        }

        public bool HasSelectedPage => SelectedPage != null;

        public PageSelectionViewModelBase()
        {
        }

        protected void OnAppearing()
        {
            SelectedPage = null;
        }

        /// <summary>
        /// Returns (null, -1) when no page has the ID. Otherwise it returns the entity and its
        /// index in Pages.
        /// </summary>
        protected (PageEntity, int) Find(Guid pageID)
        {
            lock (_lock)
            {
                var pageInfo = Pages.Where(e => e.Page.Page.PageID == pageID).FirstOrDefault();
                var i = pageInfo == null ? -1 : Pages.IndexOf(pageInfo);
                return (pageInfo, i);
            }
        }

        public async Task ExecuteLoadItemsCommand(EditorSyncHelper helper, Action<Action> invokeOnMainThread)
        {
            IsBusy = true;

            try
            {
                if (!helper.Initialised)
                {
                    await helper.Refresh();
                }

                invokeOnMainThread(() =>
                {
                    // The error state is taken from the helper. Pages are still rebuilt below,
                    // even when a message is present.
                    if (!string.IsNullOrEmpty(helper.LastErrorMessage))
                    {
                        IsError = true;
                        ErrorMessage = helper.LastErrorMessage;

                    }
                    else
                    {
                        IsError = false;
                        ErrorMessage = "";
                    }

                    // Sorted by name before the collection is rebuilt, so Pages is always in name
                    // order.
                    var pages = helper.GetPages().OrderBy(e => e.Name);

                    lock (_lock)
                    {
                        Pages.Clear();

                        foreach (var page in pages)
                        {
                            Pages.Add(new PageEntity(page));
                        }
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
    }
}
