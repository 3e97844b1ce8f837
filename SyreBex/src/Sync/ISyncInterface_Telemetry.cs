/*
 * Defines the telemetry sync contract: a session, or a list of analysis laps, is uploaded and a
 * SyncResult comes back. The OnSyncStatusUpdated event carries SyncStatus steps during the upload.
 */
using SyreBex.BindingModels;
using System;
using System.Collections.Generic;

namespace SyreBex.Sync
    {
    //-------------------------------------------------------------------------------

#pragma warning disable CS1591
    public enum SyncResultCode
        {
        Success,
        Failed,
        ServerRejected,
        }

    public enum SyncStatus
        {
        Idle,
        LogginIn,
        /// <summary>
        /// SubmitSession is set to 10, so SubmitAnalysisLaps follows as 11, leaving a gap after
        /// Idle (0) and LogginIn (1).
        /// </summary>
        SubmitSession = 10,
        SubmitAnalysisLaps
        }
#pragma warning restore CS1591

    //-------------------------------------------------------------------------------

    public interface ISyncInterface_Telemetry
        {
        event EventHandler<SyncStatus> OnSyncStatusUpdated;

        System.Threading.Tasks.Task<SyncResult> Sync(Telemetry_SessionBindingModel session);

        System.Threading.Tasks.Task<SyncResult> Sync(List<Analysis_LapBindingModel> lapInfo);
        }


    //-------------------------------------------------------------------------------

    }
