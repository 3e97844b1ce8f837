using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelemetryProcessing
{
  /// <summary>
  /// Local store for sync queue items waiting to be uploaded.
  /// </summary>
  public interface ILocalTelemetryStorageInterface
  {
    #region Helper methods

    /// <summary>
    /// Count of PENDING records. Might be 0.
    /// </summary>
    /// <param name="dataTypeFilter"></param>
    /// <returns></returns>
    Task<int> PendingCount(SyncQueueItem.JsonDataType? dataTypeFilter);

    #endregion Helper methods

    #region Queue methods

    /// <summary>
    /// Get the next items to process from the Queue, in order of priority.
    /// </summary>
    /// <param name="maxResults"></param>
    /// <returns></returns>
    Task<List<SyncQueueItem>> GetPending(int maxResults);

    /// <summary>
    /// Insert new items into the Queue.
    /// </summary>
    /// <param name="queueItems"></param>
    /// <returns></returns>
    Task<bool> Queue(List<SyncQueueItem> queueItems);

    /// <summary>
    /// Remove the item from the Queue.
    /// </summary>
    /// <param name="recordID"></param>
    /// <returns></returns>
    Task<bool> Dequeue(Guid recordID);

    #endregion Queue methods
  }
}
