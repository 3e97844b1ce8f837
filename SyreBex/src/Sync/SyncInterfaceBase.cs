/*
 * Shared plumbing for classes that call the remote service. Each call resolves an access token
 * through TokenHelper and builds a request relative to the service base address. Sync_Internal
 * then POSTs a body and Fetch_Internal GETs a typed result. Status changes are stored in
 * _syncStatus and raised through OnSyncStatusUpdated, so listeners can follow a sync. Neither
 * method lets an exception escape: failures come back as unsuccessful HttpHelperResult values, and
 * Sync_Internal also suggests a retry delay.
 */
using SyreBex.Helpers;
using SyreBex.BindingModels;
using SyreBex.ViewModels;
using System;
using System.Net;
using System.Threading.Tasks;


namespace SyreBex.Sync
{
    public class SyncInterfaceBase
    {
        public event EventHandler<SyncStatus> OnSyncStatusUpdated;
        /// <summary>
        /// Last status passed to SetStatus; Sync_Internal reads it to restore the earlier status
        /// after a temporary LogginIn.
        /// </summary>
        private SyncStatus _syncStatus;
        protected TokenHelper TokenHelper { get; private set; }
        /// <summary>
        /// A new Uri is built on every read. Request URIs are resolved against it, so an endpoint
        /// beginning with "/" replaces any path in the service address.
        /// </summary>
        public Uri BaseServiceURI { get { return new Uri(TokenHelper?.ServiceAddress ?? ""); } }


        public SyncInterfaceBase(TokenHelper tokenHelper)
        {
            this.TokenHelper = tokenHelper;
        }

        /// <summary>
        /// The event is raised synchronously on the caller's thread after the field is updated, so
        /// handlers see the new status already stored.
        /// </summary>
        protected void SetStatus(SyncStatus status)
        {
            _syncStatus = status;
            OnSyncStatusUpdated?.Invoke(this, status);
        }

        /// <summary>
        /// Returns (success, result, retry delay). The delay is zero on success and for status
        /// codes not listed below.
        /// </summary>
        protected async Task<(bool, HttpHelperResult<object>, TimeSpan)> Sync_Internal(String endpointQuery, Object body, TimeSpan timeout)
        {
            TimeSpan retry = TimeSpan.FromSeconds(0);

            try
            {
                // Captured before any LogginIn status is set, so the status the subclass set (for
                // example SubmitSession) can be put back afterwards.
                SyncStatus prevStatus = _syncStatus;

                // LogginIn is shown only when no token is cached, because only then does
                // ResolveAccessToken have to log in.
                if (String.IsNullOrEmpty(TokenHelper.AccessToken))
                {
                    SetStatus(SyncStatus.LogginIn);
                }

                String accessToken = await TokenHelper.ResolveAccessToken();

                if (String.IsNullOrEmpty(accessToken))
                {
                    // Token failure is reported as Forbidden with a 15 minute retry, and the HTTP
                    // call is never attempted.
                    return (false, new HttpHelperResult<object>() { ErrorMessage = TokenHelper.LastErrorMessage, ResponseData = null, StatusCode = HttpStatusCode.Forbidden, Success = false }, TimeSpan.FromMinutes(15));
                }

                HttpHelper httpHelper = new HttpHelper(accessToken);

                // Compares the current status, not the local flag, so the earlier status is
                // restored only if LogginIn is still showing.
                if (_syncStatus == SyncStatus.LogginIn)
                {
                    SetStatus(prevStatus);
                }

                // Build the HttpHelperRequest
                HttpHelper_Request request = new HttpHelper_Request()
                {
                    RequestUri = new Uri(this.BaseServiceURI, endpointQuery),
                    PostData = body,
                    Timeout = timeout
                };


                HttpHelperResult<object> httpHelperResult = await httpHelper.Post<object>(request);

                // Retry delays by status: 400 gives 1 minute, 401 gives 1 second, 500 gives 15
                // minutes and 503 gives 1 minute.
                if (httpHelperResult.StatusCode == HttpStatusCode.BadRequest)
                {
                    retry = TimeSpan.FromMinutes(1);
                }
                else if (httpHelperResult.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Clearing the token makes the next Sync_Internal or Fetch_Internal resolve a
                    // fresh one, which is why the retry after 401 can be so short.
                    TokenHelper.ResetAccessToken();
                    retry = TimeSpan.FromSeconds(1);
                }
                else if (httpHelperResult.StatusCode == HttpStatusCode.InternalServerError)
                {
                    retry = TimeSpan.FromMinutes(15);
                }
                else if (httpHelperResult.StatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    retry = TimeSpan.FromMinutes(1);
                }

                return (httpHelperResult.Success, httpHelperResult, retry);

            }
            catch (Exception e)
            {
                // Any thrown exception, including a token or URI error, becomes a 500-style
                // failure with a 1 minute retry.
                return (false, new HttpHelperResult<object>() { ErrorMessage = e.Message, ResponseData = null, StatusCode = HttpStatusCode.InternalServerError, Success = false }, TimeSpan.FromMinutes(1));
            }
        }

        /// <summary>
        /// GET counterpart of Sync_Internal. It sets no status and returns no retry delay, and it
        /// reports token failure as Unauthorized rather than Forbidden, using "Unknown Error" when
        /// TokenHelper has no message.
        /// </summary>
        protected async Task<(bool, HttpHelperResult<T>)> Fetch_Internal<T>(String endpointQuery, TimeSpan timeout) where T : class
        {
            try
            {
                String accessToken = await TokenHelper.ResolveAccessToken();

                if (String.IsNullOrEmpty(accessToken))
                {
                    HttpHelperResult<T> result = new HttpHelperResult<T>() { ErrorMessage = TokenHelper.LastErrorMessage ?? "Unknown Error", ResponseData = null, StatusCode = HttpStatusCode.Unauthorized, Success = false };
                    return (false, result);
                }

                HttpHelper httpHelper = new HttpHelper(accessToken);

                // Build the HttpHelperRequest
                HttpHelper_Request request = new HttpHelper_Request()
                {
                    RequestUri = new Uri(this.BaseServiceURI, endpointQuery),
                    Timeout = timeout
                };


                HttpHelperResult<T> httpHelperResult = await httpHelper.Get<T>(request);

                return (httpHelperResult.Success, httpHelperResult);
            }
            catch (Exception e)
            {
                HttpHelperResult<T> result = new HttpHelperResult<T>() { ErrorMessage = e.Message, ResponseData = null, StatusCode = HttpStatusCode.InternalServerError, Success = false };
                return (false, result);
            }
        }
    }
}
