using SyreBex.Helpers;
using SyreBex.BindingModels;
using SyreBex.Enums;
using SyreBex.Sync;
using SyreBex.ViewModels;
using LanteTor.Interfaces;
using LanteTor.Shared.Models;
using LanteTor.Shared.Services;
using TelemetryProcessing;

namespace LanteTor.Services
{
	/// <summary>
	/// Service factory handler.  This is effectively the handler class for potentially replaceable instances
	/// once the application begins instantiation.
	/// </summary>
	public class ServiceFactory : ServiceFactoryBase
	{
		/// <summary>
		/// Service factory field instantiation.  Assigning here so that Resolve[x] can be overriden in the future.
		/// </summary>
		public static IServiceFactory Factory { get; set; } = new ServiceFactory();

		/// <summary>
		/// Resolve the appversion and build
		/// </summary>
		/// <returns>Platform-specific AppVersion (build) information, not null (but may return empty strings)</returns>
		protected override AppVersionInfo ResolveAppInfo()
		{
			// A missing dependency or null values give empty strings, so the app info never holds
			// nulls.
			var appinfo = Xamarin.Forms.DependencyService.Get<IAppVersionAndBuild>();
			var appcode = appinfo?.GetAppCode();
			if (appcode == null)
				appcode = "";

			var appversion = appinfo?.GetDisplayVersion();
			if (appversion == null)
				appversion = "";

			return new AppVersionInfo(appcode, appversion, Helpers.DeviceIDHelper.DeviceID);
		}
		/// <summary>
		/// Resolve the current user license (null for none)
		/// </summary>
		/// <returns>Current user license or null (meaning trial users)</returns>
		protected override User_LicenseViewModel ResolveUserLicense()
		{
			// A null result means there is no account or no licence; it is treated as a trial
			// user.
			return App.Account?.License;
		}

		/// <summary>
		/// Resolve the storage interface for the telemetry manager
		/// </summary>
		/// <returns>Telemetry storage interface</returns>
		protected override ILocalTelemetryStorageInterface ResolveStorageInterface()
		{
			// A new storage object is created on every resolve.
			return new Shared.Services.LocalTelemetryStorageInterface(App.RuntimePlatform);
		}

		/// <summary>
		/// Resolves synchronization handler for layouts and playlists
		/// </summary>
		/// <returns>Telemetry sync interface</returns>
		protected override SyncInterface_Telemetry ResolveTelemetrySyncInterface()
		{
			return SelvoVan.Service.CreateSyncInterface();
		}

		/// <summary>
		/// Resolves synchronization for public dashboard with real-time updates
		/// </summary>
		/// <returns>Dashboard helper</returns>
		protected override DashboardHelper ResolveDashboardHelper()
		{
			return SelvoVan.Service.CreateDashboardHelper();
		}

		/// <summary>
		/// Resolves current account settings (or returns blank settings)
		/// </summary>
		/// <returns>User settings</returns>
		protected override User_SettingsBindingModel ResolveUserSettings()
		{
			// No account settings available
			if (App.Account?.Settings == null)
				return new User_SettingsBindingModel();

			// Account settings for telemetry credentials
			return App.Account.Settings;
		}
	}
}
