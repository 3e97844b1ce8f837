/*
 * Event data carrying the changed component, stored exactly as passed, null included.
 */
using System;
using TelemetryRendering.Components;

namespace TelemetryRendering.Layouts
{
    public class OnComponentChangedEventArgs : EventArgs
    {
        public IComponent Component { get; set; }

        public OnComponentChangedEventArgs(IComponent component)
        {
            Component = component;
        }
    }
}
