namespace TelemetryProcessing
{
    using Newtonsoft.Json;
    using SyreBex.BindingModels;
    using SyreBex.Sync;
    using SelroLix.Shared.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using TelemetryEngine.Extensions;
    using TelemetryInterfaces;
    using TelemetryInterfaces.RSTX.Helpers;
    using TelemetryProcessing.Entities;
    using TelemetryProcessing.Enums;
    using SessionTypes = TelemetryEngine.Telemetry.SessionTypes;

    /// <summary>
    /// Handles the compilation and submission of telemetry data to SelvoVan.
    /// This class hooks into a telemetry interface and watches for updates to data.
    /// </summary>
    public class SelroLixTelemetryProcessor : ITelemetryProcessor
    {
        //------------------------------------------ Private Shared ------------------------------------------

        // All access to the queue MUST go through PeekQueue, AddQueueItems, RemoveQueueItem or PendingQueueItemCount methods.
        private object _pendingLock = new object();

        // Not to be accessed directly!! Use _pendingLock object and the following relevant methods:
        // PeekQueue, AddQueueItems, RemoveQueueItem, PendingQueueItemCount.
        // Mirrors what's stored within the storage interface, mostly to allow use of threading primatives.
        private List<SyncQueueItem> _backingStore_pendingQueueItems = new List<SyncQueueItem>();

        //------------------------------------------ Private Instance ------------------------------------------

        private IInterfaceReader _telemetryInterface = null;
        private ISyncInterface_Telemetry _syncInterface = null;
        private ILocalTelemetryStorageInterface _storage = null;
        private ILog _log = null;

        // Application-related tracking info
        private string _appName;
        private string _appVersion;
        private string _deviceID;

        // Tracking
        private Session _session = null;
        private Lap _currentLap = null;
        private Analysis _analysisData = null;
        private int _lastUnofficialPlayerLapNumber = 0;

        // Tracking
        private ProcessorStatus _status = new ProcessorStatus();
        private ManualResetEventSlim _mreSyncTask = new ManualResetEventSlim();
        private SyncOptions _options = new SyncOptions();
        private object _sessionLock = new object();
        private TelemetryEngine.Telemetry.Telemetry _lastTelemetry = null;
        private System.Timers.Timer _autoFinaliseTimer = null;
        private TimeSpan _autoFinaliseInterval = TimeSpan.FromSeconds(7);

        //------------------------------------------ Public ------------------------------------------

        public bool IsAnalysisEnabled { get; private set; } = true;

        public Session Session { get { return _session; } }

        public Task QueueSessionTask { get; private set; } = null;

        public Task SyncWithServerTask { get; private set; } = null;

        public event EventHandler<ProcessorStatus> OnStatusUpdated;

        public SelroLixTelemetryProcessor(string appName, string appVersion, string deviceID)
        {
            this._appName = appName ?? "";
            this._appVersion = appVersion ?? "";
            this._deviceID = deviceID ?? "";

            this._log = LogFactory.CreateLogger(SyreBex.AppLogging.LogCategory.Telemetry, "SelroLixTelemetryProcessor", "", 16);

            // AutoReset is false, so the timer fires once per quiet spell and is started again by
            // the next accepted update.
            this._autoFinaliseTimer = new System.Timers.Timer(this._autoFinaliseInterval.TotalMilliseconds);
            this._autoFinaliseTimer.AutoReset = false;
            this._autoFinaliseTimer.Elapsed += this.AutoFinaliseTimer_Elapsed;
        }

        public void AttachTelemetryInterface(IInterfaceReader telemetryInterface, SyncOptions options)
        {
            // A new reader records a new session: the one the previous reader left is finalised
            // first, under its own options, as a session change within one reader is.
            if (telemetryInterface != null)
                this.FinaliseCurrentSession(false);

            // A null options object falls back to defaults, so the sync checks never see null.
            this._options = options ?? new SyncOptions();

            // Handlers are removed from the old interface first, so switching interfaces never
            // leaves events wired twice.
            if (this._telemetryInterface != null)
            {
                this._telemetryInterface.OnUpdateSelvoVan -= _telemetryInterface_OnUpdateSelvoVan;
                this._telemetryInterface.OnReset -= _telemetryInterface_OnReset;
            }

            this._telemetryInterface = telemetryInterface; // Note this is often null to unset any established interface (this is normal).

            // Analysis is off whenever no interface is attached.
            this.IsAnalysisEnabled = telemetryInterface?.IsAnalysisAllowed ?? false;

            if (this._telemetryInterface != null)
            {
                this._telemetryInterface.OnUpdateSelvoVan += _telemetryInterface_OnUpdateSelvoVan;
                this._telemetryInterface.OnReset += _telemetryInterface_OnReset;
            }

            this._log.TraceID = this._telemetryInterface?.InterfaceCode ?? "";
        }

        /// <summary>
        /// Detaches the previous telemetry reader. Once detached this <see cref="SelroLixTelemetryProcessor"/> is NOT usable.
        /// </summary>
        public void DetachTelemetryInterface()
        {
            AttachTelemetryInterface(null, null);

            // After detaching, a timer that is still counting fires after 100 ms instead of
            // waiting the full quiet interval, so the last session is finalised soon.
            this._autoFinaliseTimer.Interval = 100;
        }

        public void AttachSyncInterface(ISyncInterface_Telemetry syncInterface, ILocalTelemetryStorageInterface storageInterface)
        {
            if (this._syncInterface != null)
            {
                this._syncInterface.OnSyncStatusUpdated -= SyncInterface_OnSyncStatusUpdated;
            }
            
            this._syncInterface = syncInterface;
            // A stub stands in for null storage, so queue and dequeue calls always have a target.
            this._storage = storageInterface ?? new NoLocalTelemetryStorageStub();

            if (this._syncInterface != null)
            {
                this._syncInterface.OnSyncStatusUpdated += SyncInterface_OnSyncStatusUpdated;
                // Attaching a sync interface starts or wakes sync, so stored items from earlier
                // runs are sent.
                StartSyncTask();
            }
        }

        private void AutoFinaliseTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Each early return leaves the timer stopped until the next valid update starts it
                // again.
                if (this.Session == null)
                {
                    return;
                }

                if (this.Session.Submitted)
                {
                    return;
                }

                // Check if current session is complete, if so, trigger session finalisation
                var (validToSync, invalidReason) = this.Session.IsValidForSync();
                // A session that is not valid yet is left open rather than finalised.
                if (validToSync == false)
                {
                    return;
                }

