/*
 * Uploads telemetry sessions and analysis-lap lists to two fixed endpoints through Sync_Internal,
 * each with a 5 minute timeout. Each upload sets a submitting status first, and the finally block
 * returns the status to Idle on every path. The base tuple is translated into a SyncResult. A 400
 * becomes a server rejection with no retry delay. Other failures keep the error message and the
 * delay chosen by the base class, and a null result or thrown exception gets a 1 minute retry.
 */
using SyreBex.Helpers;
using SyreBex.BindingModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;

namespace SyreBex.Sync
{
    public class SyncInterface_Telemetry : SyncInterfaceBase, ISyncInterface_Telemetry
    {
        /// <summary>
        /// The leading slash makes these replace any path in the service base address.
        /// </summary>
        private const String _sessionEndpoint = "/api/v2/Telemetry/SaveSession";
        private const String _analysisLapEndpoint = "/api/v2/Telemetry/SaveAnalysisLap";

        public SyncInterface_Telemetry(TokenHelper tokenHelper) : base(tokenHelper) { }

        public async Task<SyncResult> Sync(Telemetry_SessionBindingModel session)
        {
            try
            {
                SetStatus(SyncStatus.SubmitSession);

                var status = await base.Sync_Internal(_sessionEndpoint, session, TimeSpan.FromMinutes(5));

                // Item1 is the success flag, Item2 the HTTP result and Item3 the suggested retry
                // delay.
                if (status.Item1 == false)
                {
                    if (status.Item2 == null)
                        return SyncResult.FromFailed("Unknown error, request result is null!", TimeSpan.FromMinutes(1));

                    // A 400 means the server refused the data itself, so it is reported as
                    // rejected rather than as a retryable failure.
                    if (status.Item2.StatusCode == HttpStatusCode.BadRequest)
                    {
                        return SyncResult.FromServerRejected();
                    }
                    else
                        return SyncResult.FromFailed(status.Item2.ErrorMessage, status.Item3);
                }

                return SyncResult.FromSuccess();
            }
            catch (Exception e)
            {
                return SyncResult.FromFailed(e.Message, TimeSpan.FromMinutes(1));
            }
            finally
            {
                // Runs after every return and after the catch, so listeners always end on Idle.
                SetStatus(SyncStatus.Idle);
            }
        }

        /// <summary>
        /// Same flow as the session overload, but with the analysis-lap endpoint and the
        /// SubmitAnalysisLaps status; the list is sent as the POST body.
        /// </summary>
        public async Task<SyncResult> Sync(List<Analysis_LapBindingModel> lapInfo)
        {
            try
            {
                SetStatus(SyncStatus.SubmitAnalysisLaps);

                var status = await base.Sync_Internal(_analysisLapEndpoint, lapInfo, TimeSpan.FromMinutes(5));

                if (status.Item1 == false)
                {
                    if (status.Item2 == null)
                        return SyncResult.FromFailed("Unknown error, request result is null!", TimeSpan.FromMinutes(1));

                    if (status.Item2.StatusCode == HttpStatusCode.BadRequest)
                    {
                        return SyncResult.FromServerRejected();
                    }
                    else
                        return SyncResult.FromFailed(status.Item2.ErrorMessage, status.Item3);
                }

                return SyncResult.FromSuccess();
            }
            catch (Exception e)
            {
                return SyncResult.FromFailed(e.Message, TimeSpan.FromMinutes(1));
            }
            finally
            {
                SetStatus(SyncStatus.Idle);
            }
        }
    }
}
