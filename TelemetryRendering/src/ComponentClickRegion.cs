/*
 * Flags for which parts of a component a click hit; they can be combined.
 */
using System;

namespace TelemetryRendering
{
    [Flags]
    public enum ComponentClickRegion
    {
        None = 0,
        Component = 1,
        ResizeBox = 2,
        PropertiesBox = 4
    }
}
