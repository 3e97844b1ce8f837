namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// What the game itself is showing.
    /// </summary>
    public enum GameStates
    {
        InMenus = 0,
        Garage,
        Paused,
        Driving,
        Racing,
    }
}
