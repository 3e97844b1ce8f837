using SyreBex.BindingModels;
using System;
using System.Net;
using System.Threading.Tasks;

namespace SyreBex.Helpers
{
    /// <summary>
    /// Uploads exception traces to the service under the signed-in user's token.
    /// </summary>
    public class ExceptionsHelper
    {
        private const String _addEndpoint = "/api/v2/ExceptionTrace/Add";
        private readonly TokenHelper _tokenHelper;

        public ExceptionsHelper(TokenHelper tokenHelper)
        {
            _tokenHelper = tokenHelper;
        }

        /// <summary>
        /// Without a token the result is Unauthorized and nothing is sent; a 401 reply drops the
        /// token so the next attempt logs in again.
        /// </summary>
        public async Task<HttpHelperResult<object>> Add(ExceptionTraceBindingModel trace)
        {
            string accessToken = await _tokenHelper.ResolveAccessToken();
            if (String.IsNullOrEmpty(accessToken))
                return new HttpHelperResult<object>() { Success = false, StatusCode = HttpStatusCode.Unauthorized, ErrorMessage = _tokenHelper.LastErrorMessage };

            HttpHelperResult<object> result = await new HttpHelper(accessToken).Post<object>(new HttpHelper_Request()
            {
                RequestUri = new Uri(new Uri(_tokenHelper.ServiceAddress), _addEndpoint),
                PostData = trace,
                Timeout = TimeSpan.FromMinutes(1)
            });

            if (result.StatusCode == HttpStatusCode.Unauthorized)
                _tokenHelper.ResetAccessToken();

            return result;
        }
    }
}
