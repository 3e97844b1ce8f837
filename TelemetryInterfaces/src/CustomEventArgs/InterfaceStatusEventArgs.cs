/*
 * Carries one flag to event handlers: whether the interface's listening port is open, fixed at
 * construction.
 */
using System;

namespace TelemetryInterfaces.CustomEventArgs
{
    public class InterfaceStatusEventArgs : EventArgs
    {
        public bool IsListeningPortOpen { get; }

        public InterfaceStatusEventArgs(bool bIsListeningPortOpen)
        {
            IsListeningPortOpen = bIsListeningPortOpen;
        }
    }
}
