using System;
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.CustomEventArgs;

namespace TelemetryInterfaces
{
    /// <summary>
    /// A game telemetry reader: receives the game's telemetry, writes it into its own telemetry
    /// model and raises an update per applied frame.
    /// </summary>
    public interface IInterfaceReader
    {
        /// <summary>
        /// Raised per applied frame, for the dashboard. Handlers marshal to the UI thread themselves.
        /// </summary>
        event EventHandler<TelemetryUpdatedEventArgs> OnUpdateUI;

        /// <summary>
        /// Raised per applied frame, for session recording.
        /// </summary>
        event EventHandler<TelemetryUpdatedEventArgs> OnUpdateSelvoVan;

        /// <summary>
        /// Raised when the game's session changes.
        /// </summary>
        event EventHandler OnReset;

        event EventHandler<InterfaceStatusEventArgs> OnInterfaceStatusUpdate;

        event EventHandler<TelemetryFormatInvalidEventArgs> OnTelemetryFormatInvalid;

        GameInterfaces GameInterface { get; }

        string GameName { get; }

        /// <summary>
        /// The console's IP address where the game needs one, else null.
        /// </summary>
        string GameIPAddress { get; }

        string InterfaceCode { get; }

        TelemetryInterfaceMethods TelemetryInterfaceMethod { get; }

        /// <summary>
        /// True when the game supports analysis and the licence allows it.
        /// </summary>
        bool IsAnalysisAllowed { get; }

        void Start();

        void Stop();

        string GetButtonName(long flags);

        IComparer<Driver> GetSessionResultsComparer(SessionTypes sessionType);

        /// <summary>
        /// Called before a recorded session is finalised, so the reader can finish its own
        /// end-of-session work.
        /// </summary>
        void FinaliseForSelvoVan();
    }
}
