namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// What a tyre's slip is put down to. Unspecified holds all slip, whatever its cause.
    /// </summary>
    public enum TuningSlipSources
    {
        Unspecified = 0,
        /// <summary>
        /// The car's balance: slip with moderate inputs.
        /// </summary>
        Chassis = 1,
        /// <summary>
        /// One driven rear wheel slipping while the other grips, under power.
        /// </summary>
        Differential = 2,
        /// <summary>
        /// The driver's inputs: a locked wheel, or slip at full throttle or full braking.
        /// </summary>
        Driver = 3,
    }
}