                this.FinaliseCurrentSession(true);
            }
            catch (Exception)
            {
            }
        }

        private void SyncInterface_OnSyncStatusUpdated(object sender, SyncStatus e)
        {
            // Status events are raised only when a value actually changes. The same rule applies
            // in both SetStatus overloads.
            if (_status.SyncStatus == e)
            {
                return;
            }

            _status.SetSyncStatus(e);
            this.OnStatusUpdated?.Invoke(this, _status);
        }

        private void SetStatus(ProcessorStatus.ProcessorStatusCode statusCode)
        {
            if (_status.Status == statusCode)
            {
                return;
            }

            _status.SetStatus(statusCode);
            this.OnStatusUpdated?.Invoke(this, _status);
        }

        private void SetStatus(int pendingSyncCount)
        {
            if (_status.PendingCount == pendingSyncCount)
            {
                return;
            }

            _status.SetPendingCount(pendingSyncCount);
            this.OnStatusUpdated?.Invoke(this, _status);
        }

        public ProcessorStatus GetStatus()
        {
            return _status;
        }

        private void DebugOutput(string message)
        {
        }

        // All access to the queue MUST go through one of these methods:
        // PeekQueue, AddQueueItems, RemoveQueueItem, PendingQueueItemCount
        // DO NOT USE DIRECTLY
        private void AddQueueItems(List<SyncQueueItem> items)
        {
            // Null or empty lists are ignored so callers can pass either.
            if ((items == null) || (items.Count == 0))
            {
                return;
            }

            lock (_pendingLock)
            {
                _backingStore_pendingQueueItems.AddRange(items);
            }
        }

        // All access to the queue MUST go through one of these methods:
        // PeekQueue, AddQueueItems, RemoveQueueItem, PendingQueueItemCount
        // DO NOT USE DIRECTLY
        private int PendingQueueItemCount()
        {
            lock (_pendingLock)
            {
                return _backingStore_pendingQueueItems.Count;
            }
        }

        // All access to the queue MUST go through one of these methods:
        // PeekQueue, AddQueueItems, RemoveQueueItem, PendingQueueItemCount
        // DO NOT USE DIRECTLY
        private SyncQueueItem PeekQueue(int index = 0)
        {
            lock (_pendingLock)
            {
                // Index 0 on an empty list gives null through FirstOrDefault. Other indexes return
                // null when out of range.
                if (index == 0)
                {
                    return _backingStore_pendingQueueItems.FirstOrDefault();
                }
                else if (index < _backingStore_pendingQueueItems.Count)
                {
                    return _backingStore_pendingQueueItems[index];
                }
            }

            return null;
        }

        private void RemoveQueueItem(SyncQueueItem queueItem)
        {
            lock (_pendingLock)
            {
                _backingStore_pendingQueueItems.Remove(queueItem);
            }
        }

        private async Task<TimeSpan> SyncWithServer_Session(SyncQueueItem pending)
        {
            // Attempt to deserialise the queue json
            var model_session = pending.AsTelemetry_SessionBindingModel();

            string loggingID = "";

            SyncResult syncResult;
            
            if (model_session != null)
            {
                this.DebugOutput($"SyncWithServer - Submitting session {model_session.SessionGUID} to server..");

                loggingID = model_session.SessionGUID.ToString();
                syncResult = await this._syncInterface.Sync(model_session);
            }
            else
            {
                // Not deserialisable, means corrupted json in the queue table
                // This should never happen, but if it does, remove the erroneous json from the queue.
                this.DebugOutput($"SyncWithServer - Stored session failed to deserialise, rejecting..");

                // An item that cannot be read is treated as rejected so that it is removed rather
                // than retried for ever.
                syncResult = SyncResult.FromServerRejected();
            }

            // Determine if Accepted or Rejected, or non deserialisable
            if ((syncResult.ResultCode == SyncResultCode.Success) || (syncResult.ResultCode == SyncResultCode.ServerRejected))
            {
                if (syncResult.ResultCode == SyncResultCode.Success)
                {
                    this.DebugOutput($"Session {loggingID} synchronised successfully.");
                }
                else if (syncResult.ResultCode == SyncResultCode.ServerRejected)
                {
                    this.DebugOutput($"Session {loggingID} was REJECTED by the server, removing from local storage!");
                }

                // Removed from memory and from storage only on acceptance or explicit rejection.
                // Any other result leaves the item at the head of the queue to be retried.
                this.RemoveQueueItem(pending); // Only remove when synchronised, or explicitly rejected by the sync server.

                // Remove sync item from the pending offline queue
                if (this._storage != null)
                {
                    await this._storage.Dequeue(pending.RecordID);
                }

                // The next item follows after a short pause.
                return TimeSpan.FromMilliseconds(100);
            }

            this.DebugOutput($"Session {loggingID} synchronisation failed ({syncResult.ResultCode}), will retry in {syncResult.RetryDelay}.");
            // Retry delay comes from the sync result, falling back to one minute when none is
            // given.
            return syncResult.RetryDelay ?? TimeSpan.FromMinutes(1);
        }

        private async Task<TimeSpan> SyncWithServer_AnalysisLap(SyncQueueItem pending)
        {
            // Attempt to deserialise the queue json
            var model_analysisLap = pending.AsAnalysis_LapBindingModel();

            string loggingID = "";

            SyncResult syncResult;

            if (model_analysisLap != null)
            {
                this.DebugOutput($"SyncWithServer - Submitting analysis lap {model_analysisLap.Lap} to server..");

                loggingID = model_analysisLap.Lap.ToString();
                // Each analysis lap is sent on its own as a one-item list.
                syncResult = await this._syncInterface.Sync(new List<Analysis_LapBindingModel>() { model_analysisLap });
            }
            else
            {
                // Not deserialisable, means corrupted json in the queue table
                // This should never happen, but if it does, remove the erroneous json from the queue.
                this.DebugOutput($"SyncWithServer - Stored analysis lap failed to deserialise, rejecting..");

                syncResult = SyncResult.FromServerRejected();
            }

            // Determine if Accepted or Rejected, or non deserialisable
            if ((syncResult.ResultCode == SyncResultCode.Success) || (syncResult.ResultCode == SyncResultCode.ServerRejected))
            {
                if (syncResult.ResultCode == SyncResultCode.Success)
                {
                    this.DebugOutput($"Analysis Lap {loggingID} synchronised successfully.");
                }
                else if (syncResult.ResultCode == SyncResultCode.ServerRejected)
                {
                    this.DebugOutput($"Analysis Lap {loggingID} was REJECTED by the server, removing from local storage!");
                }

                // Same rule as for sessions: only acceptance or rejection removes the item.
                this.RemoveQueueItem(pending); // Only remove when synchronised, or explicitly rejected by the sync server.

                // Remove sync item from the pending offline queue
                if (this._storage != null)
                {
                    await this._storage.Dequeue(pending.RecordID);
                }

                return TimeSpan.FromMilliseconds(100);
            }

            this.DebugOutput($"Analysis Lap {loggingID} synchronisation failed ({syncResult.ResultCode}), will retry in {syncResult.RetryDelay}.");
            return syncResult.RetryDelay ?? TimeSpan.FromMinutes(1);
        }

        /// <summary>
        /// Synchronising blocking task that continues to execute until there is no more Session to sync.
        /// This is robust against changes to pending Sessions during sync, and takes advantage of the
        /// internal PeekQueue and PendingQueueItemCount methods which are thread safe.
        /// </summary>
        /// <returns></returns>
        private async Task SyncWithServer()
        {
            this.DebugOutput("SyncWithServer task is starting.");

            try
            {
                int countDb = 0;
                int countQueue = 0;

                countDb = _status.PendingCount;
                countQueue = this.PendingQueueItemCount();

                while (true)
                {
                    // Reset before looking for work. A StartSyncTask call that arrives while an
                    // item is being sent then sets the event and cuts the wait below short, rather
                    // than being lost.
                    this._mreSyncTask.Reset();

                    var (hadPending, pending) = await this.HasPendingSyncData();
                    if (hadPending == false)
                    {
                        // Exit loop and end Task
                        break;
                    }

                    var mreWaitTime = TimeSpan.FromMinutes(1);
                    switch (pending.DataType)
                    {
                        case SyncQueueItem.JsonDataType.Telemetry_SessionBindingModel:
                            {
                                mreWaitTime = await this.SyncWithServer_Session(pending);
                            }
                            break;
                        case SyncQueueItem.JsonDataType.Analysis_LapBindingModel:
                            {
                                mreWaitTime = await this.SyncWithServer_AnalysisLap(pending);
                            }
                            break;
                        default:
                            {
                                // Nuke the data, of unknown type
                                this.RemoveQueueItem(pending);

                                // Remove sync item from the pending offline queue
                                if (this._storage != null)
                                {
                                    await this._storage.Dequeue(pending.RecordID);
                                }

                                mreWaitTime = TimeSpan.FromSeconds(1);
                            }
                            break;
                    }

                    // Works out how many records are still waiting from the count taken when this
                    // task started. countDb is the stored total and countQueue the in-memory queue
                    // size at start, so items removed since then are subtracted. For example,
                    // countDb 10, countQueue 3 and 1 still queued now gives 10 - (3 - 1) = 8.
                    var pendingCount = (countDb - (countQueue - this.PendingQueueItemCount()));
                    this.SetStatus(pendingCount);

                    if (mreWaitTime > TimeSpan.FromSeconds(1))
                    {
                        this.DebugOutput($"SyncWithServer is delaying next sync for {mreWaitTime}");
                    }

                    // Waits on a pool thread. It wakes early if StartSyncTask sets the event,
                    // otherwise after the delay chosen above.
                    await Task.Run(() =>
                    {
                        return this._mreSyncTask.Wait(mreWaitTime);
                    });
                }                
            }
            catch (Exception ex)
            {
                _log.AddExceptionLog("SyncWithServer Exception", ex);

                // Cleared under the same lock StartSyncTask takes, so a later call starts a new task.
                lock (_pendingLock)
                {
                    this.SyncWithServerTask = null;
                }
            }

            this.DebugOutput("SyncWithServer has completed, task has stopped.");
        }

        private void StartSyncTask()
        {
            lock(_pendingLock)
            {
                // Without a sync interface no task is started; attaching one starts it.
                if (this._syncInterface == null)
                {
                    return;
                }

                // A running sync task is only woken here, so at most one SyncWithServer loop sends
                // items at a time.
                if (this.SyncWithServerTask != null)
                {
                    this._mreSyncTask.Set(); // Continues an existing sync task
                }
                else
                {
                    // Create a new sync task
                    this.SyncWithServerTask = Task.Run(async () =>
                    {
                        await this.SyncWithServer();
                    });
                }
            }
        }

        private async Task QueueSession(Session sessionRef, Analysis analysisRef, AnalysisSyncMode analysisSyncMode)
        {
            var queueItems = new List<SyncQueueItem>();

            try
            {
                int syncCount = 1;

                queueItems.Add(new SyncQueueItem((Telemetry_SessionBindingModel)sessionRef));

                if (analysisRef != null)
                {
                    var analysisLaps = analysisRef.GetAnalysisLapsForSync(analysisSyncMode);
                    foreach (var analysisLap in analysisLaps)
                    {
                        var analysisLapBindingModel = analysisLap.ToPublicModel(sessionRef.SessionGUID, sessionRef.GameInterfaceCode);
                        queueItems.Add(new SyncQueueItem(analysisLapBindingModel));

                        syncCount += 1;
                    }
                }

                // This MUST complete before we add the new items to the queue via AddQueueItems method
                // This improves database performance and prevents dirty reads from subsequent queries.
                if (_storage != null)
                {
                    await _storage?.Queue(queueItems);
                }

                // Adds one for the session plus one per analysis lap queued with it.
                this.SetStatus(_status.PendingCount + syncCount);
            }
            catch (Exception ex)
            {
                _log.AddExceptionLog("QueueSession Exception", ex);
            }
            finally
            {
                // This database work can be slow (expected), so we're not concerned about this
                // write as there is no possibility of a dirty read later on, assuming this method
                // is not called concurrently with the same session, which should be the case.

                this.AddQueueItems(queueItems);
            }

            // Started after the items are queued, so a new task finds them, or an existing one is
            // woken to pick them up.
            this.StartSyncTask();
        }

        public bool IsSyncEnabledForSessionType(SessionTypes sessionType, SyncOptions options)
        {
            switch (sessionType)
            {
                case SessionTypes.Unknown:
                    return false;
                case SessionTypes.Practice:
                    if (options.SyncSessionPractice == false)
                    {
                        return false;
                    }
                    break;
                case SessionTypes.Qualify:
                    if (options.SyncSessionQualifying == false)
                    {
                        return false;
                    }
                    break;
                case SessionTypes.Race:
                    if (options.SyncSessionRace == false)
                    {
                        return false;
                    }
                    break;
                case SessionTypes.TimeTrial:
                    if (options.SyncSessionTimeTrial == false)
                    {
                        return false;
                    }
                    break;
                default:
                    if (options.SyncSessionOther == false)
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        public AnalysisSyncMode GetAnalysisSyncModeForSessionType(SessionTypes sessionType, SyncOptions options)
        {
            switch (sessionType)
            {
                case SessionTypes.Unknown:
                    return AnalysisSyncMode.None;
                case SessionTypes.Practice:
                    if (options.SyncSessionPractice)
                    {
                        return options.AnalysisModePractice;
                    }
                    break;
                case SessionTypes.Qualify:
                    if (options.SyncSessionQualifying)
                    {
                        return options.AnalysisModeQualifying;
                    }
                    break;
                case SessionTypes.Race:
                    if (options.SyncSessionRace)
                    {
                        return options.AnalysisModeRace;
                    }
                    break;
                case SessionTypes.TimeTrial:
                    if (options.SyncSessionTimeTrial)
                    {
                        return options.AnalysisModeTimeTrial;
                    }
                    break;
                default:
                    if (options.SyncSessionOther)
                    {
                        return options.AnalysisModeOther;
                    }
                    break;
            }

            return AnalysisSyncMode.None;
        }

        public void FinaliseCurrentSession(bool bIsAutoFinalise)
        {
            if (_session == null)
            {
                return; // No session to finalise, nothing to do
            }

            DebugOutput($" Finalising existing session..");

            try
            {
                // The interface is told first so it can finish its own end-of-session work before
                // the session is read.
                this._telemetryInterface?.FinaliseForSelvoVan();

                Session queuableSessionRef = null;

                // Setup the analysis data beforehand, since we'll intentionally hold the sessionLock during the save.
                Session localSessionRef = null;
                Analysis localAnalysisRef = null;
                // Copied before the lock. An explicit finalise nulls the field inside the lock,
                // and the copy is still needed for the results fallback.
                TelemetryEngine.Telemetry.Telemetry lastTelemetry = this._lastTelemetry;

                lock (_sessionLock)
                {
                    localSessionRef = this._session;
                    localAnalysisRef = this._analysisData;
                    
                    // Store current state, to flag submitted after this work completes.
                    // This then allows UpdateSelvoVan (and the subsequent new session creation
                    // ready for the next session type) to continue without waiting.

                    if (bIsAutoFinalise == false) // Finalise and Submit the session
                    {
                        // An explicit finalise hands the session over and clears it, so the next
                        // valid update starts a new Session.
                        queuableSessionRef = this._session;
                        this._session = null;
                        this._analysisData = null;
                        this._lastTelemetry = null;
                    }
                    else // Provide a clone to submit via auto-finalise
                    {
                        // Auto-finalise submits a clone and keeps the live session, so late
                        // telemetry can keep updating it. The next update clears Submitted, which
                        // lets the timer finalise it again.
                        queuableSessionRef = this._session.Clone();
                    }
                }

                // Forgets any lap still waiting for its official time. That lap belongs to the
                // session just finalised and must not be matched against the next one.
                this._lastUnofficialPlayerLapNumber = 0;

                var (validSync, reason) = queuableSessionRef.IsValidForSync();
                if (validSync)
                {
                    DebugOutput("session.NumPlayersFinish is set to " + queuableSessionRef.NumPlayersFinish.ToString());
                    DebugOutput("session.PositionFinish is set to " + queuableSessionRef.PositionFinish.ToString());

                    if (this.IsSyncEnabledForSessionType((SessionTypes)queuableSessionRef.SessionType, this._options))
                    {
                        // Fall back (auto generate results) if we don't have results data available
                        // We ignore laps == 0, since this indicates a practice session player may have pitted to come back out etc.
                        if ((queuableSessionRef.ChequeredFlag == false) && (queuableSessionRef.LapsCompleted > 0) && (queuableSessionRef.ResultsData != null) && (queuableSessionRef.ResultsData.Count == 0))
                        {
                            if (lastTelemetry != null)
                            {
                                // Uses the last telemetry captured before finalising, because the
                                // field itself may already have been cleared above.
                                UpdateSessionResults(queuableSessionRef, lastTelemetry);
                            }
                        }

                        var analysisSyncMode = this.GetAnalysisSyncModeForSessionType((SessionTypes)queuableSessionRef.SessionType, this._options);

                        if (localSessionRef != null)
                        {
                            // Marks the live session as submitted so the auto-finalise timer skips
                            // it until a later update clears the flag.
                            localSessionRef.Submitted = true;
                        }

                        DebugOutput($"-> submitting.. (analysis mode: {analysisSyncMode})");
                        // Queuing runs in the background so the telemetry thread is not held up by
                        // storage writes. Only the most recent task is kept in QueueSessionTask.
                        QueueSessionTask = Task.Run(async () =>
                        {
                            await QueueSession(queuableSessionRef, localAnalysisRef, analysisSyncMode);
                        });
                    }

                    this.SetStatus(ProcessorStatus.ProcessorStatusCode.SessionCompleted);
                }
                else
                {
                    DebugOutput("-> sync skipped, " + (reason ?? "[null]"));
                }
            }
            catch (Exception ex)
            {
                this._log.AddExceptionLog("FinaliseCurrentSession Exception", ex);
            }
        }

        private void _telemetryInterface_OnReset(object sender, EventArgs e)
        {
            DebugOutput(" Session Change detected (OnReset event)");
            this.FinaliseCurrentSession(false);
        }

        private void _telemetryInterface_OnUpdateSelvoVan(object sender, TelemetryUpdatedEventArgs e)
        {
            var didUpdate = UpdateSelvoVan(e?.Telemetry, e.IsLapIsBeingRepeated);
            if (didUpdate == false)
            {
                Session sessionCopy = null;
                lock(_sessionLock)
                {
                    sessionCopy = this._session;
                }

                if (sessionCopy == null)
                {
                    this.SetStatus(ProcessorStatus.ProcessorStatusCode.WaitingForSessionToStart);
                }
                else
                {
                    var (validToSync, _) = sessionCopy.IsValidForSync();
                    if (validToSync == false)
                    {
                        this.SetStatus(ProcessorStatus.ProcessorStatusCode.WaitingForSessionToStart);
                    }
                }
            }
        }

        void UpdateSelvoVan_Internal_SessionCommon(Session sessionRef, TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // Grab any session values that aren't available until a certain part of the session
            // form the telemetry if we haven't already grab them, and they're available yet.

            if ((sessionRef.NumPlayersStart == 0) && (telemetry.SessionInfo.SessionNumPlayers > 0))
            {
                // Player counts and positions are converted to a byte with bounds 0 and 64
                // throughout.
                sessionRef.NumPlayersStart = RSTXConverter.ToByte(telemetry.SessionInfo.SessionNumPlayers, (byte)0, (byte)64);
                DebugOutput("session.NumPlayersStart set to " + sessionRef.NumPlayersStart.ToString());
            }

            if ((sessionRef.SessionDurationLaps == 0) && (telemetry.SessionInfo.SessionNumLaps > 0))
            {
                sessionRef.SessionDurationLaps = RSTXConverter.ToShort(telemetry.SessionInfo.SessionNumLaps, -1, 999);
                DebugOutput("session.SessionDurationLaps set to " + sessionRef.SessionDurationLaps.ToString());
            }

            if ((sessionRef.SessionDurationMins == 0) && (telemetry.SessionInfo.SessionDurationMins > 0))
            {
                sessionRef.SessionDurationMins = telemetry.SessionInfo.SessionDurationMins;
                DebugOutput("session.SessionDurationMins set to " + sessionRef.SessionDurationMins.ToString());
            }

            // Only used when no duration in minutes was reported. The time remaining is read once,
            // the first time it is positive, so the result depends on when that first reading is
            // seen.
            if ((sessionRef.SessionDurationMins == 0) && (telemetry.SessionInfo.SessionTimeRemaining > 0))
            {
                var sessionTimeRemaning = telemetry.SessionInfo.SessionTimeRemaining;

                // Round up to 5 minutes, or 1 minute for F1 games
                var roundingStepSecs = 300;
                if (this._telemetryInterface.GameInterface.ToString().StartsWith("F1_20"))
                {
                    roundingStepSecs = 60;
                }

                if ((sessionTimeRemaning % roundingStepSecs) > 0)
                {
                    // Rounds the remaining seconds up to the next whole step before converting to
                    // minutes. For example, 1750 s with a 300 s step gives 1750 - 250 + 300 = 1800
                    // s, which is 30 minutes. A value that is already a multiple stays as it is.
                    sessionRef.SessionDurationMins = RSTXConverter.ToInt((sessionTimeRemaning - (sessionTimeRemaning % roundingStepSecs)) + roundingStepSecs, -1, 86400);
                }
                else
                {
                    sessionRef.SessionDurationMins = RSTXConverter.ToInt(sessionTimeRemaning, -1, 86400);
                }

                // Convert to Minutes
                sessionRef.SessionDurationMins = (sessionRef.SessionDurationMins / 60);

                if (sessionRef.SessionDurationMins > 1440)
                {
                    sessionRef.SessionDurationMins = 1440;
                }

                DebugOutput("session.SessionDurationMins set to " + sessionRef.SessionDurationMins.ToString());
            }

            // Starting temperatures are taken from the first update in which the stored value is
            // still zero.
            if (sessionRef.StartingTempAmbient == 0)
            {
                sessionRef.StartingTempAmbient = telemetry.SessionInfo.AmbientTempC;
            }

            if (sessionRef.StartingTempTrack == 0)
            {
                sessionRef.StartingTempTrack = telemetry.SessionInfo.TrackTempC;
            }

            // Track data
            // In the case of AMS2 readings could be available when blank at session start, so we're updating these throughout the session.
            sessionRef.TrackID = telemetry.Track.TrackID;
            sessionRef.TrackName = telemetry.Track.TrackName;
            sessionRef.TrackVarID = telemetry.Track.VariationID;
            sessionRef.TrackVar = telemetry.Track.VariationName;
            sessionRef.TrackLen = telemetry.Track.TrackLength;

            // STATE DETECTION //
            if ((telemetry.SessionInfo.RaceState == TelemetryEngine.Telemetry.RaceStates.Finished) && (sessionRef.ChequeredFlag == false))
            {
                // Player has entered the race finished state, indicating they've crossed the finish line at some stage during ChequeredFlag.
                sessionRef.ChequeredFlag = true;
                DebugOutput("session.ChequeredFlag set to " + sessionRef.ChequeredFlag.ToString());
            }
        }

        void UpdateSelvoVan_Internal_SessionPlayer(Session sessionRef, TelemetryEngine.Telemetry.Telemetry telemetry, TelemetryEngine.Telemetry.Driver player)
        {
            // Player fields are skipped while spectating or when there is no player driver.
            if (telemetry.SessionInfo.IsSpectating || (player == null))
            {
                return;
            }

            // Update any session data based off the player's driver values, only once we're in the correct session.

            if ((sessionRef.SessionType == (int)SessionTypes.Race) && sessionRef.PositionStart == 0 && player.StartingPosition > 0)
            {
                sessionRef.PositionStart = RSTXConverter.ToByte(player.StartingPosition, (byte)0, (byte)64);
                DebugOutput("session.PositionStart set to " + sessionRef.PositionStart.ToString());
            }

            // Assists are only recorded as used on track under green, outside the pits, with the
            // limiter off. Once set, they stay set.
            if ((telemetry.SessionInfo.RaceState == TelemetryEngine.Telemetry.RaceStates.Racing) && (telemetry.Player.InPits == false) && telemetry.Car.PitLimiter.IsEngaged == false)
            {
                if (telemetry.Car.ABS.IsEngaged)
                {
                    sessionRef.ABS = true;
                }
                if (telemetry.Car.TC.IsEngaged)
                {
                    sessionRef.TC = true;
                }
                if (telemetry.Car.SC.IsEngaged)
                {
                    sessionRef.ESC = true;                    
                }
            }

            if ((sessionRef.StartingFuelLevel == 0) && (telemetry.Car.FuelLevel > 0))
            {
                // Rounded up to a whole unit of fuel.
                sessionRef.StartingFuelLevel = Math.Ceiling(telemetry.Car.FuelLevel);
                DebugOutput("session.StartingFuelLevel set to " + sessionRef.StartingFuelLevel.ToString());
            }

            if (sessionRef.StartingWingFront == 0)
            {
                sessionRef.StartingWingFront = telemetry.Car.FrontWing;
            }

            if (sessionRef.StartingWingRear == 0)
            {
                sessionRef.StartingWingRear = telemetry.Car.RearWing;
            }

            if (sessionRef.StartingRideHeightFL == 0)
            {
                sessionRef.StartingRideHeightFL = Math.Round(telemetry.Car.FrontLeft.RideHeightMM.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingRideHeightFR == 0)
            {
                sessionRef.StartingRideHeightFR = Math.Round(telemetry.Car.FrontRight.RideHeightMM.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingRideHeightRL == 0)
            {
                sessionRef.StartingRideHeightRL = Math.Round(telemetry.Car.RearLeft.RideHeightMM.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingRideHeightRR == 0)
            {
                sessionRef.StartingRideHeightRR = Math.Round(telemetry.Car.RearRight.RideHeightMM.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingTyrePressureFL == 0)
            {
                sessionRef.StartingTyrePressureFL = Math.Round(telemetry.Car.FrontLeft.TyrePressureKPA.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingTyrePressureFR == 0)
            {
                sessionRef.StartingTyrePressureFR = Math.Round(telemetry.Car.FrontRight.TyrePressureKPA.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingTyrePressureRL == 0)
            {
                sessionRef.StartingTyrePressureRL = Math.Round(telemetry.Car.RearLeft.TyrePressureKPA.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingTyrePressureRR == 0)
            {
                sessionRef.StartingTyrePressureRR = Math.Round(telemetry.Car.RearRight.TyrePressureKPA.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingTyreTempFL == 0)
            {
                sessionRef.StartingTyreTempFL = Math.Round(telemetry.Car.FrontLeft.TyreTempC.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingTyreTempFR == 0)
            {
                sessionRef.StartingTyreTempFR = Math.Round(telemetry.Car.FrontRight.TyreTempC.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingTyreTempRL == 0)
            {
                sessionRef.StartingTyreTempRL = Math.Round(telemetry.Car.RearLeft.TyreTempC.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            if (sessionRef.StartingTyreTempRR == 0)
            {
                sessionRef.StartingTyreTempRR = Math.Round(telemetry.Car.RearRight.TyreTempC.ToDecimal(0), 2, MidpointRounding.AwayFromZero);
            }

            // Player and driver data
            sessionRef.PlayerName = player.DriverName;
            sessionRef.CarID = telemetry.Car.CarID;
            sessionRef.CarName = telemetry.Car.CarName;
            sessionRef.CarClassID = telemetry.Car.ClassID;
            sessionRef.CarClass = telemetry.Car.ClassName;
            sessionRef.CarPerformanceRating = telemetry.Car.CarPerformanceRating;

            if ((telemetry.Player.Flag == TelemetryEngine.Telemetry.Flags.Checkered) && sessionRef.ChequeredFlag == false)
            {
                // Player has just received the chequered flag, indicating the end of the session but the player may still be on track (timed race sessions).
                sessionRef.ChequeredFlag = true;
                DebugOutput("session.ChequeredFlag set (by player flag) to " + sessionRef.ChequeredFlag.ToString());
            }
        }

        void UpdateSelvoVan_Internal_PlayerLap(Session sessionRef, Analysis analysisRef, Lap currentLapRef, TelemetryEngine.Telemetry.Telemetry telemetry, TelemetryEngine.Telemetry.Driver player, bool bIsLapBeingRepeated)
        {
            if (telemetry.SessionInfo.IsSpectating || (player == null))
            {
                return;
            }

            // Lap tracking prep
            var isNewLap = false;

            // Trigger the next stint of lap data, if this is a new lap by the current player.
            // Or if the lap is being repeated, because a lap that was started must also be repeat
            // once the original lap becomes classified as official (F1 20 hack)
            if ((player.CurrentLapNum != currentLapRef.Lap) || (bIsLapBeingRepeated == true))
            {
                // If the last lap data is null, then we're entering a new session
                // otherwise, we're in the middle of a session already when we first initialise.
                if (currentLapRef.Lap > 0 && bIsLapBeingRepeated == false)
                {
                    var lastLap = player.LastLap;

                    // Lap 1 should never cause the following because it's ineligable to be added as a lap majorly, and has only sector time data?
                    // Player may not have completed a lap at this stage, so may result in null
                    if (lastLap != null)
                    {
                        // Skips laps with no time unless they are official. This keeps partial
                        // first laps out.
                        if ((lastLap.LapTime > 0) || (lastLap.LapResultOfficial))
                        {
                            // STORE LAST COMPLETED LAP //
                            currentLapRef.Invalid = lastLap.Invalid;
                            currentLapRef.Official = lastLap.LapResultOfficial;

                            currentLapRef.LapTime = Math.Round(lastLap.LapTime, 3);
                            currentLapRef.PitIn = lastLap.PitIn;
                            currentLapRef.PitOut = lastLap.PitOut;
                            currentLapRef.Position = RSTXConverter.ToByte(lastLap.Position, (byte)0, (byte)64);
                            currentLapRef.Sector1 = Math.Round(lastLap.Sector1Time, 3);
                            currentLapRef.Sector2 = Math.Round(lastLap.Sector2Time, 3);
                            currentLapRef.Sector3 = Math.Round(lastLap.Sector3Time, 3);

                            var (reported, checksum) = currentLapRef.CalculateChecksum(sessionRef.SessionGUID);
                            currentLapRef.Checksum = checksum;

                            // The session now holds this Lap. It must not be changed as the
                            // current lap after this point, and the new Lap below replaces it.
                            sessionRef.LapData.Add(currentLapRef); // NOTE: We've now handed off ownership of the lap object!

                            // Notes if this was the official lap time, or if we're waiting for an official lap time instead
                            // further below in the new lap creation.
                            this._lastUnofficialPlayerLapNumber = (lastLap.LapResultOfficial == false) ? lastLap.LapNumber : 0;

                            // Always store the last lap numbers from Telemetry
                            sessionRef.LapsCompleted += 1;

                            // Always store the number of players and the player position for this lap json.
                            if (telemetry.SessionInfo.SessionNumPlayers > 0)
                            {
                                sessionRef.NumPlayersFinish = RSTXConverter.ToByte(telemetry.SessionInfo.SessionNumPlayers, (byte)0, (byte)64);
                            }

                            if (telemetry.Player.CurrentPosition > 0)
                            {
                                sessionRef.PositionFinish = RSTXConverter.ToByte(telemetry.Player.CurrentPosition, (byte)0, (byte)64);
                            }


                            DebugOutput("   -> Add Lap " + currentLapRef.Lap.ToString() + ", LapTime: " + currentLapRef.LapTime.ToString() + ", Position: " + currentLapRef.Position.ToString() + ", Invalid: " + currentLapRef.Invalid.ToString());

                            if (this.IsAnalysisEnabled)
                            {
                                // Store last lap info for analysis
                                analysisRef.FinaliseLap(
                                    currentLapRef.Lap,
                                    currentLapRef.LapTime,
                                    currentLapRef.Invalid,
                                    (currentLapRef.PitOut || currentLapRef.PitIn)
                                );
                            }
                        }
                    }
                }

                isNewLap = true;

                // Lap numbers are clamped to 0..9999 before being stored.
                currentLapRef = new Lap(RSTXConverter.ToShort(player.CurrentLapNum, (short)0, (short)9999));
            }

            // If the last lap was NOT an official result, check if the previous lap is still
            // referenced by the telemetry, and if so, update the player session lap data.
            if (this._lastUnofficialPlayerLapNumber > 0)
            {
                var prevLap = player.LastLap;
                if (prevLap != null && prevLap.LapNumber == this._lastUnofficialPlayerLapNumber)
                {
                    // The stored lap is only rewritten when the result turns official. Until then
                    // the check repeats on every update.
                    if (prevLap.LapResultOfficial)
                    {
                        // Matched by lap number. If the lap was never stored, nothing is updated
                        // but the wait still ends.
                        var lastSessionLap = sessionRef.LapData.Where(e => e.Lap == prevLap.LapNumber).FirstOrDefault();
                        if (lastSessionLap != null)
                        {
                            lastSessionLap.Invalid = prevLap.Invalid;
                            lastSessionLap.Official = prevLap.LapResultOfficial;
                            lastSessionLap.LapTime = Math.Round(prevLap.LapTime, 3);
                            lastSessionLap.PitIn = prevLap.PitIn;
                            lastSessionLap.PitOut = prevLap.PitOut;
                            lastSessionLap.Position = RSTXConverter.ToByte(prevLap.Position, (byte)0, (byte)64);
                            lastSessionLap.Sector1 = Math.Round(prevLap.Sector1Time, 3);
                            lastSessionLap.Sector2 = Math.Round(prevLap.Sector2Time, 3);
                            lastSessionLap.Sector3 = Math.Round(prevLap.Sector3Time, 3);

                            // Update checksum value
                            var (reported, checksum) = lastSessionLap.CalculateChecksum(sessionRef.SessionGUID);
                            lastSessionLap.Checksum = checksum;

                            // Update the analysis data with the latest (final official) lap time
                            DebugOutput("   -> Update OFFICIAL Lap " + lastSessionLap.Lap.ToString() + ", new LapTime: " + lastSessionLap.LapTime.ToString() + ", new Position: " + lastSessionLap.Position.ToString() + ", new Invalid: " + lastSessionLap.Invalid.ToString());
                            if (this.IsAnalysisEnabled)
                            {
                                analysisRef.FinaliseLap(lastSessionLap.Lap, lastSessionLap.LapTime, lastSessionLap.Invalid, (lastSessionLap.PitOut || lastSessionLap.PitIn));
                            }
                        }

                        // Only do this once the lap result is known
                        this._lastUnofficialPlayerLapNumber = 0;
                    }
                }
                else
                {
                    // Lap we were looking for no longer exists in telemetry, so can no longer get the official lap result!
                    this._lastUnofficialPlayerLapNumber = 0;
                }
            }


            // Yellow Flag tracking (player trigger only)
            if ((player.Flag == TelemetryEngine.Telemetry.Flags.Yellow) || (player.Flag == TelemetryEngine.Telemetry.Flags.Blue))
            {
                currentLapRef.FlagYellow = true;
            }


            // Per-lap aggregates are only copied once the current lap has started timing.
            if (player.CurrentLapTime > 0)
            {
                // Always track average and minimum speeds periodically from the current lap values
                var lapInfo = player.CurrentLap;
                currentLapRef.MinSpeed = lapInfo.MinSpeedKPH;
                currentLapRef.MaxSpeed = lapInfo.MaxSpeedKPH;
                currentLapRef.AvgSpeed = lapInfo.AvgSpeedKPH;
                currentLapRef.FuelUsage = lapInfo.FuelUsageLPerLap;
                currentLapRef.MaxRPM = lapInfo.MaxRPM;
                currentLapRef.TopGear = lapInfo.TopGear;
                currentLapRef.TopGearMaxRPM = lapInfo.TopGearMaxRPM;
                currentLapRef.LapPctFullThrottle = lapInfo.LapPctFullThrottle;
            }

            currentLapRef.FuelLevel = Math.Round(telemetry.Car.FuelLevel, 2);

            // Store highest FuelMix value seen to date
            if (((int)telemetry.Car.FuelMix > currentLapRef.FuelMix))
            {
                currentLapRef.FuelMix = ((decimal)(int)telemetry.Car.FuelMix);
            }

            // Suspension damage is the worst of the four corners.
            var maxSuspensionDmg = Math.Max(Math.Max(Math.Max(telemetry.Car.FrontLeft.SuspensionDamagePct, telemetry.Car.FrontRight.SuspensionDamagePct), telemetry.Car.RearLeft.SuspensionDamagePct), telemetry.Car.RearRight.SuspensionDamagePct);

            currentLapRef.DamageAero = RSTXConverter.ToByte(telemetry.Car.DamageAeroPct, (byte)0, (byte)100);
            currentLapRef.DamageEngine = RSTXConverter.ToByte(telemetry.Car.DamageEnginePct, (byte)0, (byte)100);
            currentLapRef.DamageSuspension = RSTXConverter.ToByte(maxSuspensionDmg, (byte)0, (byte)100);
            currentLapRef.DamageTransmission = RSTXConverter.ToByte(telemetry.Car.DamageTransmissionPct, (byte)0, (byte)100);

            currentLapRef.TempAmbient = Math.Round(telemetry.SessionInfo.AmbientTempC, 2, MidpointRounding.AwayFromZero);
            currentLapRef.TempTrack = Math.Round(telemetry.SessionInfo.TrackTempC,2, MidpointRounding.AwayFromZero);

            // Identify the start tyre state for this lap (the first available TyreName after the initial pit out)
            // We're using the first TyreName, because practice and qualify sessions may have users making
            // adjustments while stationary in pit (setting changes), so using the first lap is incorrect.
            // We're only wanting to know the compounds used once the car is going on track.
            if (player.InPits == false)
            {
                if (String.IsNullOrEmpty(currentLapRef.TyreCompoundFL))
                {
                    currentLapRef.TyreCompoundFL = telemetry.Car.FrontLeft.TyreName;
                    currentLapRef.TyreCompoundFR = telemetry.Car.FrontRight.TyreName;
                    currentLapRef.TyreCompoundRL = telemetry.Car.RearLeft.TyreName;
                    currentLapRef.TyreCompoundRR = telemetry.Car.RearRight.TyreName;
                }
            }

            // Track some tyre state data (accurate throughout lap) from the live telemetry data
            currentLapRef.TyrePressureFL = Math.Round(telemetry.Car.FrontLeft.TyrePressureKPA.ToDecimal(0), 2);
            currentLapRef.TyrePressureFR = Math.Round(telemetry.Car.FrontRight.TyrePressureKPA.ToDecimal(0), 2);
            currentLapRef.TyrePressureRL = Math.Round(telemetry.Car.RearLeft.TyrePressureKPA.ToDecimal(0), 2);
            currentLapRef.TyrePressureRR = Math.Round(telemetry.Car.RearRight.TyrePressureKPA.ToDecimal(0), 2);

            currentLapRef.TyreTempFL = Math.Round(telemetry.Car.FrontLeft.TyreTempC.ToDecimal(0), 2);
            currentLapRef.TyreTempFR = Math.Round(telemetry.Car.FrontRight.TyreTempC.ToDecimal(0), 2);
            currentLapRef.TyreTempRL = Math.Round(telemetry.Car.RearLeft.TyreTempC.ToDecimal(0), 2);
            currentLapRef.TyreTempRR = Math.Round(telemetry.Car.RearRight.TyreTempC.ToDecimal(0), 2);

            currentLapRef.TyreWearFL = Math.Round(telemetry.Car.FrontLeft.TyreWearPct, 1);
            currentLapRef.TyreWearFR = Math.Round(telemetry.Car.FrontRight.TyreWearPct, 1);
            currentLapRef.TyreWearRL = Math.Round(telemetry.Car.RearLeft.TyreWearPct, 1);
            currentLapRef.TyreWearRR = Math.Round(telemetry.Car.RearRight.TyreWearPct, 1);

            // Zero means no reading yet, so the first reading seeds the minimum. A real reading of
            // 0 is treated the same way.
            if (currentLapRef.MinTyrePressureFL == 0 || (currentLapRef.TyrePressureFL < currentLapRef.MinTyrePressureFL)) { currentLapRef.MinTyrePressureFL = currentLapRef.TyrePressureFL; }
            if (currentLapRef.MinTyrePressureFR == 0 || (currentLapRef.TyrePressureFR < currentLapRef.MinTyrePressureFR)) { currentLapRef.MinTyrePressureFR = currentLapRef.TyrePressureFR; }
            if (currentLapRef.MinTyrePressureRL == 0 || (currentLapRef.TyrePressureRL < currentLapRef.MinTyrePressureRL)) { currentLapRef.MinTyrePressureRL = currentLapRef.TyrePressureRL; }
            if (currentLapRef.MinTyrePressureRR == 0 || (currentLapRef.TyrePressureRR < currentLapRef.MinTyrePressureRR)) { currentLapRef.MinTyrePressureRR = currentLapRef.TyrePressureRR; }

            if (currentLapRef.MinTyreTempFL == 0 || (currentLapRef.TyreTempFL < currentLapRef.MinTyreTempFL)) { currentLapRef.MinTyreTempFL = currentLapRef.TyreTempFL; }
            if (currentLapRef.MinTyreTempFR == 0 || (currentLapRef.TyreTempFR < currentLapRef.MinTyreTempFR)) { currentLapRef.MinTyreTempFR = currentLapRef.TyreTempFR; }
            if (currentLapRef.MinTyreTempRL == 0 || (currentLapRef.TyreTempRL < currentLapRef.MinTyreTempRL)) { currentLapRef.MinTyreTempRL = currentLapRef.TyreTempRL; }
            if (currentLapRef.MinTyreTempRR == 0 || (currentLapRef.TyreTempRR < currentLapRef.MinTyreTempRR)) { currentLapRef.MinTyreTempRR = currentLapRef.TyreTempRR; }


            if (currentLapRef.TyrePressureFL > currentLapRef.MaxTyrePressureFL) { currentLapRef.MaxTyrePressureFL = currentLapRef.TyrePressureFL; }
            if (currentLapRef.TyrePressureFR > currentLapRef.MaxTyrePressureFR) { currentLapRef.MaxTyrePressureFR = currentLapRef.TyrePressureFR; }
            if (currentLapRef.TyrePressureRL > currentLapRef.MaxTyrePressureRL) { currentLapRef.MaxTyrePressureRL = currentLapRef.TyrePressureRL; }
            if (currentLapRef.TyrePressureRR > currentLapRef.MaxTyrePressureRR) { currentLapRef.MaxTyrePressureRR = currentLapRef.TyrePressureRR; }

            if (currentLapRef.TyreTempFL > currentLapRef.MaxTyreTempFL) { currentLapRef.MaxTyreTempFL = currentLapRef.TyreTempFL;}
            if (currentLapRef.TyreTempFR > currentLapRef.MaxTyreTempFR) { currentLapRef.MaxTyreTempFR = currentLapRef.TyreTempFR;}
            if (currentLapRef.TyreTempRL > currentLapRef.MaxTyreTempRL) { currentLapRef.MaxTyreTempRL = currentLapRef.TyreTempRL;}
            if (currentLapRef.TyreTempRR > currentLapRef.MaxTyreTempRR) { currentLapRef.MaxTyreTempRR = currentLapRef.TyreTempRR;}

            // Only a newly created Lap is stored back. Updates to an existing one already act on
            // the shared object.
            if (isNewLap)
            {
                lock(_sessionLock)
                {
                    _currentLap = currentLapRef;
                }
            }
        }

        private bool UpdateSelvoVan(TelemetryEngine.Telemetry.Telemetry telemetry, bool bIsLapIsBeingRepeated)
        {
            // With no interface or no telemetry nothing is recorded, and the caller then reports
            // that it is waiting for a session.
            if (this._telemetryInterface == null || telemetry == null)
            {
                return false;
            }

            // Access the telemetry data for the current player, at this point the session is now VALID and active.
            if (telemetry.IsValidStateForSelvoVan == false)
            {
                return false;
            }

            // Store a copy of the latest telemetry, for end of session tracking.
            this._lastTelemetry = telemetry;

            try
            {
                var player = telemetry.Player;

                // Sessionize
                Session sessionRef = null;
                Analysis analysisRef = null;
                Lap currentLapRef = null;

                lock(_sessionLock)
                {
                    // A session starts on the first valid telemetry after finalising. Lap 0 marks
                    // that no real lap has started yet.
                    if (this._session == null)
                    {
                        DebugOutput("New Session (" + telemetry.SessionInfo.SessionType.ToString() + ") for " + this._telemetryInterface.InterfaceCode);
                        this._session = new Session(this._appName, this._appVersion, this._deviceID, this._telemetryInterface.InterfaceCode, telemetry.GameVersion, telemetry.SessionInfo.SessionType);
                        this._currentLap = new Lap(0);
                        this._analysisData = new Analysis();
                    }

                    sessionRef = this._session;
                    analysisRef = this._analysisData;
                    currentLapRef = this._currentLap;
                }

                // Any new update re-opens the session for auto-finalise, even after it has been
                // submitted.
                sessionRef.Submitted = false;

                // Periodically store analysis data
                if (this.IsAnalysisEnabled)
                {
                    analysisRef.UpdateFromTelemetry(telemetry, bIsLapIsBeingRepeated);
                }


                UpdateSelvoVan_Internal_SessionCommon(sessionRef, telemetry);
                UpdateSelvoVan_Internal_SessionPlayer(sessionRef, telemetry, player);
                UpdateSelvoVan_Internal_PlayerLap(sessionRef, analysisRef, currentLapRef, telemetry, player, bIsLapIsBeingRepeated);

                // Once the chequered flag is seen, results are rebuilt on every update, so they
                // follow the final classification.
                if (sessionRef.ChequeredFlag)
                {
                    UpdateSessionResults(sessionRef, telemetry);
                    this.SetStatus(ProcessorStatus.ProcessorStatusCode.FinishingSession);
                }
                else
                {
                    this.SetStatus(ProcessorStatus.ProcessorStatusCode.InSession);
                }

                // Setting Interval restarts the countdown, so each accepted update pushes
                // auto-finalise back. The session is only auto-finalised after about 7 s with no
                // valid telemetry.
                _autoFinaliseTimer.Interval = _autoFinaliseInterval.TotalMilliseconds;

                if (_autoFinaliseTimer.Enabled == false)
                {
                    this._autoFinaliseTimer.AutoReset = false;
                    this._autoFinaliseTimer.Start();
                }

                return true;
            }
            catch (Exception ex)
            {
                this._log.AddExceptionLog("UpdateSelvoVan Exception", ex);
            }

            return false;
        }

        private void UpdateSessionResults(Session sessionRef, TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // Store session results (classification) data in all sessions (not just races)
            // but note that these don't take effect for some sessions until the final lap is completed.
            // (i.e. AC qualify and practice).

            // Initialise the ResultsData array if it doesn't exist yet
            if (sessionRef.ResultsData == null)
            {
                sessionRef.ResultsData = new List<Telemetry_SessionResultBindingModel>();
            }

            // Clear any existing results, since we're starting over
            sessionRef.ResultsData.Clear();

            if (telemetry.Drivers.Count > 0)
            {
                // Use a list so we can sort it by position
                var driverList = telemetry.Drivers.Values.ToList();
                // The order comes from the interface's comparer for this session type.
                var comparer = this._telemetryInterface.GetSessionResultsComparer((SessionTypes)sessionRef.SessionType);

                driverList.Sort(comparer);

                var dnfs = 0;

                for (var driverPosIndex = 0; driverPosIndex < driverList.Count; driverPosIndex++)
                {
                    var driver = driverList[driverPosIndex];
                    // Without opponent results only the player is listed.
                    if (telemetry.HasOpponentResults || driver.IsPlayer) // Opponent results may not be supported, so assume player only
                    {
                        var sessionResult = new Telemetry_SessionResultBindingModel()
                        {
                            CarClass = driver.Car.ClassName,
                            CarName = driver.Car.CarName,
                            DriverLapData = null,
                            DriverName = driver.DriverName,

                            FastestLapInvalid = driver.SessionBestLap.Invalid,
                            FastestLapNumber = RSTXConverter.ToShort(driver.SessionBestLap.LapNumber, (short)0, (short)9999),
                            FastestLapSector1 = Math.Round(driver.SessionBestLap.Sector1Time, 3),
                            FastestLapSector2 = Math.Round(driver.SessionBestLap.Sector2Time, 3),
                            FastestLapSector3 = Math.Round(driver.SessionBestLap.Sector3Time, 3),
                            FastestLapTime = Math.Round(driver.SessionBestLap.LapTime, 3),
                            IsPlayer = driver.IsPlayer,

                            // Race distances sent a little differently, with the total lap count, white the position indicates how complete the distance is.
                            LapsCompleted = RSTXConverter.ToShort(driver.CurrentLapNum - 1, (short)0, (short)9999), // Note: Removing one to accommodate the lap currently being processed.
                            PenaltySeconds = RSTXConverter.ToUShort(driver.PenaltySeconds, 0, 65535),

                            Position = telemetry.HasOpponentResults ? (Byte)(driverPosIndex + 1) : RSTXConverter.ToByte(driver.CurrentPosition, (byte)0, (byte)64),
                            RaceTime = Math.Round(driver.RaceTime, 3),

                            RaceTimeGapAhead = driver.IsFinished ? Math.Round(driver.DeltaDriverAhead, 3) : 0,
                            RaceTimeGapLeader = driver.IsFinished ? Math.Round(driver.DeltaRaceLeader, 3) : 0,
                            StartingPosition = RSTXConverter.ToByte(driver.StartingPosition, (byte)0, (byte)64),
                            Status = ""
                        };

                        // If this is the player, store the session start position
                        if (driver.IsPlayer)
                        {
                            sessionRef.PositionStart = sessionResult.StartingPosition;
                            sessionRef.PositionFinish = sessionResult.Position;
                        }

                        // Status codes for race sessions.. note these are populated from CURRENT RaceState and HasLeftTrack status,
                        // which is best suited for production quality work, rather than just the end sof the session.

                        if (sessionRef.SessionType == (int)SessionTypes.Race)
                        {

                            if (driver.RaceState == TelemetryEngine.Telemetry.RaceStates.Disqualified)
                            {
                                sessionResult.Status = "DSQ";
                            }
                            else if (driver.RaceState == TelemetryEngine.Telemetry.RaceStates.Retired)
                            {
                                sessionResult.Status = "RET";
                            }
                            else if (driver.IsFinished == false)
                            {
                                // Only drivers who have left the session count towards dnfs. DNF
                                // entries do not.
                                if (driver.HasLeftSession)
                                {
                                    sessionResult.Status = "QUIT";
                                    dnfs++;
                                }
                                else
                                {
                                    sessionResult.Status = "DNF";
                                }
                            }

                            sessionResult.DriverLapData = new List<Telemetry_SessionResultLapBindingModel>();

                            // Store per driver lap data for driver (only for races, because we don't know the best opponent lap time for other sesions and we're unlikely to use the POSITION for this)
                            for (var i = 0; i < sessionResult.LapsCompleted; i++)
                            {
                                var lap = driver.GetLapInfoIfExists(i + 1);
                                if ((lap != null) && (lap.Position != 0))
                                {
                                    var driverLap = new Telemetry_SessionResultLapBindingModel()
                                    {
                                        GapLeader = lap.DeltaRaceLeader,
                                        Invalid = lap.Invalid,
                                        Lap = RSTXConverter.ToShort(lap.LapNumber, (short)0, (short)9999),
                                        LapTime = lap.LapTime,
                                        Position = RSTXConverter.ToByte(lap.Position, (byte)0, (byte)64)
                                    };
                                    sessionResult.DriverLapData.Add(driverLap);
                                }
                            }

                        }

                        sessionRef.ResultsData.Add(sessionResult);
                    }
                }

                // This overwrites the incorrectly derrived value from the above loop
                if (telemetry.HasOpponentResults)
                {
                    sessionRef.NumPlayersFinish = RSTXConverter.ToByte((sessionRef.ResultsData.Count - dnfs), (byte)0, (byte)64);
                }
            }
        }

        private async Task<(bool hadPending, SyncQueueItem pendingInfo)> HasPendingSyncData()
        {
            // Monitor locks are re-entrant, so PeekQueue and AddQueueItems can take _pendingLock
            // again inside this block.
            lock (_pendingLock)
            {
                // Try to get a pending datum from the queue
                var pending = this.PeekQueue(0);
                if (pending != null)
                {
                    return (true, pending);
                }
            }

            // No items in queue, fetch pending records from storage device (slow).
            // If previous pending items were retrieved, these must complete first.
            // because they are added to the queue during AddQueueItems
            // call below (moves them all out of the pending storage instead of the queue)

            var pendingCount = await _storage.PendingCount(null);

            this.SetStatus(pendingCount);

            List<SyncQueueItem> everything = null;
            if (pendingCount > 0)
            {
                // Loads at most 8 stored records per refill. The rest are fetched on later passes
                // once these are gone.
                everything = await _storage?.GetPending(8);
            }

            // Store results, and check for more pending items
            lock (_pendingLock)
            {
                // Add items retrieved from storage device to our queue.
                if (everything != null && everything.Count > 0)
                {
                    // Storage records are added to the queue, so every item is sent through the
                    // queue whether it came from this run or from storage.
                    this.AddQueueItems(everything);
                }

                // Try to get another pending datum from the queue
                var pending = this.PeekQueue(0);
                if (pending != null)
                {
                    return (true, pending);
                }

                // Cleared while still holding _pendingLock, which is the same lock StartSyncTask
                // takes. A later StartSyncTask therefore either wakes this task before it gets
                // here or sees null and starts a new one, never neither.
                this.SyncWithServerTask = null;
                return (false, null);
            } 
        }
    }
}
