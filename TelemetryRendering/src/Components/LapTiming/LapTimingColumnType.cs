/*
 * Columns a lap timing display can show. Values run from 0 (LapNumber) to 21 (FullThrottlePct) in
 * declaration order, so reordering members changes their numeric values.
 */
namespace TelemetryRendering.Components.LapTiming
{
    public enum LapTimingColumnType
    {
        LapNumber,
        LapTime,
        S1Time_Full,
        S2Time_Full,
        S3Time_Full,
        S1Time_Short,
        S2Time_Short,
        S3Time_Short,
        PitInOrOut,
        TyreSymbol,
        LapTimeGap_Best,
        S1Gap_Best,
        S2Gap_Best,
        S3Gap_Best,
        LapTimeGap_Previous,
        S1Gap_Previous,
        S2Gap_Previous,
        S3Gap_Previous,
        TopSpeed,
        PeakRPM,
        TopGear,
        FullThrottlePct
    }
}
