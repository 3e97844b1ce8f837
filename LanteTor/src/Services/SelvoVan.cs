using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using SyreBex.BindingModels;
using SyreBex.Enums;
using SyreBex.Helpers;
using SyreBex.ViewModels;
using LanteTor.Shared.Services;
using LanteTor;
using LanteTor.Shared;

using Plugin.InAppBilling;

using Xamarin.Essentials;

using DeviceInfo = Xamarin.Essentials.DeviceInfo;

namespace LanteTor.Services
{
	/// <summary>
	/// This class is a static holder for the one shared service instance, created when the type is
	/// first used.
	/// </summary>
	public class SelvoVan
	{
		/// <summary>
		/// SelvoVan service for all platforms (field instantiation)
		/// </summary>
		public static SelvoVanService_Xamarin Service { get; } = new SelvoVanService_Xamarin();
	}

	/// <summary>
	/// SelvoVan service helpers
	/// </summary>
	public class SelvoVanService_Xamarin : SelvoVanServiceBase
	{
		/// <summary>
		/// Creates the SelvoVan helper
		/// </summary>
		public SelvoVanService_Xamarin() : base(DeviceInfo.Platform == DevicePlatform.Android ? "android" : DeviceInfo.Platform == DevicePlatform.iOS ? "ios" : null,
				Helpers.DeviceIDHelper.DeviceID, App.AppCode,
				Xamarin.Forms.DependencyService.Get<LanteTor.Interfaces.IAppVersionAndBuild>().GetDisplayVersion()) { }

		#region Users

		/// <summary>
		/// Handles login, account retrieval and device update
		/// </summary>
		/// <param name="username">Username (email)</param>
		/// <param name="password">Password</param>
		/// <param name="deviceInfo">Current device data</param>
		/// <returns>[result, error message or null]</returns>
		public async Task<(bool result, string errorMessage)> Login(string username, string password, User_DeviceBindingModel deviceInfo)
		{
			// The steps run in order: credentials, then account, then device update, then
			// telemetry reconnect. A failure returns early, and later steps are skipped.
			try
			{
				// Verify credentials
				var credentials = await ValidateCredentials(username, password);
				if (!credentials.success)
					return credentials;

				// Get account
				var accountInfo = await GetAccount();
				// A missing account falls back to a generic localized message when the service
				// gave none.
				if (accountInfo.account == null)
					return (false, accountInfo.errorMessage ?? Strings.LoginFailed_CouldNotGetAccount);

				// Store current account
				App.Account = accountInfo.account;

				// Now sync this current device
				var deviceSyncInfo = await SelvoVan.Service.UpdateDevice(deviceInfo);
				// App.Account is already set at this point even when the device update then fails.
				if (!deviceSyncInfo.success)
					return (false, deviceSyncInfo.errorMsg ?? Strings.LoginFailed_CouldNotUpdateDevice);

				// Sync device info
				App.DeviceInfo = deviceSyncInfo.thisDevice;

				// Reconnect the telemetry processor
				ServiceFactory.Factory.GetTelemetryProcessor(true);

				// Success
				return credentials;
			}
			catch (Exception ex)
			{
				// Exceptions are turned into a failure tuple and never propagate to the caller.
				return (false, string.Format(Strings.LoginFailed_WithError, ex.Message));
			}
		}

		/// <summary>
		/// Update licensing
		/// </summary>
		/// <param name="purchases">List of purchases</param>
		/// <returns>Success "true" and stored "null", OR error "false" and error message</returns>
		public async Task<(bool result, string errorMessage)> UpdateLicenses(List<InAppBillingPurchase> purchases)
		{
			// A null or empty list counts as success and makes no network call.
			if (purchases == null || purchases.Count == 0)
				return (true, null);

			var bindings = purchases.Select(e => ToBindingModel(e)).ToList();

			var helper = new UserAccountHelper(_tokenHelper);
			var result = await helper.UpdateLicenses(bindings);

			return (result.Success, result.ErrorMessage);
		}

		/// <summary>
		/// Create licensing binding
		/// </summary>
		/// <param name="purchase">Original purchase</param>
		/// <returns>Binding model to send</returns>
		private Licensing_PurchaseVerificationBindingModel ToBindingModel(InAppBillingPurchase purchase)
		{
			// VerificationCode is left null while the model is filled, then computed over the
			// finished binding.
			var bindings = new Licensing_PurchaseVerificationBindingModel()
			{
				IsAutoRenewing = purchase.AutoRenewing,
				IsAcknowledged = purchase.IsAcknowledged,
				LicenseConsumptionState = (LicenseConsumptionState)purchase.ConsumptionState,
				PurchaseProductId = purchase.ProductId,
				LicenseState = (LicensePurchaseState)purchase.State,
				Payload = purchase.Payload,
				PurchaseId = purchase.Id,
				PurchasePlatform = DeviceInfo.Platform == DevicePlatform.Android ? LicensePurchasePlatforms.Android :
								(DeviceInfo.Platform == DevicePlatform.iOS ? LicensePurchasePlatforms.iOS : LicensePurchasePlatforms.Unknown),
				PurchaseToken = purchase.PurchaseToken,
				TransactionDateTimeUTC = purchase.TransactionDateUtc,
				VerificationCode = null,
			};

			var helper = new VerificationHelper();
			bindings.VerificationCode = helper.GetVerificationCode(bindings);

			return bindings;
		}

		#endregion
	}
}
