/*
 * Fans each log entry out to registered targets: at most one console target, one exception-trace
 * target, and file targets that differ by directory or name. Adding a target widens a combined
 * severity range. Every write checks that range first, then offers the entry to each target whose
 * own range includes it. The exception-trace target sends nothing until
 * SetTarget_ExceptionTraceLogger passes it a TokenHelper. PerformLogFileMaintenance prunes old
 * dated files of the file targets, and Dispose disposes the targets that are disposable.
 */
using SyreBex.BindingModels;
using SyreBex.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SyreBex.AppLogging
{
    public class LogWriter : IDisposable
    {
        /// <summary>
        /// Stays false until the first target is added, so every write is dropped while there are
        /// no targets; the two severities below mean nothing before then.
        /// </summary>
        private bool bLoggingEnabled = false;
        private LogSeverity _minLoggedSeverity;
        private LogSeverity _maxLoggedSeverity;
        private bool disposedValue = false;
        private List<ILogWriterTarget> _logTargets = new List<ILogWriterTarget>();

        public string ExceptionTraceDeviceIdentifier { get; set; } = "";

        public LogWriter()
        {
        }

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (var target in _logTargets)
                    {
                        if (target is IDisposable)
                        {
                            (target as IDisposable).Dispose();
                        }
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Keeps the combined range as the smallest range covering every added target: the first
        /// target sets it and later ones only widen it. With severities as numbers, a target
        /// covering 2..4 and then one covering 1..3 give 1..4.
        /// </summary>
        private void UpdateEnabledLoggingState(LogSeverity minSeverity, LogSeverity maxSeverity)
        {
            if (!bLoggingEnabled)
            {
                bLoggingEnabled = true;
                _minLoggedSeverity = minSeverity;
                _maxLoggedSeverity = maxSeverity;
                return;
            }

            if (minSeverity < _minLoggedSeverity) _minLoggedSeverity = minSeverity;
            if (maxSeverity > _maxLoggedSeverity) _maxLoggedSeverity = maxSeverity;
        }

        public bool AddLogger_Console(LogSeverity minSeverity, LogSeverity maxSeverity)
        {
            if (_logTargets.OfType<LogWriter_Console>().Any()) return false;

            _logTargets.Add(new LogWriter_Console(minSeverity, maxSeverity));
            UpdateEnabledLoggingState(minSeverity, maxSeverity);
            return true;
        }

        public bool AddLogger_File(LogSeverity minSeverity, LogSeverity maxSeverity, string logDirectory, string logName)
        {
            // A file target counts as a duplicate only when both directory and name match ignoring
            // case; another name in the same directory gets a separate target.
            if (_logTargets.OfType<LogWriter_File>().Where(e => e.LogDirectory.ToUpperInvariant() == logDirectory.ToUpperInvariant() && e.LogName.ToUpperInvariant() == logName.ToUpperInvariant()).Any())
                return false;

            try
            {
                if (!Directory.Exists(logDirectory))
                    Directory.CreateDirectory(logDirectory);

                _logTargets.Add(new LogWriter_File(minSeverity, maxSeverity, logDirectory, logName));
                UpdateEnabledLoggingState(minSeverity, maxSeverity);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool AddLogger_ExceptionTrace(string assemblyFullName, LogSeverity minSeverity, LogSeverity maxSeverity, string logDirectory, string deviceIdentifier)
        {
            // Unlike AddLogger_File, construction is not wrapped in a try, so a failure creating
            // the trace folder propagates to the caller.
            if (_logTargets.OfType<LogWriter_ExceptionTrace>().Any()) return false;

            ExceptionTraceDeviceIdentifier = deviceIdentifier ?? "";
            _logTargets.Add(new LogWriter_ExceptionTrace(assemblyFullName, "", minSeverity, maxSeverity, logDirectory));
            UpdateEnabledLoggingState(minSeverity, maxSeverity);
            return true;
        }

        /// <summary>
        /// Returns false when no exception-trace target exists; otherwise that target resets its
        /// failure count and starts sending traces it already has queued.
        /// </summary>
        public bool SetTarget_ExceptionTraceLogger(TokenHelper helper)
        {
            var exceptionTraceWriter = _logTargets.OfType<LogWriter_ExceptionTrace>().FirstOrDefault();
            if (exceptionTraceWriter == null) return false;

            exceptionTraceWriter.SetTokenHelper(helper);
            return true;
        }

        /// <summary>
        /// The combined range rejects most entries before the list is walked, and each target's own
        /// range then decides. Example: targets covering 1..2 and 3..4 give a combined 1..4, and
        /// severity 3 reaches only the second target.
        /// </summary>
        public void WriteToLog(LogSeverity severity, LogCategory category, string traceID, string prefix, string thread, string userString, string message)
        {
            if (!bLoggingEnabled) return;
            if (severity < _minLoggedSeverity || severity > _maxLoggedSeverity) return;

            foreach (var target in _logTargets.Where(e => severity >= e.MinSeverity && severity <= e.MaxSeverity))
            {
                target.WriteToLog(severity, category, traceID, prefix, thread, userString, message);
            }
        }

        public void WriteToExceptionTrace(LogSeverity severity, LogCategory category, string traceID, string prefix, string thread, string userString, string message, Exception ex)
        {
            if (!bLoggingEnabled) return;
            if (severity < _minLoggedSeverity || severity > _maxLoggedSeverity) return;

            foreach (var target in _logTargets.Where(e => severity >= e.MinSeverity && severity <= e.MaxSeverity))
            {
                target.WriteToExceptionTraceLog(severity, category, traceID, prefix, thread, userString, message, ex);
            }
        }

        /// <summary>
        /// Severity only selects targets here: the file target records the trace as Error, and the
        /// exception-trace target makes no severity check of its own on this path.
        /// </summary>
        public void WriteToExceptionTrace(LogSeverity severity, ExceptionTraceBindingModel trace)
        {
            if (!bLoggingEnabled) return;
            if (severity < _minLoggedSeverity || severity > _maxLoggedSeverity) return;

            foreach (var target in _logTargets.Where(e => severity >= e.MinSeverity && severity <= e.MaxSeverity))
            {
                target.WriteToExceptionTraceLog(trace);
            }
        }

        /// <summary>
        /// Touches only files whose name ends with the target's LogName and whose first ten
        /// characters parse as a date, matching the yyyy-MM-dd prefix that LogWriter_File writes. A
        /// missing directory ends the whole pass. Exceptions go to log.AddExceptionLog instead of
        /// the caller.
        /// </summary>
        public void PerformLogFileMaintenance()
        {
            Log log = new Log(this, LogCategory.General, "LogMaintenance", "");
            try
            {
                foreach (var fileLogger in _logTargets.OfType<LogWriter_File>().ToList())
                {
                    if (fileLogger == null) continue;

                    if (!Directory.Exists(fileLogger.LogDirectory)) return;

                    var dir = new DirectoryInfo(fileLogger.LogDirectory);
                    foreach (var file in dir.GetFiles())
                    {
                        DateTime fileDate;
                        if (file.Name.EndsWith(fileLogger.LogName, StringComparison.InvariantCultureIgnoreCase)
                            && file.Name.Length >= 14
                            && DateTime.TryParse(file.Name.Substring(0, 10), out fileDate))
                        {
                            // Log files are kept for 28 days
                            if (DateTime.Now.Subtract(fileDate).TotalDays > 28.0)
                            {
                                // The parsed date is midnight, so a file named for the day 28 days
                                // back is deleted from noon onward (28.5 days > 28).
                                File.Delete(file.FullName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.AddExceptionLog("PerformLogFileMaintenance Exception:", ex);
            }
        }
    }
}
