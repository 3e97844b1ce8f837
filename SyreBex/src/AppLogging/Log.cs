/*
 * Wraps a LogWriter with a fixed category, prefix and trace identifier, so callers pass only a
 * message and, for some overloads, a user string. Each public method picks a severity and calls
 * one of three private helpers. Each helper records the calling thread and forwards everything to
 * the shared LogWriter. The trace overloads swap in a different trace identifier for that single
 * entry. The exception and debug overloads use the writer's exception-trace path instead of its
 * plain log path. TraceID has a public setter, so later entries use whatever value it holds when
 * they are written.
 */
using SyreBex.BindingModels;
using System;

namespace SyreBex.AppLogging
{
  public class Log
  {
    #region Interface
    
    private LogCategory _logCategory;
    private LogWriter _logWriter;
    // our trace identifier (typically player device id + session id or similar)
    public string TraceID { get; set; } = null;

    /// <summary>
    /// traceID defaults to an empty string, and the constructor always assigns it, so TraceID is ""
    /// rather than the property's null initializer unless a value is passed.
    /// </summary>
    public Log(LogWriter logWriter, LogCategory category, string prefix, string traceID = "")
    {
      _logCategory = category;
      _logPrefix = prefix;
      TraceID = traceID;
      _logWriter = logWriter;
    }

    #endregion

    #region Private properties and methods
    
    /// <summary>
    /// The constructor always overwrites this initial empty string with the given prefix.
    /// </summary>
    private string _logPrefix = "";
    
    #endregion

    #region Public methods
   
    public void AddLog(string logMessage)
    {
      WriteToLog(LogSeverity.Normal, "", logMessage);
    }
    public void AddLog(string userString, string logMessage)
    {
      WriteToLog(LogSeverity.Normal, userString, logMessage);
    }
    /// <summary>
    /// The supplied traceID is used for this entry only; the TraceID property is left unchanged.
    /// </summary>
    public void AddTraceLog(string traceID, string logMessage)
    {
      WriteToLogWithTraceOverride(traceID, LogSeverity.Normal, "", logMessage);
    }
    public void AddTraceLog(string traceID, string userString, string logMessage)
    {
      WriteToLogWithTraceOverride(traceID, LogSeverity.Normal, userString, logMessage);
    }
    public void AddErrorLog(string logMessage)
    {
      WriteToLog(LogSeverity.Error, "", logMessage);
    }
    public void AddErrorTraceLog(string traceID, string logMessage)
    {
      WriteToLogWithTraceOverride(traceID, LogSeverity.Error, "", logMessage);
    }
    /// <summary>
    /// The writer's ExceptionTraceDeviceIdentifier is passed where other overloads pass a user
    /// string, so exception entries carry that identifier.
    /// </summary>
    public void AddExceptionLog(string logMessage, Exception ex)
    {
      WriteToExceptionTrace(LogSeverity.Error, _logWriter.ExceptionTraceDeviceIdentifier, logMessage, ex);
    }
    /// <summary>
    /// The ready-made model goes straight to the writer, so this instance's category, prefix,
    /// TraceID and thread text are not added.
    /// </summary>
    public void AddExceptionLog(ExceptionTraceBindingModel trace)
    {
      _logWriter.WriteToExceptionTrace(LogSeverity.Error, trace);
    }
    public void AddWarningLog(string logMessage)
    {
      WriteToLog(LogSeverity.Warning, "", logMessage);
    }
    public void AddWarningLog(string userString, string logMessage)
    {
      WriteToLog(LogSeverity.Warning, userString, logMessage);
    }
    public void AddWarningTraceLog(string traceID, string logMessage)
    {
      WriteToLogWithTraceOverride(traceID, LogSeverity.Warning, "", logMessage);
    }
    /// <summary>
    /// Unlike AddDebugTraceLog, this goes through the exception-trace path, with a null exception
    /// when none is given and an empty user string.
    /// </summary>
    public void AddDebugLog(string logMessage, Exception ex = null)
    {
      WriteToExceptionTrace(LogSeverity.Debug, "", logMessage, ex);
    }
    public void AddDebugTraceLog(string traceID, string logMessage)
    {
      WriteToLogWithTraceOverride(traceID, LogSeverity.Debug, "", logMessage);
    }
    
    #endregion

    #region Private methods
    
    private void WriteToLogWithTraceOverride(string traceID, LogSeverity severity, string userString, string logMessage)
    {
      // The thread text is the id, a colon, then the name. Thread 12 named "Worker" gives
      // "12:Worker". Concatenating a null Name adds nothing, so an unnamed thread 7 gives "7:".
      var thread = System.Threading.Thread.CurrentThread.ManagedThreadId + ":" + System.Threading.Thread.CurrentThread.Name;
      _logWriter.WriteToLog(severity, _logCategory, traceID, _logPrefix, thread, userString, logMessage);
    }
    private void WriteToLog(LogSeverity severity, string userString, string logMessage)
    {
      var thread = System.Threading.Thread.CurrentThread.ManagedThreadId + ":" + System.Threading.Thread.CurrentThread.Name;
      _logWriter.WriteToLog(severity, _logCategory, TraceID, _logPrefix, thread, userString, logMessage);
    }
    private void WriteToExceptionTrace(LogSeverity severity,  string userString, string logMessage, Exception ex)
    {
      var thread = System.Threading.Thread.CurrentThread.ManagedThreadId + ":" + System.Threading.Thread.CurrentThread.Name;
      _logWriter.WriteToExceptionTrace(severity, _logCategory, TraceID, _logPrefix, thread, userString, logMessage, ex);
    }
    
    #endregion
  }
}
