using SyreBex.Sync;

namespace TelemetryProcessing
{
    /// <summary>
    /// Stub for <c>ILocalTelemetryStorageInterface</c> when there's no local storage
    /// of telemetry that has not been sent to cloud yet.
    /// </summary>
    public class NoLocalTelemetryStorageStub : ILocalTelemetryStorageInterface
    {
        /// <inheritdoc />
        public async System.Threading.Tasks.Task<int> PendingCount(SyncQueueItem.JsonDataType? dataTypeFilter)
        {
            // Always reports zero pending items whatever the filter, including a null filter, so
            // callers see nothing waiting to be sent.
            return await System.Threading.Tasks.Task.FromResult(0);
        }

        /// <inheritdoc />
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<SyncQueueItem>> GetPending(int maxResults)
        {
            // Returns a new empty list on every call, ignoring maxResults, so callers can add to
            // it without affecting later results.
            return await System.Threading.Tasks.Task.FromResult(new System.Collections.Generic.List<SyncQueueItem>());
        }

        /// <inheritdoc />
        public async System.Threading.Tasks.Task<bool> Queue(System.Collections.Generic.List<SyncQueueItem> queueItems)
        {
            // Reports success without keeping the items; anything queued here is never returned by
            // GetPending.
            return await System.Threading.Tasks.Task.FromResult(true);
        }

        /// <inheritdoc />
        public async System.Threading.Tasks.Task<bool> Dequeue(System.Guid recordID)
        {
            // Reports success for any ID, even one that was never queued.
            return await System.Threading.Tasks.Task.FromResult(true);
        }
    }
}
