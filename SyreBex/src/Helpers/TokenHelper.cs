using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Helpers
{
    /// <summary>
    /// Holds one user's sign-in and the access token it gives. The service address is read from the
    /// LANTETOR_SERVICE_ADDRESS environment variable; the code names no host.
    /// </summary>
    public class TokenHelper
    {
        private const String _tokenEndpoint = "/token";
        private static readonly HttpClient _httpClient = new HttpClient() { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly string _userName;
        private readonly string _password;
        private readonly string _deviceID;
        private readonly string _appCode;
        private readonly string _appVersion;

        /// <summary>
        /// Base address of the service, e.g. "http://127.0.0.1:5080"; empty when the variable is
        /// not set, which makes every call fail.
        /// </summary>
        public string ServiceAddress { get; set; } = Environment.GetEnvironmentVariable("LANTETOR_SERVICE_ADDRESS") ?? "";

        /// <summary>
        /// Null until a login succeeds, and again after ResetAccessToken.
        /// </summary>
        public string AccessToken { get; private set; }

        /// <summary>
        /// Why the last login failed; null after a successful one.
        /// </summary>
        public string LastErrorMessage { get; private set; }

        public TokenHelper(string userName, string password, string deviceID, string appCode, string appVersion)
        {
            _userName = userName;
            _password = password;
            _deviceID = deviceID;
            _appCode = appCode;
            _appVersion = appVersion;
        }

        /// <summary>
        /// Posts the credentials as an OAuth password grant to /token. Returns true only when a token
        /// came back; otherwise LastErrorMessage says why, and nothing throws.
        /// </summary>
        public async Task<bool> Login(TimeSpan timeout)
        {
            try
            {
                FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string>()
                {
                    { "grant_type", "password" },
                    { "username", _userName ?? "" },
                    { "password", _password ?? "" },
                    { "device_id", _deviceID ?? "" },
                    { "app_code", _appCode ?? "" },
                    { "app_version", _appVersion ?? "" },
                });

                using (CancellationTokenSource cts = new CancellationTokenSource(timeout))
                using (HttpResponseMessage response = await _httpClient.PostAsync(new Uri(new Uri(ServiceAddress), _tokenEndpoint), form, cts.Token))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    JObject reply = String.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);

                    if (!response.IsSuccessStatusCode || String.IsNullOrEmpty((string)reply["access_token"]))
                    {
                        AccessToken = null;
                        LastErrorMessage = (string)reply["error_description"] ?? ((int)response.StatusCode).ToString() + " " + response.ReasonPhrase;
                        return false;
                    }

                    AccessToken = (string)reply["access_token"];
                    LastErrorMessage = null;
                    return true;
                }
            }
            catch (Exception e)
            {
                AccessToken = null;
                LastErrorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the current token, logging in first when there is none; null when the login
        /// fails.
        /// </summary>
        public async Task<string> ResolveAccessToken()
        {
            if (String.IsNullOrEmpty(AccessToken))
                await Login(TimeSpan.FromSeconds(30));

            return AccessToken;
        }

        /// <summary>
        /// Drops the token, so the next ResolveAccessToken logs in again.
        /// </summary>
        public void ResetAccessToken()
        {
            AccessToken = null;
        }
    }
}
