/*
 * Event data for a click on a component, recording which region was hit and letting handlers set
 * Handled.
 */
using System;
using TelemetryRendering.Components;

namespace TelemetryRendering.Layouts
{
    public class OnComponentClickedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public ComponentClickRegion ClickRegion { get; set; }
        public IComponent Component { get; set; }

        public OnComponentClickedEventArgs(ComponentClickResult clickResult, IComponent component)
        {
            Component = component;
            // A null clickResult leaves ClickRegion at its default value instead of throwing.
            if (clickResult != null)
            {
                ClickRegion = clickResult.ComponentClickRegion;
            }
        }
    }
}
