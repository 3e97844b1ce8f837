/*
 * Columns a session timing display can show, numbered implicitly from GSBIndicator at 0 to
 * PositionsGainedLost at 26.
 */
namespace TelemetryRendering.Components.SessionTiming
{
    public enum SessionTimingColumnType
    {
        GSBIndicator,
        Position_Overall,
        DriverNameShort,
        DriverName,
        CarName,
        CarClass_Full,
        CarClass_Short,
        CarRaceNumber,
        FastestLapNumber,
        FastestLapTime,
        FastestLapTimeGap,
        LapNumber,
        LapsCompleted,
        LastLapTime,
        S1Time_Full,
        S2Time_Full,
        S3Time_Full,
        PenaltyTime,
        InPits,
        TyreSymbol,
        RaceTime,
        GapLeader,
        GapAhead,
        S1Time_Short,
        S2Time_Short,
        S3Time_Short,
        PositionsGainedLost,
        /// <summary>
        /// Pinned at 28, with GridRowNumber pinned at 31, so 27, 29 and 30 name no member.
        /// </summary>
        TyreAgeSinceLastPitstop = 28,
        GridRowNumber = 31
    }
}
