/*
 * Builds one request per call, adds the token when present, limits the wait to the request's
 * Timeout and turns the reply into an HttpHelperResult that carries either the error text or the
 * deserialised body.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Helpers
{
    /// <summary>
    /// Sends JSON requests to the service with the access token as a Bearer header. A transport
    /// failure or timeout throws; callers turn it into a failed result.
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// One client is shared by all instances; its timeout is infinite, so only the per-call
        /// cancellation in Send ends a slow request.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private readonly string _accessToken;

        public HttpHelper(string accessToken)
        {
            _accessToken = accessToken;
        }

        public Task<HttpHelperResult<T>> Post<T>(HttpHelper_Request request)
        {
            // PostData is serialised with Json.NET, so a null PostData is sent as the JSON text
            // null.
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, request.RequestUri)
            {
                Content = new StringContent(JsonConvert.SerializeObject(request.PostData), Encoding.UTF8, "application/json")
            };
            return Send<T>(message, request.Timeout);
        }

        public Task<HttpHelperResult<T>> Get<T>(HttpHelper_Request request)
        {
            return Send<T>(new HttpRequestMessage(HttpMethod.Get, request.RequestUri), request.Timeout);
        }

        private async Task<HttpHelperResult<T>> Send<T>(HttpRequestMessage message, TimeSpan timeout)
        {
            using (message)
            using (CancellationTokenSource cts = new CancellationTokenSource(timeout))
            {
                if (!String.IsNullOrEmpty(_accessToken))
                    message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);

                // With the default completion option, SendAsync reads the whole body before it
                // returns, so the timeout also covers the download.
                using (HttpResponseMessage response = await _httpClient.SendAsync(message, cts.Token))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    HttpHelperResult<T> result = new HttpHelperResult<T>() { Success = response.IsSuccessStatusCode, StatusCode = response.StatusCode };

                    // A failing 404 with an empty body gives "404 Not Found"; a non-empty error
                    // body is kept unparsed, and a 2xx reply with no body leaves ResponseData at
                    // default(T).
                    if (!result.Success)
                        result.ErrorMessage = String.IsNullOrEmpty(body) ? ((int)response.StatusCode).ToString() + " " + response.ReasonPhrase : body;
                    else if (!String.IsNullOrEmpty(body))
                        result.ResponseData = JsonConvert.DeserializeObject<T>(body);

                    return result;
                }
            }
        }
    }
}
