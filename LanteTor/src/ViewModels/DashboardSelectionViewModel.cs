using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using LanteTor.Services;
using LanteTor.Shared.Models;
using LanteTor.Shared.ViewModels;

namespace LanteTor.ViewModels
{
	/// <summary>
	/// Dashboard selection view model; loads dashboards through the editor sync helper and can
	/// select and scroll to a dashboard by ID.
	/// </summary>
	public class DashboardSelectionViewModel : DashboardSelectionViewModelBase
	{
		public AsyncCommand LoadItemsCommand { get; }

		public DashboardSelectionViewModel() : base()
		{
			LoadItemsCommand = new AsyncCommand(execute: async () => await ExecuteLoadItemsCommand());
		}

		public new void OnAppearing()
		{
			base.OnAppearing();
			// The load is started without awaiting, so OnAppearing returns before the dashboards
			// are loaded.
			Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () => await ExecuteLoadItemsCommand());
		}

		private async Task ExecuteLoadItemsCommand()
		{
			await base.ExecuteLoadItemsCommand(
				ServiceFactory.Factory.GetEditorSyncHelper(),
				Device.BeginInvokeOnMainThread);
		}

		/// <summary>
		/// Dashboards may still be loading, so the lookup is retried every 8 ms until maxRetryMS
		/// passes (512 ms by default).
		/// </summary>
		public async Task SelectAndScrollToPage(Guid dashboardID, Xamarin.Forms.CollectionView view, int maxRetryMS = 512)
		{
			try
			{
				var now = DateTime.UtcNow;
				DashboardEntity match = null;
				int matchIndex = -1;
				while (match == null && Math.Abs(DateTime.UtcNow.Subtract(now).TotalMilliseconds) < maxRetryMS)
				{
					(match, matchIndex) = this.Find(dashboardID);
					if (match != null)
					{
						break;
					}

					await Task.Delay(8);
				}

				if (match == null || matchIndex < 0 || view == null)
				{
					return;
				}

				SelectedDashboard = match;
				view.ScrollTo(matchIndex);
			}
			catch (Exception)
			{
			}
		}
	}
}
