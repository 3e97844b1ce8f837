/*
 * Backs a page-selection screen: loading goes through the base class with an editor sync helper
 * and a main-thread dispatcher. A separate method waits briefly for a given page to show up in the
 * loaded list, then selects it and scrolls a CollectionView to it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using LanteTor.Services;
using LanteTor.Shared.Models;
using LanteTor.Shared.ViewModels;

using SharedStrings = LanteTor.Shared.Strings;


namespace LanteTor.ViewModels
{	
	public class PageSelectionViewModel : PageSelectionViewModelBase
    {
        public AsyncCommand LoadItemsCommand { get; }

		public PageSelectionViewModel() : base()
		{
            LoadItemsCommand = new AsyncCommand(execute: async () => await ExecuteLoadItemsCommand());
        }
		/// <summary>
		/// Calls the base class first, then queues a reload on the main thread without awaiting it,
		/// so the caller returns before the items are loaded.
		/// </summary>
		public void OnAppearing()
        {
            base.OnAppearing();
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () => await ExecuteLoadItemsCommand());
        }

        private async Task ExecuteLoadItemsCommand()
        {
            // The base class does the loading; this override only supplies the sync helper from
            // the service factory and the UI-thread dispatcher.
            await base.ExecuteLoadItemsCommand(
                ServiceFactory.Factory.GetEditorSyncHelper(),
                Device.BeginInvokeOnMainThread);
        }

        /// <summary>
        /// Polls because the page may not be in the list yet while a load is still running.
        /// </summary>
        public async Task SelectAndScrollToPage(Guid pageID, Xamarin.Forms.CollectionView view, int maxRetryMS = 512)
        {
            try
            {
                var now = DateTime.UtcNow;
                PageEntity match = null;
                int matchIndex = -1;
                // Math.Abs makes a backwards clock jump still count toward the limit. With the
                // default 512 ms and 8 ms waits, this gives at most about 64 polls.
                while (match == null && Math.Abs(DateTime.UtcNow.Subtract(now).TotalMilliseconds) < maxRetryMS)
                {
                    (match, matchIndex) = this.Find(pageID);
                    if (match != null)
                    {
                        break;
                    }

                    await Task.Delay(8);
                }

                if (match == null || matchIndex < 0)
                {
                    return;
                }

                // The view is checked only after polling, so a null view still waits for the match
                // and then does nothing.
                if(view == null)
                {
                    return;
                }

                // Sets the selection before scrolling. Any exception thrown in the try block ends
                // the call with nothing further done.
                SelectedPage = match;
                view.ScrollTo(matchIndex);
            }
            catch (Exception)
            {
            }
        }
    }
}
