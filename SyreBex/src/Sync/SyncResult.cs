using System;

namespace SyreBex.Sync
{
    /// <summary>
    /// The outcome of one sync call; RetryDelay is set only for a failure, and the failure's
    /// message is not kept.
    /// </summary>
    public class SyncResult
    {
        public SyncResultCode ResultCode { get; private set; }
        public TimeSpan? RetryDelay { get; private set; }

        public static SyncResult FromSuccess()
        {
            return new SyncResult() { ResultCode = SyncResultCode.Success };
        }

        /// <summary>
        /// The server refused the data itself, so it should not be sent again.
        /// </summary>
        public static SyncResult FromServerRejected()
        {
            return new SyncResult() { ResultCode = SyncResultCode.ServerRejected };
        }

        public static SyncResult FromFailed(string errorMessage, TimeSpan retryDelay)
        {
            return new SyncResult() { ResultCode = SyncResultCode.Failed, RetryDelay = retryDelay };
        }
    }
}
