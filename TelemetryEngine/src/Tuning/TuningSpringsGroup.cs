namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// The springs figures of one lap (or aggregate of laps): all samples, and those off the kerbs.
    /// </summary>
    public class TuningSpringsGroup
    {
        public TuningData_Springs All { get; set; } = new TuningData_Springs();
        public TuningData_Springs NoRumble { get; set; } = new TuningData_Springs();
    }
}
