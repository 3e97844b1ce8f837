using SyreBex.Sync;

namespace TelemetryProcessing
{
    /// <summary>
    /// Telemetry processor status.
    /// </summary>
    public class ProcessorStatus
    {
        /// <summary>
        /// Statuses that <c>TelemetryProcessor</c> reports.
        /// </summary>
        public enum ProcessorStatusCode : int
        {
            /// <summary>Assetto Corsa is not in a session</summary>
            WaitingForSessionToStart,
            /// <summary>Actively recording - session is started</summary>
            InSession,
            /// <summary>Actively recording - session is finishing</summary>
            FinishingSession,
            /// <summary>Waiting for state update after session</summary>
            SessionCompleted
        }

        /// <summary>
        /// Last reported status.
        /// </summary>
        public ProcessorStatusCode Status { get; private set; }
        /// <summary>
        /// Last reported sync status.
        /// </summary>
        public SyncStatus SyncStatus { get; private set; }
        /// <summary>
        /// Pending telemetry count.
        /// </summary>
        public int PendingCount { get; private set; }

        /// <summary>
        /// Sets the <c>ProcessorStatus</c>.
        /// </summary>
        public void SetStatus(ProcessorStatusCode statusCode)
        {
            // Only stores the code; no order between the four statuses is enforced, so any code
            // may follow any other.
            Status = statusCode;
        }

        /// <summary>
        /// Sets the <c>SyncStatus</c>.
        /// </summary>
        public void SetSyncStatus(SyncStatus syncStatus)
        {
            // Replaces the last reported sync status with no check against the processor status.
            SyncStatus = syncStatus;
        }

        /// <summary>
        /// Sets the pending telemetry count.
        /// </summary>
        public void SetPendingCount(int pendingCount)
        {
            // Stored as given with no range check, so a negative count passes through unchanged.
            PendingCount = pendingCount;
        }
    }
}
