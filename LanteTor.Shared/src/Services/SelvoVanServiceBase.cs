/*
 * Base for an online account service that keeps one token helper for the signed-in user and builds
 * a new helper object on each call for account, device, settings, licensing and app-version
 * requests. A session starts from Initialise, which only creates a token helper from the
 * credentials, or from ValidateCredentials, which logs in first and keeps the helper only when a
 * non-empty access token comes back. Logout drops the helper. Calls made while signed out pass the
 * null helper on to the objects they build, except GetLatestAppVersion, which returns null itself.
 */
using System;
using System.Threading.Tasks;
using SyreBex.Helpers;
using SyreBex.ViewModels;
using TelemetryProcessing;
using TelemetryInterfaces;

namespace LanteTor.Shared.Services
{
    public abstract class SelvoVanServiceBase
    {
        /// <summary>
        /// Null means signed out; IsLoggedIn and AccessToken read it, and every request helper
        /// below is built from it.
        /// </summary>
        protected TokenHelper _tokenHelper = null;

        /// <summary>
        /// Fixed at construction; used to build every token helper and the app-version query.
        /// </summary>
        private string _platform;
        private string _appCode;
        private string _appVersion;
        private string _deviceID;
        
        public string LastStatusMessage { get; private set; } = string.Empty; 

        /// <summary>
        /// True as soon as Initialise receives a username, even though no login has been attempted
        /// then; only ValidateCredentials contacts the server.
        /// </summary>
        public bool IsLoggedIn { get { return _tokenHelper != null; } }
        public string AccessToken { get { return _tokenHelper?.AccessToken; } }

        public SelvoVanServiceBase(string platform, string deviceID, string appCode, string appVersion)
        {
            // A null argument throws ArgumentException with the parameter name as its message; an
            // empty string is accepted.
            _platform = platform ?? throw new ArgumentException("platform");
            _deviceID = deviceID ?? throw new ArgumentException("deviceID");
            _appCode = appCode ?? throw new ArgumentException("appCode");
            _appVersion = appVersion ?? throw new ArgumentException("appVersion");
        }

        public void Initialise(string username, string password)
        {
            // Only the username is checked; the password is passed on as given.
            if(String.IsNullOrEmpty(username))
            {
                _tokenHelper = null;
                return;
            }
            else _tokenHelper = CreateTokenHelper(username, password);
        }

        public void Logout()
        {
            _tokenHelper = null;
        }

        protected async Task<(bool success, string errorMsg)> ValidateCredentials(string username, string password)
        {
            // Every failure, whether thrown or reported by the login, comes back as (false,
            // message); the method itself does not throw.
            try
            {
                // Unlike Initialise, an empty password also fails here.
                if(String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password)) 
                    return (false, "Username and/or password was not provided");

                // Built locally, so a failed login leaves any existing session in place.
                TokenHelper helper = CreateTokenHelper(username, password);

                //Try Login
                if (!await helper.Login(TimeSpan.FromSeconds(10)))
                    return (false, helper.LastErrorMessage ?? "An unknown error occured!");

                // A successful Login with an empty token still counts as failure and is not saved.
                if (String.IsNullOrEmpty(helper.AccessToken)) 
                    return (false, "No valid access token was returned from the login!");

                //All good, save token
                _tokenHelper = helper;

                //Replace the log behaviour (In case we are logged in as a different user)
                SelroLix.Shared.Logging.LogFactory.SetTarget_ExceptionTraceLogger(_tokenHelper);
                return (true, null);
            }
            catch (Exception ex) { return (false, ex.Message); }
        }

        /// <summary>
        /// Each call builds a new object from the token helper as it is now; a later login or
        /// logout does not change what objects already handed out were given.
        /// </summary>
        public DashboardHelper CreateDashboardHelper()
        {
            return new DashboardHelper(_tokenHelper);
        }

        public SyreBex.Sync.SyncInterface_Telemetry CreateSyncInterface()
        {
            return new SyreBex.Sync.SyncInterface_Telemetry(_tokenHelper);
        }

        public async Task<(bool success, string errorMsg, SyreBex.ViewModels.User_DeviceViewModel thisDevice)> UpdateDevice(SyreBex.BindingModels.User_DeviceBindingModel deviceInfo)
        {
            //Client has not logged in (so no device info, or user has not enabled configuration syncing)
            if (deviceInfo == null) return (true, null, null);

            // Maps the helper's result into (success, error, data); ResponseData is passed on even
            // when Success is false.
            var eResult = await new UserAccountHelper(_tokenHelper).UpdateDevice(deviceInfo);
            return (eResult.Success, eResult.ErrorMessage, eResult.ResponseData);
        }

        public async Task<(bool success, string errorMsg, System.Collections.Generic.List<SyreBex.ViewModels.User_DeviceViewModel> devices)> GetDevices()
        {
            var eResult = await new UserAccountHelper(_tokenHelper).GetDevices();
            return (eResult.Success, eResult.ErrorMessage, eResult.ResponseData);
        }

