using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace SyreBex.Helpers
{
    /// <summary>
    /// One call to the service under the signed-in user's token, for the account, licence, version
    /// and dashboard helpers. Without a token the result is Unauthorized and nothing is sent; a
    /// 401 reply drops the token so the next call logs in again; a transport failure or timeout
    /// becomes a failed result instead of a throw.
    /// </summary>
    internal static class ServiceRequest
    {
        /// <summary>
        /// A null timeout keeps HttpHelper_Request's default; postData is sent only with POST.
        /// </summary>
        internal static async Task<HttpHelperResult<T>> Send<T>(TokenHelper tokenHelper, HttpMethod method, String endpointQuery, object postData, TimeSpan? timeout)
        {
            try
            {
                string accessToken = tokenHelper == null ? null : await tokenHelper.ResolveAccessToken();
                if (String.IsNullOrEmpty(accessToken))
                    return new HttpHelperResult<T>() { Success = false, StatusCode = HttpStatusCode.Unauthorized, ErrorMessage = tokenHelper?.LastErrorMessage ?? "Not signed in" };

                HttpHelper_Request request = new HttpHelper_Request()
                {
                    RequestUri = new Uri(new Uri(tokenHelper.ServiceAddress), endpointQuery),
                    PostData = postData
                };
                if (timeout.HasValue)
                    request.Timeout = timeout.Value;

                HttpHelper httpHelper = new HttpHelper(accessToken);
                HttpHelperResult<T> result = (method == HttpMethod.Post) ? await httpHelper.Post<T>(request) : await httpHelper.Get<T>(request);

                if (result.StatusCode == HttpStatusCode.Unauthorized)
                    tokenHelper.ResetAccessToken();

                return result;
            }
            catch (Exception e)
            {
                return new HttpHelperResult<T>() { Success = false, StatusCode = HttpStatusCode.InternalServerError, ErrorMessage = e.Message };
            }
        }
    }
}
