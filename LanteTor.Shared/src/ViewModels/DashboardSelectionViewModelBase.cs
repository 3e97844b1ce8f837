/*
 * Loads dashboards from an EditorSyncHelper into a name-sorted list, along with an error flag and
 * a selection. The helper is refreshed only if it is not yet initialised. The list is then rebuilt
 * on the main thread under _lock, the same lock Find takes, so Find does not run in the middle of
 * a rebuild.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;

using TelemetryRendering.Editor;
using LanteTor.Shared.Models;

namespace LanteTor.Shared.ViewModels
{
	public class DashboardSelectionViewModelBase : BaseViewModel
	{
		#region Backing Fields

		bool _isError;
		string _errorMessage = string.Empty;
		DashboardEntity _selectedDashboard;

		#endregion Backing Fields

		#region Fields and Properties

		public ObservableCollection<DashboardEntity> Dashboards { get; } = new ObservableCollection<DashboardEntity>();

		object _lock = new object();

		#endregion Fields and Properties

		public DashboardSelectionViewModelBase()
		{
		}

		public bool IsError { get => _isError; set => SetProperty(ref _isError, value); }
		public string ErrorMessage { get => _errorMessage; set => SetProperty(ref _errorMessage, value); }
		public DashboardEntity SelectedDashboard
		{
			get => _selectedDashboard;
			set
			{
				SetProperty(ref _selectedDashboard, value);
				// HasSelectedDashboard is computed, so its change is raised by hand whenever the
				// selection is set.
				OnPropertyChanged(nameof(HasSelectedDashboard));
			}
		}

		public bool HasSelectedDashboard => SelectedDashboard != null;

		#region Lifecycle

		protected void OnAppearing()
		{
			SelectedDashboard = null;
		}


		/// <summary>
		/// Returns the first dashboard with a matching DashboardID and its position, or (null, -1)
		/// when none matches.
		/// </summary>
		protected (DashboardEntity, int) Find(Guid dashboardID)
		{
			lock (_lock) {
				var item = Dashboards.Where(e => e.Dashboard.Dashboard.DashboardID == dashboardID).FirstOrDefault();
				var index = item == null ? -1 : Dashboards.IndexOf(item);

				return (item, index);
			}
		}

		public async Task ExecuteLoadItemsCommand(EditorSyncHelper helper, Action<Action> invokeOnMainThread)
		{
			IsBusy = true;

			try
			{
				if (!helper.Initialised)
					await helper.Refresh();

				invokeOnMainThread(() =>
				{
					// An error shows only when the helper did not resolve from the server and has
					// a non-empty message; otherwise any earlier error is cleared.
					if (!helper.ResolvedFromServer && !string.IsNullOrEmpty(helper.LastErrorMessage))
					{
						IsError = true;
						ErrorMessage = helper.LastErrorMessage;
					}
					else
					{
						IsError = false; ErrorMessage = "";
					}

					var dashboards = helper.GetDashboards()
						.OrderBy(e => e.Name);

					lock (_lock) {
						Dashboards.Clear();
						foreach (var d in dashboards)
						{
							Dashboards.Add(new DashboardEntity(d));
						}
					}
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
