namespace TelemetryInterfaces.ButtonMappings
{
    /// <summary>
    /// Where a mapped button is read from: a controller on this machine, or the controller button
    /// flags in the game's telemetry. Kept in the user's saved button maps.
    /// </summary>
    public enum ButtonMapInputSource
    {
        Local = 0,
        Telemetry = 1,
    }
}
