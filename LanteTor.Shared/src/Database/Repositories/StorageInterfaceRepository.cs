/*
 * Counts, reads, adds and removes pending sync items in a storage database through one context
 * that the constructor creates and owns. Every data method catches any exception and returns a
 * default result instead: 0, null or false. All methods share that context, so its saves also
 * write any other changes it is tracking.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using LanteTor.Shared.Database.Models.Storage;
using LanteTor.Shared.Enums;

namespace LanteTor.Shared.Database.Repositories
{
    public class StorageInterfaceRepository : System.IDisposable
    {
        private StorageInterfaceDBContext _dc;
        private bool disposed = false;
        /// <summary>
        /// Set true by the constructor; Dispose releases the context only when this flag is true.
        /// </summary>
        private bool _bIsContextOwner;

        public StorageInterfaceRepository(RuntimePlatform runtimePlatform)
        {
            _bIsContextOwner = true;
            _dc = new StorageInterfaceDBContext(runtimePlatform);
        }


        /// <summary>
        /// A call with disposing false leaves the context alone but still marks the object
        /// disposed, so later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (_bIsContextOwner)
                    {
                        _dc?.Dispose();
                    }
                }
            }
            disposed = true;
        }


        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }


        /// <summary>
        /// A null filter counts every row; otherwise only rows whose DataType equals the filter. A
        /// failure returns 0, which looks the same as an empty queue.
        /// </summary>
        public async Task<int> PendingCount(int? dataTypeFilter)
        {
            try
            {
                if (dataTypeFilter == null)
                {
                    int allCount = await _dc.PendingSyncItems.CountAsync();
                    return allCount;
                }
                else
                {
                    int typeCount = await _dc.PendingSyncItems.Where(e => e.DataType == dataTypeFilter).CountAsync();
                    return typeCount;
                }            
            }
            catch (System.Exception)
            {
                return 0;
            }
        }


        public async Task<List<DB_PendingSyncItems>> GetPending(int maxResults)
        {
            try
            {
                // Zero or less means no limit; for example, 5 returns at most five rows, with no
                // ordering applied.
                if (maxResults <= 0)
                {
                    // no limit
                    List<DB_PendingSyncItems> results = await _dc.PendingSyncItems.ToListAsync();
                    return results;
                }
                else
                {
                    List<DB_PendingSyncItems> results = await _dc.PendingSyncItems.Take(maxResults).ToListAsync();
                    return results;
                }
            }
            catch (System.Exception)
            {
                // Null marks failure, unlike an empty list, which means nothing is pending.
                return null;
            }
        }


        public async Task<bool> Queue(List<DB_PendingSyncItems> queueItems)
        {
            try
            {
                _dc.PendingSyncItems.AddRange(queueItems);
                int recordsAdded = await _dc.SaveChangesAsync();
                // An empty list saves 0 rows and so returns true unless other changes were
                // pending.
                return (recordsAdded == queueItems.Count);
            }
            catch (System.Exception)
            {
                // A null list also ends up here.
                return false;
            }
        }


        public async Task<bool> Dequeue(System.Guid recordID)
        {
            try
            {
                // locate the record for removal
                DB_PendingSyncItems pendingItem = _dc.PendingSyncItems.Where(e => e.RecordID == recordID).FirstOrDefault();

                // ensure record found
                if (pendingItem != null)
                {
                    // A missing record is not removed, so the save below finds nothing to write
                    // and the method returns false.
                    _dc.PendingSyncItems.Remove(pendingItem);
                }

                // save changes - check if we did anything
                return (await _dc.SaveChangesAsync()) > 0;
            }
            catch (System.Exception)
            {
                return false;
            }
        }


    }

}
