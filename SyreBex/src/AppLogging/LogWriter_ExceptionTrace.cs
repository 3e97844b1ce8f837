/*
 * Turns exceptions into trace records, writes each as a JSON .trace file under an ExceptionTrace
 * subfolder, and submits them one at a time through ExceptionsHelper once a TokenHelper is set.
 * Writes pass through PersistTrace and then AddPendingTrace, which caps the in-memory _pending map
 * at eight entries and schedules SendTrace on the thread pool. SendTrace claims the head entry
 * under _lock. Its continuation deletes the file on success, drops the entry after too many
 * failures, or waits fifteen minutes, a wait that any later SendTrace cancels. LoadSavedTraces
 * requeues files left on disk.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SyreBex.BindingModels;
using SyreBex.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.AppLogging
{
    public class LogWriter_ExceptionTrace : ILogWriterTarget, IDisposable
    {
        public LogSeverity MinSeverity { get; private set; }
        public LogSeverity MaxSeverity { get; private set; }

        // Source Information
        private string _sourceApplication = string.Empty;

        // Local Storage setup
        private string _exceptionPath = @"Logs\ExceptionTrace";

        // Configuration settings
        private int _maxQueuedExceptions = 8; // There is the potential for generating a large number of duplicate traces, as these can be generated in a tight loop. Limit the number of exceptions sent/queued to keep it manageable.
        /// <summary>
        /// Wait before retrying a failed or faulted submission; any later SendTrace call cancels it
        /// early.
        /// </summary>
        private TimeSpan _retryTimeout = new TimeSpan(0, 15, 0);
        private int _maxAppNameLength = 128; // A default. Default (updated by binding model on init).
        private int _maxCategoryLength = 128; // A default. Default (updated by binding model on init).
        private int _maxMessageLength = 1024; // A default. Default (updated by binding model on init).
        private int _maxExceptionLength = int.MaxValue; // A default. No length specified in binding model - no max.
        /// <summary>
        /// Guards _pending, _requestInProgress, _failedSubmissions, bPartialLoad and
        /// _cancellationTokenSource. Monitor locks are reentrant, so LoadSavedTraces can call
        /// AddPendingTrace while SendTrace's continuation already holds the lock.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Keyed by the full path of the trace's file, which is the file deleted after a successful
        /// send; a path seen twice is queued once.
        /// </summary>
        private Dictionary<string, ExceptionTraceBindingModel> _pending = new Dictionary<string, ExceptionTraceBindingModel>();

        /// <summary>
        /// Counts only BadRequest and InternalServerError responses. Once it is above 10, the next
        /// completed submission drops the head entry. A success, a drop or SetTokenHelper resets
        /// it.
        /// </summary>
        private int _failedSubmissions = 0;
        /// <summary>
        /// True when disk may hold traces that are not in _pending, so the queue is refilled from
        /// disk once a successful send empties it.
        /// </summary>
        private bool bPartialLoad = false;
        private bool _disposed = false;
        private bool _requestInProgress = false;
        /// <summary>
        /// Non-null only while a retry delay is pending; cancelling it ends that delay.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = null;
        /// <summary>
        /// SendTrace returns at once while this is null, so traces only accumulate until
        /// SetTokenHelper is called.
        /// </summary>
        private TokenHelper _tokenHelper = null;

        public LogWriter_ExceptionTrace(string sourceApplication, string sourceEndpoint, LogSeverity minSeverity, LogSeverity maxSeverity, string logFolder)
        {
            _sourceApplication = sourceApplication;

            if (minSeverity <= maxSeverity)
            {
                this.MinSeverity = minSeverity;
                this.MaxSeverity = maxSeverity;
            }
            else
            {
                this.MinSeverity = maxSeverity;
                this.MaxSeverity = minSeverity;
            }

            _exceptionPath = Path.Combine(logFolder, @"ExceptionTrace");
            if (!Directory.Exists(_exceptionPath))
                Directory.CreateDirectory(_exceptionPath);

            // Limits come from StringLength attributes on the binding model, so truncated fields
            // fit what the model declares; a property without one keeps the given default.
            _maxAppNameLength = this.GetTraceAttributeLength("ApplicationName", 128);
            _maxCategoryLength = this.GetTraceAttributeLength("ExceptionCategory", 128);
            _maxMessageLength = this.GetTraceAttributeLength("ExceptionMessage", 1024);
            _maxExceptionLength = this.GetTraceAttributeLength("ExceptionStackTrace", int.MaxValue);
            
            // Queues traces already on disk. Their send attempts return immediately because no
            // TokenHelper exists yet, which is why SetTokenHelper triggers a send.
            this.LoadSavedTraces();
        }

        #region Dispose
        /// <summary>
        /// Cancels a pending retry delay so that continuation stops waiting; queued traces remain
        /// on disk for a later load.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_cancellationTokenSource != null)
                    {
                        if (!_cancellationTokenSource.IsCancellationRequested)
                        {
                            _cancellationTokenSource.Cancel();
                        }

                        _cancellationTokenSource.Dispose();
                        _cancellationTokenSource = null;
                    }
                }
            }

            _disposed = true;
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Reads MaximumLength from the StringLength attribute on the named property. A missing
        /// property (GetProperty returns null), a missing attribute or any reflection error all
        /// fall back to defaultValue. For ExceptionStackTrace that default, int.MaxValue, means no
        /// limit.
        /// </summary>
        private int GetTraceAttributeLength(string fieldName, int defaultValue)
        {
            try
            {
                var attr = typeof(ExceptionTraceBindingModel)
                    .GetProperty(fieldName)
                    .GetCustomAttributes(typeof(StringLengthAttribute), false)
                    .Cast<StringLengthAttribute>()
                    .SingleOrDefault();
                if (attr != null) return attr.MaximumLength;
            }
            catch (Exception) { }
            return defaultValue;
        }

        /// <summary>
        /// Null and empty pass through unchanged; otherwise the first maxLength characters are
        /// kept, e.g. a 200-character name with limit 128 keeps characters 0 to 127.
        /// </summary>
        private string Truncate(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        private void DebugToConsole(string message)
        {
        }

        public void SetTokenHelper(TokenHelper helper)
        {
            _tokenHelper = helper;
            // A new helper starts with a clean failure count, so errors counted under the previous
            // helper do not bring the drop threshold closer.
            this._failedSubmissions = 0;

            // Needed to separately check for any unsent exceptions in case there were pending ones loaded before the token could be assigned/used
            Task.Run(() => {
                SendTrace();
            }).ConfigureAwait(false);
        }

        public void WriteToLog(LogSeverity severity, LogCategory category, string traceID, string prefix, string thread, string userString, string message)
        {
            // no-op
        }

        public void WriteToExceptionTraceLog(LogSeverity severity, LogCategory category, string traceID, string prefix, string thread, string userString, string message, Exception ex)
        {
            // Check whether we want to process this exception
            if (severity < MinSeverity || severity > MaxSeverity)
                return;
            if (ex == null) return;
            if (string.IsNullOrEmpty(_sourceApplication)) return;

#pragma warning disable RECS0022 // A catch clause that catches System.Exception and has an empty body
            try
            {
                // Layout is the prefix, a newline, an optional TraceID line, then the message.
                // Prefix "Sync", traceID "" and message "m" give "Sync\r\nm"; traceID "7" gives
                // "Sync\r\nTraceID: 7\r\nm".
                var exceptionMessage = prefix + "\r\n" + (string.IsNullOrEmpty(traceID) ? "" : "TraceID: " + traceID + "\r\n") + message;

                // Every field is cut to the limits read in the constructor; the stack trace field
                // holds ex.ToString(), which includes type, message and stack.
                ExceptionTraceBindingModel trace = new ExceptionTraceBindingModel()
                {
                    DateTimeUTC = DateTimeOffset.UtcNow,
                    ApplicationName = Truncate(_sourceApplication, _maxAppNameLength),
                    ExceptionCategory = Truncate(category.ToString(), _maxCategoryLength),
                    ExceptionMessage = Truncate(exceptionMessage ?? "", _maxMessageLength),
                    ExceptionStackTrace = Truncate(ex.ToString(), _maxExceptionLength),
                };

                // The file is written before queueing, so the trace survives on disk even when the
                // in-memory queue is full or the send never happens.
                string key = this.PersistTrace(trace);
                this.AddPendingTrace(key, trace);
            }
            catch (Exception e)
            {
                DebugToConsole("ExceptionTraceWriter - WriteToExceptionTraceLog Exception: " + e.Message);
            }
#pragma warning restore RECS0022 // A catch clause that catches System.Exception and has an empty body
        }

        /// <summary>
        /// Takes a ready-made trace as given: no severity check and no truncation, only a required
        /// application name. It is then persisted and queued like a captured exception.
        /// </summary>
        public void WriteToExceptionTraceLog(ExceptionTraceBindingModel trace)
        {
            if (trace == null) return;
            if (string.IsNullOrEmpty(trace.ApplicationName)) return;

#pragma warning disable RECS0022 // A catch clause that catches System.Exception and has an empty body
            try
            {
                string key = this.PersistTrace(trace);
                this.AddPendingTrace(key, trace);
            }
            catch (Exception e)
            {
                DebugToConsole("ExceptionTraceWriter - WriteToExceptionTraceLog Exception: " + e.Message);
            }
#pragma warning restore RECS0022 // A catch clause that catches System.Exception and has an empty body
        }

        /// <summary>
        /// Once eight traces are queued, further ones stay only on disk, and bPartialLoad records
        /// that a reload is needed. A send is scheduled on every call, even for a trace kept out of
        /// memory; it returns at once if a submission is already in flight.
        /// </summary>
        private void AddPendingTrace(string traceFilename, ExceptionTraceBindingModel trace)
        {
            lock (_lock)
            {
                // We don't want an arbitrarily large number of exceptions (which may be duplicates, as we can trip into a log write in a tight loop)
                // If we are already holding more than 8 (arbitrary), just throw away any more.
                if (_pending.Count >= _maxQueuedExceptions)
                {
                    bPartialLoad = true; // We have activated exception throttling, so there may be more pending exceptions stored on disk than are being sent here.
                }
                else if (!_pending.ContainsKey(traceFilename)) // Ensure we don't have double entries
                {
                    _pending.Add(traceFilename, trace);
                }
            }

            Task.Run(() =>
            {
                this.SendTrace();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Claims the head entry under the lock and submits it outside the lock. The continuation
        /// then removes the entry and deletes its file on success, removes it without deleting
        /// after too many failures, or waits and retries.
        /// </summary>
        private void SendTrace()
        {
            ExceptionTraceBindingModel exceptionTrace = null;
            string exceptionKey = null;

            try
            {
                lock(_lock)
                {
                    if (_cancellationTokenSource != null)
                    {
                        // Ends any pending retry delay; this call then sends the head itself once
                        // the checks below pass, so a newly written trace is not held back fifteen
                        // minutes.
                        _cancellationTokenSource.Cancel();
                    }

                    // If we are already sending a request or there are none pending, we can return.
                    if (_requestInProgress) return;
                    if (_pending.Count == 0) return;

                    if (this._tokenHelper == null) return;
                  
                    // The head of the queue is sent, and on completion that same key is removed;
                    // the head relies on the dictionary's enumeration order.
                    var head = _pending.First();
                    exceptionKey = head.Key;
                    exceptionTrace = head.Value;
                    _requestInProgress = true;
                }

                ExceptionsHelper exceptionsHelper = new ExceptionsHelper(_tokenHelper);
                // The continuation runs on the default scheduler whatever the outcome. A cancelled
                // submission, neither completed nor faulted, only clears _requestInProgress and
                // schedules nothing, leaving the entry for the next SendTrace call.
                exceptionsHelper.Add(exceptionTrace).ContinueWith(async completed =>
                {
                    bool retryRequest = false;
                    bool tryAgainLater = false;
                    lock (_lock)
                    {
                        _requestInProgress = false;
                        if (completed.Status == TaskStatus.RanToCompletion)
                        {
                            // The threshold is checked before this response is counted. Ten
                            // counted failures leave the count at 10 and each one retries; an
                            // eleventh makes it 11. The next completed response, success or not,
                            // then takes this branch and drops the head.
                            if (completed.Result.Success || _failedSubmissions > 10)
                            {
                                if (_pending.Count > 0)
                                {
                                    _pending.Remove(exceptionKey);
                                    // Only a successful send deletes the file. A trace dropped for
                                    // failures keeps its file on disk, where a later
                                    // LoadSavedTraces can queue it again.
                                    if (completed.Result.Success)
                                    {
                                        try
                                        {
                                            // The key is the path returned by PersistTrace; if
                                            // PersistTrace failed, it is a random path that was
                                            // never written, so nothing is deleted.
                                            if (File.Exists(exceptionKey)) File.Delete(exceptionKey);
                                        }
                                        catch (Exception e)
                                        {
                                            this.DebugToConsole("ExceptionTraceWriter - SendTrace(delete) Exception: " + e.Message);
                                            try
                                            {
                                                // A file that cannot be deleted is renamed with
                                                // .delete, so it no longer matches *.trace and is
                                                // removed by a later LoadSavedTraces.
                                                File.Move(exceptionKey, exceptionKey + ".delete");
                                            }
                                            catch (Exception e1)
                                            {
                                                this.DebugToConsole("ExceptionTraceWriter - SendTrace(rename) Exception: " + e1.Message);
                                            }
                                        }
                                        if (_pending.Count == 0 && bPartialLoad)
                                        {
                                            // If exception throttling has cleared the in-memory pending list, we want to ensure we haven't missed any (more than 8) cached in file storage
                                            this.LoadSavedTraces();
                                        }
                                    }
                                }

                                _failedSubmissions = 0;

                                // If we've sent an exception successfully or deleted one that failed too many times, and there's another one in the queue, send it
                                if (_pending.Count > 0)
                                {
                                    retryRequest = true;
                                }
                            }
                            else
                            {
                                // Other status codes leave the count unchanged, so those failures
                                // retry every fifteen minutes without moving toward the drop
                                // threshold.
                                switch (completed.Result.StatusCode)
                                {
                                    case System.Net.HttpStatusCode.BadRequest:
                                    case System.Net.HttpStatusCode.InternalServerError:
                                        // Increment our fail counter if we failed to submit the error to the server for a known reason.
                                        _failedSubmissions++;
                                        break;
                                }

                                tryAgainLater = true;
                            }
                        }
                        else if (completed.IsFaulted)
                        {
                            tryAgainLater = true;
                        }
                    }

                    // The wait happens outside the lock so writers can keep queueing; a still-live
                    // source is reused, otherwise a new one replaces it.
                    if (tryAgainLater)
                    {
                        System.Threading.CancellationToken cancellationToken;
                        lock(_lock)
                        {
                            if (_cancellationTokenSource == null || _cancellationTokenSource.IsCancellationRequested)
                            {
                                _cancellationTokenSource?.Dispose();
                                _cancellationTokenSource = new System.Threading.CancellationTokenSource();
                            }

                            cancellationToken = _cancellationTokenSource.Token;
                        }

                        try
                        {
                            // A cancelled delay throws here, so retryRequest stays false and this
                            // continuation ends without retrying; its task faults and nothing
                            // awaits it.
                            await Task.Delay(_retryTimeout, cancellationToken);

                            retryRequest = true;
                        }
                        finally
                        {
                            lock(_lock)
                            {
                                _cancellationTokenSource = null;
                            }
                        }
                    }

                    if (retryRequest)
                    {
                        // Retry the request outside the lock
                        SendTrace();
                    }
                }, TaskScheduler.Default).ConfigureAwait(false);
            }
            catch(Exception)
            {
                // We can get exceptions when disposing cancellationTokenSource.Cancel() if it's currently being iterated.
                lock (_lock)
                {
                    if (_cancellationTokenSource != null)
                    {
                        _cancellationTokenSource.Cancel();
                        _cancellationTokenSource = null;
                    }

                    // Cleared so that an exception thrown after the head was claimed does not
                    // leave this flag set, which would stop every later send.
                    _requestInProgress = false;
                }
            }            
        }

        /// <summary>
        /// Writes the trace as compact JSON to a file named from its UTC timestamp to a
        /// ten-millionth of a second and returns the full path, which becomes the queue key. A time
        /// of 13:45:07.1234567 gives a name ending _134507_1234567.trace. FileMode.Create
        /// overwrites a file with the same timestamp.
        /// </summary>
        private string PersistTrace(ExceptionTraceBindingModel trace)
        {
            try
            {
                if (!Directory.Exists(_exceptionPath)) Directory.CreateDirectory(_exceptionPath);

                string filename = "";
                try
                {
                    filename = "Exception_" + trace.DateTimeUTC.ToString("yyyyMMdd_HHmmss_fffffff", System.Globalization.CultureInfo.InvariantCulture) + ".trace";
                    char[] invalidChars = Path.GetInvalidFileNameChars();
                    // The pattern above produces only letters, digits and underscores, so nothing
                    // is removed in practice. If this block throws, the random fallback name lacks
                    // the .trace extension, so LoadSavedTraces will not find that file.
                    filename = new string(filename.Where(x => !invalidChars.Contains(x)).ToArray());
                }
                catch(Exception)
                {
                    filename = Path.GetRandomFileName();
                }

                filename = Path.Combine(_exceptionPath, filename);

                JsonSerializer jsonSerializer = new JsonSerializer();
                jsonSerializer.DateFormatString = "yyyy/MM/dd HH:mm:ss";
                jsonSerializer.NullValueHandling = NullValueHandling.Include;
                jsonSerializer.MissingMemberHandling = MissingMemberHandling.Ignore;
                jsonSerializer.FloatParseHandling = FloatParseHandling.Decimal;
                jsonSerializer.Formatting = Newtonsoft.Json.Formatting.None;

                using (Stream jsonStream = new FileStream(filename, FileMode.Create))
                using (var textWriter = new StreamWriter(jsonStream))
                using (JsonWriter writer = new JsonTextWriter(textWriter))
                {
                    jsonSerializer.Serialize(writer, trace);
                }

                return filename;
            }
            catch(Exception e)
            {
                this.DebugToConsole("ExceptionTraceWriter - PersistTrace() Exception: " + e.Message);
                // Nothing is written at this random path, so the trace is still queued and sent
                // from memory but cannot be reloaded from disk.
                return Path.Combine(_exceptionPath, Path.GetRandomFileName());
            }
        }

        /// <summary>
        /// Refills _pending from disk, oldest write time first, and deletes traces stamped more
        /// than 30 days ago without sending them. Starting from an empty queue, nine current files
        /// mean the ninth finds eight queued and stays on disk, and the loop breaks with
        /// bPartialLoad set. Exactly eight files are all queued with no flag.
        /// </summary>
        private void LoadSavedTraces()
        {
            try
            {
                bPartialLoad = false;
                if (!Directory.Exists(_exceptionPath)) Directory.CreateDirectory(_exceptionPath);

                var dir = new DirectoryInfo(_exceptionPath);
                var files = dir.GetFiles("*.trace");
                if (files == null || files.Length == 0) return;
                files = files.OrderBy(f => f.LastWriteTime).ToArray();

                int tracesRead = 0;
                foreach(var file in files)
                {
                    var trace = LoadTrace(file.FullName);
                    if (trace != null)
                    {
                        if(DateTime.Now > trace.DateTimeUTC.AddDays(30.0))
                        {
                            // Exception Trace is over 30 days old - we can delete it.
                            File.Delete(file.FullName);
                        }
                        else
                        {
                            // If there is a structural problem with the file, it will be picked up by the LoadTrace() (and renamed with .error extension).
                            this.AddPendingTrace(file.FullName, trace);
                            tracesRead++;
                            if(tracesRead > _maxQueuedExceptions)
                            {
                                bPartialLoad = true;
                                break;
                            }
                        }
                    }
                }

                files = dir.GetFiles("*.delete"); // Catch deferred deletes
                if (files == null || files.Length == 0) return;
                foreach(var file in files)
                {
                    File.Delete(file.FullName);
                }
            }
            catch(Exception e)
            {
                this.DebugToConsole("ExceptionTraceWriter - LoadSavedTraces() Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Returns null on any read or parse failure so the caller skips the file; JSON members the
        /// model lacks are ignored rather than failing the load.
        /// </summary>
        private ExceptionTraceBindingModel LoadTrace(string filename)
        {
            try
            {
                JsonSerializer jsonSerializer = new JsonSerializer();
                jsonSerializer.NullValueHandling = NullValueHandling.Include;
                jsonSerializer.MissingMemberHandling = MissingMemberHandling.Ignore;
                jsonSerializer.FloatParseHandling = FloatParseHandling.Decimal;
                jsonSerializer.Formatting = Newtonsoft.Json.Formatting.None;

                using (Stream jsonStream = new FileStream(filename, FileMode.Open))
                using(var textReader = new StreamReader(jsonStream))
                using (JsonReader reader = new JsonTextReader(textReader))
                {
                    var trace = jsonSerializer.Deserialize<ExceptionTraceBindingModel>(reader);
                    return trace;
                }
            }
            catch(Exception e)
            {
                DebugToConsole("ExceptionTraceWriter - LoadTrace() Exception: " + e.Message);
                try
                {
                    // Rename the unreadable trace so it is not loaded again
                    File.Move(filename, filename + ".error");
                }
                catch (Exception e1)
                {
                    this.DebugToConsole("ExceptionTraceWriter - LoadSavedTraces(rename) Exception: " + e1.Message);
                }
                return null;
            }
        }
    }
}
