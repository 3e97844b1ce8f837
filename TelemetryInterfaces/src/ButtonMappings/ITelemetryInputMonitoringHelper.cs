namespace TelemetryInterfaces.ButtonMappings
{
    /// <summary>
    /// Watches the controller button flags of each telemetry frame for the user's mapped buttons.
    /// </summary>
    public interface ITelemetryInputMonitoringHelper
    {
        /// <summary>
        /// Forgets the last button state, so a button still held reports again.
        /// </summary>
        void Reset();

        /// <summary>
        /// The function mapped to a button newly pressed in this frame, or None.
        /// </summary>
        ButtonMapFunctionTypes CheckForInput(TelemetryEngine.Telemetry.Telemetry telemetry);
    }
}
