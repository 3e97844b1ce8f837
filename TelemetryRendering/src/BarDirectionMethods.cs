/*
 * Bar direction choice, where Auto (zero) sets neither orientation bit.
 */
using System;

namespace TelemetryRendering
{
    [Flags]
    public enum BarDirectionMethods : byte
    {
        Auto = 0,
        Vertical = 1,
        Horizonal = 2
    }
}
