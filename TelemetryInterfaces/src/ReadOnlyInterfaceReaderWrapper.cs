/*
 * Forwards another reader's events and properties so a second consumer can observe it. Each
 * forwarding event accessor adds or removes the handler directly on the wrapped reader, so
 * handlers are stored and raised there, and the wrapper keeps nothing but the reference.
 * Properties and the two lookup methods read through live, while IsAnalysisAllowed is fixed at
 * false.
 */
using System;
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.CustomEventArgs;

namespace TelemetryInterfaces
{
    /// <summary>
    /// Shows another reader's updates without control over it: Start and Stop do nothing, no
    /// recording update is raised, and the session is never finalised through it.
    /// </summary>
    public class ReadOnlyInterfaceReaderWrapper : IInterfaceReader
    {
        /// <summary>
        /// Never started, stopped or finalised through this wrapper; its owner controls that.
        /// </summary>
        readonly IInterfaceReader _reader;

        /// <summary>
        /// Not checked for null; every forwarded member dereferences it on use.
        /// </summary>
        public ReadOnlyInterfaceReaderWrapper(IInterfaceReader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// Removal runs on the wrapped reader's list, so a handler must be removed with the same
        /// delegate it was added with.
        /// </summary>
        public event EventHandler<TelemetryUpdatedEventArgs> OnUpdateUI
        {
            add { _reader.OnUpdateUI += value; }
            remove { _reader.OnUpdateUI -= value; }
        }

        public event EventHandler<TelemetryUpdatedEventArgs> OnUpdateSelvoVan
        {
            // Handlers are discarded, so they never fire and removing one does nothing.
            add { }
            remove { }
        }

        public event EventHandler OnReset
        {
            add { _reader.OnReset += value; }
            remove { _reader.OnReset -= value; }
        }

        public event EventHandler<InterfaceStatusEventArgs> OnInterfaceStatusUpdate
        {
            add { _reader.OnInterfaceStatusUpdate += value; }
            remove { _reader.OnInterfaceStatusUpdate -= value; }
        }

        public event EventHandler<TelemetryFormatInvalidEventArgs> OnTelemetryFormatInvalid
        {
            add { _reader.OnTelemetryFormatInvalid += value; }
            remove { _reader.OnTelemetryFormatInvalid -= value; }
        }

        public GameInterfaces GameInterface => _reader.GameInterface;
        public string GameName => _reader.GameName;
        public string GameIPAddress => _reader.GameIPAddress;
        public string InterfaceCode => _reader.InterfaceCode;
        public TelemetryInterfaceMethods TelemetryInterfaceMethod => _reader.TelemetryInterfaceMethod;
        public bool IsAnalysisAllowed => false;

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public string GetButtonName(long flags) => _reader.GetButtonName(flags);

        public IComparer<Driver> GetSessionResultsComparer(SessionTypes sessionType) => _reader.GetSessionResultsComparer(sessionType);

        public void FinaliseForSelvoVan()
        {
        }
    }
}
