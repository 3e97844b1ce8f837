/*
 * Holds one process-wide LogWriter and hands out ILog instances that write through it. Initialise
 * must run once before CreateLogger yields working loggers, and a second call throws. Until then,
 * CreateLogger returns a Log with no inner logger, whose calls do nothing, and
 * SetTarget_ExceptionTraceLogger is silently ignored.
 */
using SyreBex.AppLogging;
using SyreBex.Helpers;

namespace SelroLix.Shared.Logging
{
    public static class LogFactory
    {
        private static LogWriter? _logWriter = null;

        public static bool Initialised => _logWriter is not null;

        public static void Initialise(string applicationName, string deviceIdentifier, string logFolder, TokenHelper? tokenHelper = null)
        {
            if (_logWriter is not null)
                throw new System.Exception("LogFactory has already been initialised!");

            _logWriter = new LogWriter();

            _logWriter.AddLogger_ExceptionTrace(applicationName, LogSeverity.Error, LogSeverity.Debug, logFolder, deviceIdentifier);

            if (tokenHelper is not null) // if I insert a logon token now, it will be ready for when if first reconnects!
                _logWriter.SetTarget_ExceptionTraceLogger(tokenHelper);
        }

        public static void SetTarget_ExceptionTraceLogger(TokenHelper tokenHelper)
        {
            if (_logWriter is null) 
                return;

            _logWriter.SetTarget_ExceptionTraceLogger(tokenHelper);
        }

        /// <summary>
        /// Each call builds a fresh Log, so exception throttling is counted per returned logger and
        /// is not shared across loggers of the same category.
        /// </summary>
        public static ILog CreateLogger(SyreBex.AppLogging.LogCategory category, string prefix, string traceID = "", int maxExceptionsPerDay = 16)
        {
            if (!Initialised)
                return new Log(null, 16);

            return new Log(new SyreBex.AppLogging.Log(_logWriter!, category, prefix, traceID), maxExceptionsPerDay);
        }

    }
}
