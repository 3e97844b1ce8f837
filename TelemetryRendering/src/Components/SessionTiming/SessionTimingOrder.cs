namespace TelemetryRendering.Components.SessionTiming
{

    /// <summary>
    /// Types of ordering for the display
    /// </summary>
    public enum SessionTimingOrder
    {
        /// <summary>
        /// Display in race order
        /// </summary>
        RaceOrder,
        /// <summary>
        /// Display ordered by the fastest lap
        /// </summary>
        FastestLap,
        /// <summary>
        /// Display ordered by the previous lap
        /// </summary>
        LastLap
    }
}
