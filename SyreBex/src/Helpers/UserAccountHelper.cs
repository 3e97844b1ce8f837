using SyreBex.BindingModels;
using SyreBex.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace SyreBex.Helpers
{
    /// <summary>
    /// The signed-in user's account, devices, settings, statistics and licences on the service.
    /// Every call goes out under the user's token and never throws: a failure comes back with
    /// Success false and the reason in ErrorMessage. A null timeout means 30 seconds.
    /// </summary>
    public class UserAccountHelper
    {
        private const String _updateDeviceEndpoint = "/api/v2/Account/UpdateDevice";
        private const String _getDevicesEndpoint = "/api/v2/Account/GetDevices";
        private const String _updateUserSettingsEndpoint = "/api/v2/Account/UpdateUserSettings";
        private const String _getAccountEndpoint = "/api/v2/Account/GetAccount";
        private const String _getStatisticsEndpoint = "/api/v2/Account/GetStatistics";
        private const String _deleteAccountEndpoint = "/api/v2/Account/DeleteAccount";
        private const String _activateTrialEndpoint = "/api/v2/Licensing/ActivateTrial";
        private const String _getActiveLicensesEndpoint = "/api/v2/Licensing/GetActiveLicenses";
        private const String _getLicenseHistoryEndpoint = "/api/v2/Licensing/GetLicenseHistory";
        private const String _getLicenseInfoForPurchasingEndpoint = "/api/v2/Licensing/GetLicenseInfoForPurchasing";
        private const String _updateLicensesEndpoint = "/api/v2/Licensing/UpdateLicenses";

        private readonly TokenHelper _tokenHelper;

        public UserAccountHelper(TokenHelper tokenHelper)
        {
            _tokenHelper = tokenHelper;
        }

        #region Account

        /// <summary>
        /// Registers this device with the account, or updates it when its DeviceID is known, and
        /// returns the device as the service keeps it.
        /// </summary>
        public Task<HttpHelperResult<User_DeviceViewModel>> UpdateDevice(User_DeviceBindingModel device)
        {
            return ServiceRequest.Send<User_DeviceViewModel>(_tokenHelper, HttpMethod.Post, _updateDeviceEndpoint, device, null);
        }

        /// <summary>
        /// Every device registered with the account.
        /// </summary>
        public Task<HttpHelperResult<List<User_DeviceViewModel>>> GetDevices()
        {
            return ServiceRequest.Send<List<User_DeviceViewModel>>(_tokenHelper, HttpMethod.Get, _getDevicesEndpoint, null, null);
        }

        /// <summary>
        /// Stores the user's units; GetAccount returns them in Settings.
        /// </summary>
        public Task<HttpHelperResult<object>> UpdateUserSettings(User_SettingsBindingModel settings)
        {
            return ServiceRequest.Send<object>(_tokenHelper, HttpMethod.Post, _updateUserSettingsEndpoint, settings, null);
        }

        /// <summary>
        /// The account's name, settings and current licence.
        /// </summary>
        public Task<HttpHelperResult<User_AccountViewModel>> GetAccount(TimeSpan? timeout = null)
        {
            return ServiceRequest.Send<User_AccountViewModel>(_tokenHelper, HttpMethod.Get, _getAccountEndpoint, null, timeout);
        }

        /// <summary>
        /// Racing figures totalled by the service from the sessions uploaded under the account.
        /// </summary>
        public Task<HttpHelperResult<User_StatisticsViewModel>> GetStatistics(TimeSpan? timeout = null)
        {
            return ServiceRequest.Send<User_StatisticsViewModel>(_tokenHelper, HttpMethod.Get, _getStatisticsEndpoint, null, timeout);
        }

        /// <summary>
        /// Deletes the account; the service checks the password in the request first.
        /// </summary>
        public Task<HttpHelperResult<object>> DeleteAccount(User_DeleteAccountBindingModel request, TimeSpan? timeout = null)
        {
            return ServiceRequest.Send<object>(_tokenHelper, HttpMethod.Post, _deleteAccountEndpoint, request, timeout);
        }

        #endregion

        #region Licensing

        /// <summary>
        /// Asks for the product's trial; only the service grants it.
        /// </summary>
        public Task<HttpHelperResult<object>> ActivateTrialLicense(Licensing_ActivateTrialBindingModel request, TimeSpan? timeout = null)
        {
            return ServiceRequest.Send<object>(_tokenHelper, HttpMethod.Post, _activateTrialEndpoint, request, timeout);
        }

        /// <summary>
        /// The account's licences in force now; an empty list means none.
        /// </summary>
        public Task<HttpHelperResult<List<Licensing_UserLicenseViewModel>>> GetActiveLicenses(TimeSpan? timeout = null)
        {
            return ServiceRequest.Send<List<Licensing_UserLicenseViewModel>>(_tokenHelper, HttpMethod.Get, _getActiveLicensesEndpoint, null, timeout);
        }

        /// <summary>
        /// One page (from 1) of every licence the account has held; an empty page is past the end.
        /// </summary>
        public Task<HttpHelperResult<List<Licensing_UserLicenseViewModel>>> GetLicenseHistory(int page, int pageSize, TimeSpan? timeout = null)
        {
            string strQuery = _getLicenseHistoryEndpoint + "?page=" + page.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&pageSize=" + pageSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return ServiceRequest.Send<List<Licensing_UserLicenseViewModel>>(_tokenHelper, HttpMethod.Get, strQuery, null, timeout);
        }

        /// <summary>
        /// The licences on sale, with their texts in the given culture (e.g. "en-GB").
        /// </summary>
        public Task<HttpHelperResult<List<Licensing_AppLicenseInfoViewModel>>> GetLicenseInfoForPurchasing(string culture)
        {
            return ServiceRequest.Send<List<Licensing_AppLicenseInfoViewModel>>(_tokenHelper, HttpMethod.Get, _getLicenseInfoForPurchasingEndpoint + "?culture=" + Uri.EscapeDataString(culture ?? ""), null, null);
        }

        /// <summary>
        /// Sends store purchases for the service to verify; only the service grants what they buy.
        /// </summary>
        public Task<HttpHelperResult<object>> UpdateLicenses(List<Licensing_PurchaseVerificationBindingModel> purchases)
        {
            return ServiceRequest.Send<object>(_tokenHelper, HttpMethod.Post, _updateLicensesEndpoint, purchases, null);
        }

        #endregion
    }
}
