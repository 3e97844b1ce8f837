/*
 * Writes log entries to standard output, one line each, when their severity falls within an
 * inclusive range, with each string field wrapped in double quotes. The exception overloads reuse
 * WriteToLog: they write the message line first, then the exception text or stack trace as a
 * second line with the same fields.
 */
using SyreBex.BindingModels;
using System;
using System.Globalization;

namespace SyreBex.AppLogging
{
    /// <summary>
    /// Formats each entry as one tab-separated line; severity bounds are swapped if given in
    /// reverse.
    /// </summary>
    public class LogWriter_Console : ILogWriterTarget
    {
        public LogSeverity MinSeverity { get; private set; }
        public LogSeverity MaxSeverity { get; private set; }

        public LogWriter_Console(LogSeverity minSeverity, LogSeverity maxSeverity)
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
        }

        public void WriteToLog(LogSeverity severity, LogCategory category, string traceID, string prefix, string thread, string userString, string message)
        {
            // Both bounds are inclusive, so an entry whose severity equals either bound is still
            // written.
            if (severity < MinSeverity || severity > MaxSeverity) return;

            // Local time is used, in invariant culture, so the text does not depend on regional
            // settings.
            var dt = DateTime.Now;
            // A null string field concatenates as empty text, so it appears as "" rather than
            // causing an error.
            string msg = dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                + "\t" + dt.ToString("HH:mm:ss.ffff", CultureInfo.InvariantCulture)
                + "\t" + severity.ToString()
                + "\t" + category.ToString()
                + "\t\"" + traceID + "\""
                + "\t\"" + prefix + "\""
                + "\t\"" + thread + "\""
                + "\t\"" + userString + "\""
                + "\t\"" + message + "\"";
            Console.WriteLine(msg);
        }

        public void WriteToExceptionTraceLog(LogSeverity severity, LogCategory category, string traceID, string prefix, string thread, string userString, string message, Exception ex)
        {
            WriteToLog(severity, category, traceID, prefix, thread, userString, message);
            if (ex != null)
            {
                // The second line holds ex.ToString(), which includes the type, message and stack
                // trace. It passes the same severity filter, so it is skipped whenever the first
                // line is.
                WriteToLog(severity, category, traceID, prefix, thread, userString, ex.ToString());
            }
        }

        /// <summary>
        /// Throws on a null trace, unlike the file and exception-trace targets, which ignore it.
        /// </summary>
        public void WriteToExceptionTraceLog(ExceptionTraceBindingModel trace)
        {
            if (trace == null) throw new ArgumentNullException("trace");

            // Traces are always logged as Error in the Synchronisation category, so a range that
            // excludes Error prints nothing for them.
            WriteToLog(LogSeverity.Error, LogCategory.Synchronisation, "", trace.ApplicationName, "", "Exception Trace", trace.ExceptionMessage);
            if (trace.ExceptionStackTrace != null)
            {
                WriteToLog(LogSeverity.Error, LogCategory.Synchronisation, "", trace.ApplicationName, "", "Exception Trace", trace.ExceptionStackTrace);
            }
        }
    }
}
