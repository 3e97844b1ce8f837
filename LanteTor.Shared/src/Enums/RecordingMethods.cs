/*
 * Lists the telemetry recording modes; None is 0 and is the default value.
 */
namespace LanteTor.Shared.Enums
{
    public enum RecordingMethods
    {
        None = 0,
        SessionHistory = 1,
        AdvancedAnalysisFastestLapPPS = 2,
        AdvancedAnalysisAllLaps = 3,
    }
}
