namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Parameter object for components that have no settings of their own; the editor offers no
    /// custom properties page for a component whose params type is this one.
    /// </summary>
    public class EmptyParams
    {
    }
}
