/*
 * Fills a dashboard list from an EditorSyncHelper in the helper's own order and picks a selection
 * on the main thread, refreshing the helper first if it is not initialised.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;

using TelemetryRendering.Editor;
using LanteTor.Shared.Models;

namespace LanteTor.Shared.ViewModels
{
	public class DashboardsViewModelBase : BaseViewModel
	{
		#region Backing Fields

		DashboardEntity _selectedDashboard;
		
		#endregion Backing Fields

		#region Fields and Properties

		public ObservableCollection<DashboardEntity> Dashboards { get; } = new ObservableCollection<DashboardEntity>();

		#endregion Fields and Properties

		public DashboardsViewModelBase()
		{
		}

		public DashboardEntity SelectedDashboard { get => _selectedDashboard; set => SetProperty(ref _selectedDashboard, value); }
		#region Lifecycle

		public void OnAppearing()
		{
			this.SelectedDashboard = null;
			this.IsBusy = true;
		}

		public async Task ExecuteLoadItemsCommand(EditorSyncHelper helper, StartParams startParams, Action<Action> invokeOnMainThread)
		{
			IsBusy = true;
			try
			{
				if (!helper.Initialised)
					await helper.Refresh();

				invokeOnMainThread(() =>	
				{
					Dashboards.Clear();
					foreach (SelectableDashboard dashboard in helper.GetDashboards())
					{
						Dashboards.Add(new DashboardEntity(dashboard));
					}

					// A DashboardID in the start parameters wins. With no match, or with no ID and
					// no earlier selection, the first dashboard is chosen, or null if the list is
					// empty. OnAppearing clears the selection so an earlier pick is not carried
					// into a new load.
					if (startParams?.DashboardID != null)
						SelectedDashboard = Dashboards.Where(e => e.Dashboard.Dashboard.DashboardID == startParams.DashboardID.Value).FirstOrDefault();

					if (SelectedDashboard == null)
						SelectedDashboard = Dashboards.FirstOrDefault();
				});
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				IsBusy = false;
			}
		}

		#endregion Lifecycle
	}
}
