/*
 * Logging contract implemented by Log: a settable trace ID and one message method per severity,
 * two of which also accept an exception.
 */
using System;

namespace SelroLix.Shared.Logging
{
    public interface ILog
    {
        string TraceID { get; set; }

        void AddDebugLog(string logMessage, Exception? ex = null);
        void AddErrorLog(string logMessage);
        void AddExceptionLog(string logMessage, Exception ex);
        void AddLog(string logMessage);
        void AddWarningLog(string logMessage);
    }
}
