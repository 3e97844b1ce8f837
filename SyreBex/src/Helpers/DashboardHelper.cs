using SyreBex.Api;
using SyreBex.BindingModels;
using SyreBex.Enums;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace SyreBex.Helpers
{
    /// <summary>
    /// The signed-in user's dashboards and pages on the service. The service answers each call
    /// with an ApiResponse; a call that fails on the way (no token, HTTP error, timeout) comes back
    /// as Failed, or ServerRejected for a 400, with the reason in ErrorMessage, and never throws. A
    /// null timeout means 30 seconds.
    /// </summary>
    public class DashboardHelper : IApiInterface_DashboardSync
    {
        private const String _getHeadersEndpoint = "/api/v2/Dashboard/GetHeaders";
        private const String _getAllEndpoint = "/api/v2/Dashboard/GetAll";
        private const String _getEndpoint = "/api/v2/Dashboard/Get";
        private const String _updateEndpoint = "/api/v2/Dashboard/Update";
        private const String _deleteEndpoint = "/api/v2/Dashboard/Delete";

        private readonly TokenHelper _tokenHelper;

        public DashboardHelper(TokenHelper tokenHelper)
        {
            _tokenHelper = tokenHelper;
        }

        /// <summary>
        /// Every stored item without its DataJson.
        /// </summary>
        public Task<ApiResponse<List<Dashboard_UserDataBindingModel>>> GetHeaders(TimeSpan? timeout = null)
        {
            return Send<List<Dashboard_UserDataBindingModel>>(HttpMethod.Get, _getHeadersEndpoint, null, timeout);
        }

        /// <summary>
        /// Every stored dashboard and page with its DataJson.
        /// </summary>
        public Task<ApiResponse<List<Dashboard_UserDataBindingModel>>> GetAll(TimeSpan? timeout = null)
        {
            return Send<List<Dashboard_UserDataBindingModel>>(HttpMethod.Get, _getAllEndpoint, null, timeout);
        }

        /// <summary>
        /// One stored item; an unknown type and ID pair is answered Failed.
        /// </summary>
        public Task<ApiResponse<Dashboard_UserDataBindingModel>> Get(UserDataType dataType, Guid dataID, TimeSpan? timeout = null)
        {
            string strQuery = _getEndpoint + "?dataType=" + ((int)dataType).ToString(System.Globalization.CultureInfo.InvariantCulture) + "&dataID=" + dataID.ToString();
            return Send<Dashboard_UserDataBindingModel>(HttpMethod.Get, strQuery, null, timeout);
        }

        /// <summary>
        /// Stores each item under its data type and ID, replacing any stored copy.
        /// </summary>
        public Task<ApiResponse<object>> UpdateDashboard(List<Dashboard_UserDataBindingModel> dashboardData, TimeSpan? timeout = null)
        {
            return Send<object>(HttpMethod.Post, _updateEndpoint, dashboardData, timeout);
        }

        /// <summary>
        /// Removes each named item; an item that is not stored is no error.
        /// </summary>
        public Task<ApiResponse<object>> DeleteDashboard(List<Dashboard_DeleteUserDataBindingModel> dashboardData, TimeSpan? timeout = null)
        {
            return Send<object>(HttpMethod.Post, _deleteEndpoint, dashboardData, timeout);
        }

        private async Task<ApiResponse<T>> Send<T>(HttpMethod method, String endpointQuery, object body, TimeSpan? timeout)
        {
            HttpHelperResult<ApiResponse<T>> result = await ServiceRequest.Send<ApiResponse<T>>(_tokenHelper, method, endpointQuery, body, timeout);

            if (!result.Success)
                return new ApiResponse<T>() { Result = (result.StatusCode == HttpStatusCode.BadRequest) ? ApiResultCode.ServerRejected : ApiResultCode.Failed, ErrorMessage = result.ErrorMessage };

            return result.ResponseData ?? new ApiResponse<T>() { Result = ApiResultCode.Failed, ErrorMessage = "The service sent an empty reply" };
        }
    }
}
