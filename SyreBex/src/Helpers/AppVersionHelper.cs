using SyreBex.BindingModels;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace SyreBex.Helpers
{
    /// <summary>
    /// Asks the service for the latest published version of an app.
    /// </summary>
    public class AppVersionHelper
    {
        private const String _getVersionEndpoint = "/api/v2/AppVersion/GetVersion";
        private readonly TokenHelper _tokenHelper;

        public AppVersionHelper(TokenHelper tokenHelper)
        {
            _tokenHelper = tokenHelper;
        }

        /// <summary>
        /// The latest version for the app code (e.g. "RSDASR") and platform ("android" or "ios");
        /// sent under the user's token and never throws.
        /// </summary>
        public Task<HttpHelperResult<App_AppVersion>> GetVersion(string appCode, string platform)
        {
            string strQuery = _getVersionEndpoint + "?appCode=" + Uri.EscapeDataString(appCode ?? "") + "&platform=" + Uri.EscapeDataString(platform ?? "");
            return ServiceRequest.Send<App_AppVersion>(_tokenHelper, HttpMethod.Get, strQuery, null, null);
        }
    }
}
