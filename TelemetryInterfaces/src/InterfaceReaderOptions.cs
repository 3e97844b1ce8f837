/*
 * Bit flags for reader options; NoOptions is an alias of None.
 */
using System;

namespace TelemetryInterfaces
{
    [Flags]
    public enum InterfaceReaderOptions
    {
        None = 0,
        NoOptions = None,
        UDPStream = 1,
    }
}