        public async Task<(bool success, string errorMsg)> UpdateUserSettings(SyreBex.BindingModels.User_SettingsBindingModel settings)
        {
            //Client has not logged in (so no device info, or user has not enabled configuration syncing)
            if (settings == null) return (true, null);

            var eResult = await new UserAccountHelper(_tokenHelper).UpdateUserSettings(settings);
            return (eResult.Success, eResult.ErrorMessage);
        }

        /// <summary>
        /// Sends the product and device IDs with a 30-second timeout; the helper's error text is
        /// returned unchanged.
        /// </summary>
        public async Task<(bool bSuccess, string errorMessage)> ActivateTrialLicense(string purchaseProductID, string deviceID)
        {
            UserAccountHelper accountHelper = new UserAccountHelper(_tokenHelper);
            SyreBex.BindingModels.Licensing_ActivateTrialBindingModel bindingModel
                = new SyreBex.BindingModels.Licensing_ActivateTrialBindingModel()
                { PurchaseProductId = purchaseProductID, DeviceID = deviceID };

            var results = await accountHelper.ActivateTrialLicense(bindingModel, TimeSpan.FromSeconds(30));
            if (results.Success) return (true, null);
            else return (false, results.ErrorMessage);
        }

        /// <summary>
        /// Any failure yields null and drops the error message, so null is distinct from an empty
        /// list of licenses.
        /// </summary>
        public async Task<System.Collections.Generic.List<SyreBex.ViewModels.Licensing_UserLicenseViewModel>> GetActiveLicenses(TimeSpan? timeout = null)
        {
            UserAccountHelper accountHelper = new UserAccountHelper(_tokenHelper);
            var results = await accountHelper.GetActiveLicenses(timeout);
            if (results.Success)  return results.ResponseData;
            else return null;
        }

        /// <summary>
        /// Page and page size pass straight through; the defaults ask for page 1 of 20.
        /// </summary>
        public async Task<System.Collections.Generic.List<SyreBex.ViewModels.Licensing_UserLicenseViewModel>> GetLicenseHistory(int page = 1, int pageSize = 20, TimeSpan? timeout = null)
        {
            UserAccountHelper accountHelper = new UserAccountHelper(_tokenHelper);
            var results = await accountHelper.GetLicenseHistory(page, pageSize, timeout);
            if (results.Success) return results.ResponseData;
            else return null;
        }

        public async Task<System.Collections.Generic.List<SyreBex.ViewModels.Licensing_AppLicenseInfoViewModel>> GetAppLicensesForPurchasing()
        {
            UserAccountHelper accountHelper = new UserAccountHelper(_tokenHelper);
            // Passes the current UI culture name, such as en-GB, with the request.
            var results = await accountHelper.GetLicenseInfoForPurchasing(System.Globalization.CultureInfo.CurrentUICulture.Name);
            if (results.Success) return results.ResponseData;
            else return null;
        }

        /// <summary>
        /// Virtual, like the next two, so a subclass can replace these account calls; the tuple
        /// carries either data or an error message, never both.
        /// </summary>
        public virtual async Task<(SyreBex.ViewModels.User_AccountViewModel account, string errorMessage)> GetAccount(TimeSpan? timeout = null)
        {
            UserAccountHelper accountHelper = new UserAccountHelper(_tokenHelper);
            var results = await accountHelper.GetAccount(timeout);
            if (!results.Success) return (null, results.ErrorMessage);
            else return (results.ResponseData, null);
        }

        public virtual async Task<(SyreBex.ViewModels.User_StatisticsViewModel statistics, string errorMessage)> GetUserStatistics(TimeSpan? timeout = null)
        {
            UserAccountHelper accountHelper = new UserAccountHelper(_tokenHelper);
            var results = await accountHelper.GetStatistics(timeout);
            if (!results.Success) return (null, results.ErrorMessage);
            else return (results.ResponseData, null);
        }

        public virtual async Task<(bool success, string errorMessage)> DeleteAccount(SyreBex.BindingModels.User_DeleteAccountBindingModel request, TimeSpan? timeout = null)
        {
            UserAccountHelper accountHelper = new UserAccountHelper(_tokenHelper);
            var results = await accountHelper.DeleteAccount(request, timeout);
            if (!results.Success) return (false, results.ErrorMessage);
            else return (true, null);
        }


        /// <summary>
        /// Unlike the account calls, this checks for a session first; a failed request or an empty
        /// response also gives null.
        /// </summary>
        public async Task<SyreBex.BindingModels.App_AppVersion> GetLatestAppVersion()
        {
            //Simple, we need to be signed in
            if (_tokenHelper == null) return null;

            AppVersionHelper avHelper = new AppVersionHelper(_tokenHelper);
            // Looked up by the app code and platform given to the constructor.
            var eResult = await avHelper.GetVersion(_appCode, _platform);
            if (!eResult.Success || eResult.ResponseData == null) return null;
            return eResult.ResponseData;
        }

        /// <summary>
        /// Pairs the user's credentials with the device and app details fixed at construction.
        /// </summary>
        private TokenHelper CreateTokenHelper(string username, string password)
        {
            return new TokenHelper(                
                    username, password, _deviceID, //User login
                    _appCode, _appVersion   //AppInformation
                    );
        }
    }
}
