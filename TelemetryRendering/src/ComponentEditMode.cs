/*
 * Which interaction, if any, is editing a component: drag, resize or scroll.
 */
namespace TelemetryRendering
{
    public enum ComponentEditMode
    {
        None = 0,
        Dragging,
        Resizing,
        Scrolling
    }
}
