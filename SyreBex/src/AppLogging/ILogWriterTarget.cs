/*
 * Defines the contract for a log destination. Each entry is tagged with a category and a severity,
 * and a target accepts either plain messages or exception traces along with trace ID, prefix,
 * thread and user strings. A target also exposes the minimum and maximum severity it declares.
 * Categories number generic areas from 0 and modules from 100.
 */
using System;
using SyreBex.BindingModels;

namespace SyreBex.AppLogging
    {
#pragma warning disable CS1591
    public enum LogCategory
        {
        // Generic
        General = 0,
        Synchronisation = 1,
        PlatformUI = 2,
        Security = 3,
        Telemetry = 4,
        Interface = 5,

        // Module
        Analysis = 100,
        Dashboard = 101,
        }

    /// <summary>
    /// Values are spaced apart rather than sequential, and Debug has the highest number, 99, above
    /// Error at 50.
    /// </summary>
    public enum LogSeverity
        {
        Normal = 0,         // Informational messages for troubleshooting.
        Warning = 20,       // Unexpected error.
        Error = 50,         // Handled, unexpected error.
        Debug = 99,         // Only used for debugging.
        }
    
    public interface ILogWriterTarget
        {
        LogSeverity MinSeverity { get; }
        LogSeverity MaxSeverity { get; }

        void WriteToLog(
                        LogSeverity severity,
                        LogCategory category,
                        string traceID,
                        string prefix,
                        string thread,
                        string userString,
                        string message);

        void WriteToExceptionTraceLog(
                        LogSeverity severity,
                        LogCategory category,
                        string traceID, 
                        string prefix,
                        string thread,
                        string userString,
                        string message,
                        Exception ex);

        /// <summary>
        /// Takes a ready-built trace model in place of the separate fields and the exception that
        /// the overload above receives.
        /// </summary>
        void WriteToExceptionTraceLog(ExceptionTraceBindingModel trace);
    }
#pragma warning restore CS1591

    }
