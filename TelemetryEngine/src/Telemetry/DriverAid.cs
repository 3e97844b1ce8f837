namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// A driver aid (ABS, traction control, pit limiter...): whether the car has it, whether the
    /// rules allow it, and whether it is acting now.
    /// </summary>
    public class DriverAid
    {
        public bool IsEquipped { get; set; }
        public bool IsAllowed { get; set; }
        public bool IsEngaged { get; set; }
    }
}
