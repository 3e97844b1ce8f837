namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The energy recovery system: a driver aid with a stored energy value and a deploy mode,
    /// both null where the game gives none.
    /// </summary>
    public class ERSDriverAid : DriverAid
    {
        /// <summary>
        /// Stored energy, 0 to 100 %.
        /// </summary>
        public decimal? Value { get; set; }
        public int? Mode { get; set; }
    }
}
