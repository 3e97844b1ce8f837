/*
 * Appends one tab-separated line per entry to a file in LogDirectory named by date, a two-digit
 * counter and LogName, keeping one FileStream and StreamWriter open between calls. The first write
 * picks the current local date with counter 00, moving to 01, 02 and so on while opening throws
 * IOException. That name is kept until a write error clears it. All writes are serialized on
 * _lock.
 */
using SyreBex.BindingModels;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SyreBex.AppLogging
{
    public class LogWriter_File : ILogWriterTarget, IDisposable
    {
        public LogSeverity MinSeverity { get; private set; }
        public LogSeverity MaxSeverity { get; private set; }

        public string LogDirectory { get; set; }
        public string LogName { get; set; }

        private readonly object _lock = new object();
        private string _logFilename = "";
        private FileStream _fs = null;
        private StreamWriter _writer = null;
        private bool _disposed = false;

        public LogWriter_File(LogSeverity minSeverity, LogSeverity maxSeverity, string logDirectory, string logName)
        {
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

            LogDirectory = logDirectory;
            LogName = logName;
        }

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _writer?.Dispose();
                    _fs?.Dispose();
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

        public void WriteToLog(LogSeverity severity, LogCategory category, string traceID, string prefix, string thread, string userString, string message)
        {
            if (severity < MinSeverity || severity > MaxSeverity) return;

            try
            {
                lock (_lock)
                {
                    var dt = DateTime.Now;

                    // Once chosen, the name is reused across midnight, so the date in it is the
                    // day the stream was opened; a process started yesterday keeps writing to
                    // yesterday's file.
                    string logFilename = !string.IsNullOrEmpty(_logFilename) ? _logFilename : (LogDirectory + "/" + dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "_00_" + LogName);

                    // Open new stream if required
                    if (string.IsNullOrEmpty(_logFilename) || _fs == null || _writer == null)
                    {
                        _writer?.Dispose();
                        _fs?.Dispose();

                        int i = 0;
                        // Tries at most 100 names: i is already 1 inside the first pass, so the
                        // first failure moves to _01_ and the last attempt uses _99_. Any
                        // exception other than IOException leaves through the outer catch.
                        while (i++ < 100)
                        {
                            try
                            {
                                _fs = new FileStream(logFilename, FileMode.Append, FileAccess.Write);
                                break;
                            }
                            catch (IOException)
                            {
                                logFilename = LogDirectory + "/" + dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "_" + i.ToString("00", CultureInfo.InvariantCulture) + "_" + LogName;
                            }
                        }

                        // If every attempt failed, _fs is null or already disposed, so
                        // constructing the writer throws and the outer catch resets the state for
                        // the next call.
                        _writer = new StreamWriter(_fs, Encoding.UTF8);
                        _logFilename = logFilename;
                    }

                    if (_fs == null || _writer == null) return;

                    // Output the log entry
                    string msg = dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                        + "\t" + dt.ToString("HH:mm:ss.ffff", CultureInfo.InvariantCulture)
                        + "\t" + severity.ToString()
                        + "\t" + category.ToString()
                        + "\t\"" + traceID + "\""
                        + "\t\"" + prefix + "\""
                        + "\t\"" + thread + "\""
                        + "\t\"" + userString + "\""
                        + "\t\"" + message + "\"";

                    _writer.WriteLine(msg);
                    _writer.Flush();
                }
            }
            catch(Exception)
            {
                _writer?.Dispose();
                _fs?.Dispose();
                _logFilename = "";
            }
        }

        /// <summary>
        /// Holds _lock across both writes. The lock is reentrant, so the inner WriteToLog calls
        /// still run and no other thread's line can land between the message and the exception
        /// text.
        /// </summary>
        public void WriteToExceptionTraceLog(LogSeverity severity, LogCategory category, string traceID, string prefix, string thread, string userString, string message, Exception ex)
        {
            lock (_lock)
            {
                WriteToLog(severity, category, traceID, prefix, thread, userString, message);

                if (ex != null)
                {
                    WriteToLog(severity, category, traceID, prefix, thread, userString, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Writes with fixed Error severity and Synchronisation category, with the application name
        /// in the prefix column, so nothing is written when Error lies outside this target's range.
        /// </summary>
        public void WriteToExceptionTraceLog(ExceptionTraceBindingModel trace)
        {
            if (trace == null) return;

            lock (_lock)
            {
                WriteToLog(LogSeverity.Error, LogCategory.Synchronisation, "", trace.ApplicationName, "", "Exception Trace", trace.ExceptionMessage);
                if (trace.ExceptionStackTrace != null)
                {
                    WriteToLog(LogSeverity.Error, LogCategory.Synchronisation, "", trace.ApplicationName, "", "Exception Trace", trace.ExceptionStackTrace);
                }
            }
        }
    }
}
