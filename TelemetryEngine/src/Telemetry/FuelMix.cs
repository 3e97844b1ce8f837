namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// Engine fuel mix. The values rise from lean to max (the F1 wire values), so the richest mix
    /// used is the highest number; Unknown is below them all.
    /// </summary>
    public enum FuelMix
    {
        Unknown = -1,
        Lean = 0,
        Standard = 1,
        Rich = 2,
        Max = 3,
    }
}
