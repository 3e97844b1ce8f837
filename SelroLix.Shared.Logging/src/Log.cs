/*
 * Wraps an optional SyreBex log, forwards each call to it, and caps how many exceptions it passes
 * on. When the wrapped log is null, every method does nothing and TraceID reads as empty.
 * Exception throttling keeps a per-instance count and the time of the last exception written, so
 * the limit applies to each Log separately.
 */
using System;

namespace SelroLix.Shared.Logging
{
    public class Log : ILog
    {
        private SyreBex.AppLogging.Log? _log = null;

        public int MaxExceptionsPerDay { get; private set; } = 16;

        private int _exceptionCount = 0;
        private DateTime _lastExceptionDateTimeUTC = DateTime.UtcNow.AddDays(-1); // pretend exceptions were 1 day ago

        public Log(SyreBex.AppLogging.Log? log, int maxExceptionsPerDay = 16)
        {
            _log = log;
            MaxExceptionsPerDay = maxExceptionsPerDay;
        }

        public string TraceID
        {
            get => _log?.TraceID ?? "";
            set
            {
                if (_log is not null) _log.TraceID = value;
            }
        }

        public void AddDebugLog(string logMessage, Exception? ex = null) { _log?.AddDebugLog(logMessage, ex);     }
        public void AddErrorLog(string logMessage)                       { _log?.AddErrorLog(logMessage);        }
        public void AddLog(string logMessage)                            { _log?.AddLog(logMessage);             }
        public void AddWarningLog(string logMessage)                     { _log?.AddWarningLog(logMessage);      }
        public void AddExceptionLog(string logMessage, Exception ex) 
        {
            if (_log is null) return;

            // With the default of 16, counts 0 to 16 pass this check, so 17 exceptions are written
            // before suppression begins.
            if (_exceptionCount > MaxExceptionsPerDay) // throttle exceptions to ensure we don't spend too long logging
            {
                // The day is measured from the last exception actually written, because suppressed
                // calls return before the timestamp update below.
                if (DateTime.UtcNow.Subtract(_lastExceptionDateTimeUTC).TotalDays > 1)
                    _exceptionCount = 0; // reset
                else
                    return;
            }

            _exceptionCount++;
            _lastExceptionDateTimeUTC = DateTime.UtcNow;

            _log.AddExceptionLog(logMessage, ex); 
        }
    }
}
