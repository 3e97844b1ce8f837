/*
 * Keeps a queue of pending sync records in local storage: it counts them, reads a batch, adds
 * items and removes one by its record ID. SyncQueueItem is converted to DB_PendingSyncItems on the
 * way in and back again on the way out, with the data type enum stored as an int. Each public
 * method creates its own StorageInterfaceRepository for the platform given at construction and
 * disposes it when the call ends. No repository or connection is held between calls, so the
 * methods can be called in any order.
 */
using LanteTor.Shared.Database.Models.Storage;
using LanteTor.Shared.Database.Repositories;
using LanteTor.Shared.Enums;
using TelemetryProcessing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanteTor.Shared.Services
{
    public class LocalTelemetryStorageInterface : ILocalTelemetryStorageInterface
    {
        /// <summary>
        /// The only state kept across calls; it is passed to every repository this class creates.
        /// </summary>
        private RuntimePlatform _runtimePlatform;

        public LocalTelemetryStorageInterface(RuntimePlatform runtimePlatform)
        {
            _runtimePlatform = runtimePlatform;
        }

        public async Task<int> PendingCount(SyncQueueItem.JsonDataType? dataTypeFilter = null)
        {
            using (var repo = new StorageInterfaceRepository(_runtimePlatform))
            {
                // The nullable enum is cast to int? so that a null filter stays null for the
                // repository and a set filter reaches it as its underlying integer.
                int pendingCount = await repo.PendingCount((int?)dataTypeFilter);
                DebugOutput($"Current pending sync records count (filter: {(dataTypeFilter == null ? "null" : dataTypeFilter.ToString())}) is {pendingCount}");
                return pendingCount;
            }
        }

        public async Task<List<SyncQueueItem>> GetPending(int maxResults)
        {
            using (var repo = new StorageInterfaceRepository(_runtimePlatform))
            {
                var dbResults = await repo.GetPending(maxResults);
                // A null result from the repository becomes an empty list, so callers can always
                // enumerate the return value.
                if (dbResults == null)
                    return new List<SyncQueueItem>();

                // The stored int is cast straight back to JsonDataType without a range check, so
                // an integer outside the enum's defined values passes through as is.
                return dbResults.Select(e => new SyncQueueItem(e.RecordID, (SyncQueueItem.JsonDataType)e.DataType, e.SerializedData)).ToList();
            }
        }

        public async Task<bool> Queue(List<SyncQueueItem> queueItems)
        {
            // Null or empty input returns false before any repository is created.
            if (queueItems == null || queueItems.Count == 0)
                return false;

            using (var repo = new StorageInterfaceRepository(_runtimePlatform))
            {
                var queueDbItems = queueItems.Select(e => new DB_PendingSyncItems()
                {
                    RecordID = e.RecordID,
                    DataType = (int)e.DataType,
                    SerializedData = e.SerializedData,
                }).ToList();

                if (queueDbItems == null || queueDbItems.Count == 0)
                    return false;

                // The repository's result is returned unchanged, so false means the repository
                // reported failure for the batch as a whole.
                bool success = await repo.Queue(queueDbItems);
                if (success)
                    DebugOutput($"Queue: {queueItems.Count} items queued successfully in pending storage!");
                else
                    DebugOutput($"Queue: {queueItems.Count} items failed to be queued in pending storage!");

                return success;
            }
        }

        public async Task<bool> Dequeue(Guid recordID)
        {
            using (var repo = new StorageInterfaceRepository(_runtimePlatform))
            {
                // Removes the record whose RecordID matches, the same ID that GetPending returns
                // on each SyncQueueItem.
                bool success = await repo.Dequeue(recordID);
                if (success)
                    DebugOutput("Dequeue: record was successfully dequeued!");
                else
                    DebugOutput("Dequeue: failed to dequeue the specified record!");

                return success;
            }
        }

        private void DebugOutput(string message)
        {
        }
    }
}
