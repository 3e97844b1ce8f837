namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// The slip figures of one lap (or aggregate of laps), one set per slip source.
    /// </summary>
    public class TuningSlipGroup
    {
        private readonly TuningData_Slip[] _data =
        {
            new TuningData_Slip(), new TuningData_Slip(), new TuningData_Slip(), new TuningData_Slip()
        };

        public TuningData_Slip Get(TuningSlipSources source)
        {
            return _data[(int)source];
        }
    }
}
