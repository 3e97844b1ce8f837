/*
 * Keeps the editor's list of dashboards and pages in step with a server sync API. Refresh builds
 * both lists from the built-in defaults and then adds the user's items downloaded from the server;
 * built-in entries come first, and each group is sorted by name. Update and Delete act only on
 * user items. They send one record to the server and, if it succeeds, patch the cached list in
 * place. Readers get copies through GetDashboards, GetPages and ResolveDashboard.
 * OnRefreshCompleted fires after a refresh and after every successful change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelemetryInterfaces;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.Default;
using Newtonsoft.Json;
using SyreBex;
using SyreBex.Api;
using SyreBex.BindingModels;
using SyreBex.Enums;

namespace TelemetryRendering.Editor
{
	public class EditorSyncHelper
	{
		/// <summary>
		/// Set true by Refresh even when the download fails, because it is assigned in the finally
		/// block.
		/// </summary>
		public bool Initialised { get; set; }
		public bool ResolvedFromServer { get; set; }
		public string? LastErrorMessage { get; set; }

		private IInterfaceReader? _interfaceReader;
		public IInterfaceReader? InterfaceReader { get { return _interfaceReader; } }


		private IApiInterface_DashboardSync _serverSyncApi;
		public IApiInterface_DashboardSync ServerSyncApi { get { return _serverSyncApi; } }

		/// <summary>
		/// Both caches are replaced as a whole by Refresh, while Update and Delete change them in
		/// place.
		/// </summary>
		private List<SelectableDashboard> _dashboards = new List<SelectableDashboard>();
		private List<SelectablePage> _pages = new List<SelectablePage>();

		private DefaultsHelper? _defaultsHelper;
		/// <summary>
		/// The unit-of-measure choices are only stored and exposed here; nothing in this class
		/// reads them.
		/// </summary>
		public UOM_Method_Fuel UOMFuel { get; private set; }
		public UOM_Method_Pressure UOMPressure { get; private set; }
		public UOM_Method_Speed UOMSpeed { get; private set; }
		public UOM_Method_Temperature UOMTemperature { get; private set; }

		public EditorSyncHelper(IApiInterface_DashboardSync serverSyncApi, IInterfaceReader? interfaceReader, UOM_Method_Fuel uomFuel, UOM_Method_Pressure uomPressure, UOM_Method_Speed uomSpeed, UOM_Method_Temperature uomTemperature)
		{
			// The sync API is mandatory, since every operation except the getters goes through it.
			_serverSyncApi = serverSyncApi ?? throw new ArgumentNullException(nameof(serverSyncApi));
			_interfaceReader = interfaceReader;

			_defaultsHelper = new DefaultsHelper();

			UOMFuel = uomFuel;
			UOMPressure = uomPressure;
			UOMSpeed = uomSpeed;
			UOMTemperature = uomTemperature;
		}

		/// <summary>
		/// Not raised when an Update or Delete fails, or when the server call in Refresh throws.
		/// </summary>
		public event EventHandler? OnRefreshCompleted;

		public async Task Refresh()
		{
			LastErrorMessage = null;
			ResolvedFromServer = false;

			// The new lists are built in locals, and the cached fields are swapped only in the
			// finally block, so readers never see a half-filled list.
			var dashboards = new List<SelectableDashboard>();
			var pages = new List<SelectablePage>();

			//// The built-in dashboards and pages
			foreach (var dashboard in _defaultsHelper.Dashboards)
				dashboards.Add(new SelectableDashboard(dashboard, false));
			foreach (var page in _defaultsHelper.Pages)
				pages.Add(new SelectablePage(page, false));

			try
			{
				//// Try to get the user's dashboards and pages from the server and add them to the built-in ones

				ApiResponse<List<Dashboard_UserDataBindingModel>> response = await _serverSyncApi.GetAll();

				// If the result is anything other than Success, the built-in items are kept and an
				// error message is recorded.
				if (response.Result == ApiResultCode.Success)
				{
					foreach (Dashboard_UserDataBindingModel dbModel in response.ResponseData!)
					{
						if (dbModel.DataJson != null)
						{
							// A record that fails to deserialize, or has no name, is skipped by
							// the empty catch; the loop then goes on with the remaining records.
							try
							{
								// One endpoint returns both kinds of record, and DataType decides
								// which list an entry joins; records of any other type are
								// ignored.
								if (dbModel.DataType == UserDataType.DataData_Dashboard)
								{
									Dashboard? db = JsonConvert.DeserializeObject<Dashboard>(dbModel.DataJson);
									if (db != null && !string.IsNullOrEmpty(db.DashboardName))
										dashboards.Add(new SelectableDashboard(db, true));
								}
								else if (dbModel.DataType == UserDataType.DashData_Page)
								{
									Page? pg = JsonConvert.DeserializeObject<Page>(dbModel.DataJson);
									if (!string.IsNullOrEmpty(pg.PageName))
										pages.Add(new SelectablePage(pg, true));
								}
							}
							catch (Exception)
							{
							}
						}
					}

					ResolvedFromServer = true;

				}
				else
				{
					LastErrorMessage = Strings.Editor_Message_FailedToDownloadDashboards;
					ResolvedFromServer = false;
				}
			}
			finally
			{
				// The sort is on false before true, so built-ins come first. For example, user "A"
				// and built-in "Z" end up ordered Z, A.
				_pages = pages.OrderBy(o => o.IsUserPage).ThenBy(e => e.Name).ToList();
				_dashboards = dashboards.OrderBy(e => e.IsUserDashboard).ThenBy(e => e.Name).ToList();
				Initialised = true;
			}
			// Reached only when the try completes; if GetAll throws, the lists are still rebuilt
			// but the exception propagates and this event is not raised.
			OnRefreshCompleted?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns success plus an error message, which is null on success; exceptions are turned
		/// into a failure message instead of being thrown.
		/// </summary>
		public async Task<(bool, string?)> Update(SelectableDashboard dashboardData)
		{
			if (dashboardData?.Dashboard == null || !dashboardData.IsUserDashboard)
				return (false, "Built in dashboards cannot be changed!");
			try
			{
				// Each upload is a fresh record with version 0, stamped with the current UTC time
				// and keyed by the dashboard's ID.
				Dashboard_UserDataBindingModel dashboardDM = new Dashboard_UserDataBindingModel()
				{
					DataID = dashboardData.Dashboard.DashboardID,
					DataJson = JsonConvert.SerializeObject(dashboardData.Dashboard),
					DataType = UserDataType.DataData_Dashboard,
					DataVersion = 0,
					Description = dashboardData.Dashboard.DashboardName ?? "",
					LastUpdatedDateTimeUTC = DateTime.UtcNow
				};

				// Pages and dashboards share this endpoint; the DataType field tells them apart.
				ApiResponse<object?> response = await _serverSyncApi.UpdateDashboard(new List<Dashboard_UserDataBindingModel>() { dashboardDM });

				if (response.Result != ApiResultCode.Success)
					return (false, "Failed to update dashboard " + dashboardData.Name);

				// Update our internal list
				var ele = _dashboards.Where(e => e.Dashboard.DashboardID == dashboardData.Dashboard.DashboardID).FirstOrDefault();
				// A new item is appended at the end without re-sorting, so it keeps that position
				// until the next Refresh. An existing entry only has its Dashboard object
				// replaced.
				if (ele == null)
					_dashboards.Add(dashboardData);
				else
					ele.Dashboard = dashboardData.Dashboard;

				OnRefreshCompleted?.Invoke(this, EventArgs.Empty);
				return (true, null);
			}
			catch (Exception ex)
			{
				return (false, "Failed to update dashboard: " + ex.Message);
			}
		}

		/// <summary>
		/// Mirrors the dashboard overload, but for pages, tagged with the page data type.
		/// </summary>
		public async Task<(bool, string?)> Update(SelectablePage pageData)
		{
			if (pageData?.Page == null || !pageData.IsUserPage)
				return (false, "Built in pages cannot be changed!");
			try
			{
				Dashboard_UserDataBindingModel pageDM = new Dashboard_UserDataBindingModel()
				{
					DataID = pageData.Page.PageID,
					DataJson = JsonConvert.SerializeObject(pageData.Page),
					DataType = UserDataType.DashData_Page,
					DataVersion = 0,
					Description = pageData.Page.PageName ?? "",
					LastUpdatedDateTimeUTC = DateTime.UtcNow
				};

				ApiResponse<object?> response = await _serverSyncApi.UpdateDashboard(new List<Dashboard_UserDataBindingModel>() { pageDM });

				if (response.Result != ApiResultCode.Success)
					return (false, "Failed to update page " + pageData.Name);

				// Update our internal list
				var ele = _pages.Where(e => e.Page.PageID == pageData.Page.PageID).FirstOrDefault();
				if (ele == null)
					_pages.Add(pageData);
				else
					ele.Page = pageData.Page;

				OnRefreshCompleted?.Invoke(this, EventArgs.Empty);
				return (true, null);
			}
			catch (Exception ex)
			{
				return (false, "Failed to update page: " + ex.Message);
			}
		}

		/// <summary>
		/// Only user dashboards can be deleted. The server is asked first, and the cache changes
		/// only if it reports Success.
		/// </summary>
		public async Task<(bool, string?)> Delete(SelectableDashboard dashboardData)
		{
			if (dashboardData?.Dashboard == null || !dashboardData.IsUserDashboard)
				return (false, "Built in dashboards cannot be deleted!");
			try
			{
				Dashboard_DeleteUserDataBindingModel dashboardDM = new Dashboard_DeleteUserDataBindingModel()
				{
					DataID = dashboardData.Dashboard.DashboardID,
					DataType = UserDataType.DataData_Dashboard
				};

				ApiResponse<object?> response = await _serverSyncApi.DeleteDashboard(new List<Dashboard_DeleteUserDataBindingModel>() { dashboardDM });

				if (response.Result != ApiResultCode.Success)
					return (false, "Failed to delete dashboard " + dashboardData.Name);

				// Remove from our list
				var ele = _dashboards.Where(e => e.Dashboard.DashboardID == dashboardData.Dashboard.DashboardID).FirstOrDefault();
				// An entry that is not in the cache leaves the list unchanged.
				_dashboards.Remove(ele);

				OnRefreshCompleted?.Invoke(this, EventArgs.Empty);
				return (true, null);
			}
			catch (Exception ex)
			{
				return (false, "Failed to delete dashboard: " + ex.Message);
			}
		}

		/// <summary>
		/// Mirrors the dashboard delete, but for pages.
		/// </summary>
		public async Task<(bool, string?)> Delete(SelectablePage pageData)
		{
			if (pageData?.Page == null || !pageData.IsUserPage)
				return (false, "Built in pages cannot be deleted!");
			try
			{
				Dashboard_DeleteUserDataBindingModel pageDM = new Dashboard_DeleteUserDataBindingModel()
				{
					DataID = pageData.Page.PageID,
					DataType = UserDataType.DashData_Page
				};

				ApiResponse<object?> response = await _serverSyncApi.DeleteDashboard(new List<Dashboard_DeleteUserDataBindingModel>() { pageDM });

				if (response.Result != ApiResultCode.Success)
					return (false, "Failed to delete page " + pageData.Name);

				// Remove from our list
				var ele = _pages.Where(e => e.Page.PageID == pageData.Page.PageID).FirstOrDefault();
				_pages.Remove(ele);

				OnRefreshCompleted?.Invoke(this, EventArgs.Empty);
				return (true, null);
			}
			catch (Exception ex)
			{
				return (false, "Failed to delete page: " + ex.Message);
			}
		}

		/// <summary>
		/// Returns a new list, so callers can reorder it without touching the cache; the entries
		/// themselves are shared.
		/// </summary>
		public List<SelectableDashboard> GetDashboards()
		{
			return _dashboards.ToList();
		}
		public List<SelectablePage> GetPages()
		{
			return _pages.ToList();
		}

		/// <summary>
		/// Returns null for an unknown ID. Otherwise it returns a deep clone whose page references
		/// are filled in from the cached pages.
		/// </summary>
		public SelectableDashboard? ResolveDashboard(Guid dashboardID)
		{
			var dashboard = _dashboards.Where(e => e.Dashboard.DashboardID == dashboardID).FirstOrDefault();
			if (dashboard == null)
				return null;

			var cln = dashboard.Clone();

			// Each page is cloned, so edits to the resolved dashboard do not reach the cache. A
			// PageID with no matching cached page is set to null.
			cln.Dashboard.DashboardPages_Landscape.ForEach(dp =>
			{
				dp.Page = _pages.Where(e => e.Page.PageID == dp.PageID).FirstOrDefault()?.Page.Clone();
			});

			cln.Dashboard.DashboardPages_Portrait.ForEach(dp =>
			{
				dp.Page = _pages.Where(e => e.Page.PageID == dp.PageID).FirstOrDefault()?.Page.Clone();
			});

			return cln;
		}
	}
}
