namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// The part of a corner (or straight) a sample of the car falls in.
    /// </summary>
    internal enum TuningPhases
    {
        None,
        Acceleration,
        Braking,
        CornerEntry,
        MidCorner,
        CornerExit,
        HardAcceleration,
        HardBraking,
    }
}
