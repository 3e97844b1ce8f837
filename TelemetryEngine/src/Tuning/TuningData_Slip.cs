/*
 * Holds one lap's slip durations and angles for each corner phase, and folds several laps into
 * one. Combine is called once per lap, with bFirst set on the first call so nothing left from
 * earlier use carries over, and Divide then turns the sums into averages. Each phase object
 * combines its own per-tyre figures, so this class handles only the lap time and hands each phase
 * on.
 */
namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// Tyre slip over one lap (or the average, minimum or fastest of the laps), phase by phase.
    /// </summary>
    public class TuningData_Slip
    {
        public decimal LapTime { get; set; }
        /// <summary>
        /// Straight-line phases: only the both-tyres figures (BF, BR) are kept, as either tyre of
        /// the axle slipping.
        /// </summary>
        public TuningSlipPhase Acceleration { get; set; } = new TuningSlipPhase();
        public TuningSlipPhase Braking { get; set; } = new TuningSlipPhase();
        public TuningSlipPhase CornerEntry { get; set; } = new TuningSlipPhase();
        public TuningSlipPhase MidCorner { get; set; } = new TuningSlipPhase();
        public TuningSlipPhase CornerExit { get; set; } = new TuningSlipPhase();

        /// <summary>
        /// Hard acceleration and hard braking share the plain phases' objects, so their slip is
        /// counted with the rest. None has no slot and gives null, so callers must leave it out
        /// first.
        /// </summary>
        internal TuningSlipPhase GetPhase(TuningPhases phase)
        {
            switch (phase)
            {
                case TuningPhases.Acceleration:
                case TuningPhases.HardAcceleration:
                    return Acceleration;
                case TuningPhases.Braking:
                case TuningPhases.HardBraking:
                    return Braking;
                case TuningPhases.CornerEntry:
                    return CornerEntry;
                case TuningPhases.MidCorner:
                    return MidCorner;
                case TuningPhases.CornerExit:
                    return CornerExit;
                default:
                    return null;
            }
        }

        internal void Combine(TuningData_Slip data, bool bFirst, bool bMinimum)
        {
            // In summing mode lap times add up for Divide to average; in minimum mode the lower
            // one stays, e.g. laps of 90 and 92 s give 90.
            LapTime = bFirst ? data.LapTime
                : bMinimum ? System.Math.Min(LapTime, data.LapTime)
                : LapTime + data.LapTime;
            Acceleration.Combine(data.Acceleration, bFirst, bMinimum);
            Braking.Combine(data.Braking, bFirst, bMinimum);
            CornerEntry.Combine(data.CornerEntry, bFirst, bMinimum);
            MidCorner.Combine(data.MidCorner, bFirst, bMinimum);
            CornerExit.Combine(data.CornerExit, bFirst, bMinimum);
        }

        /// <summary>
        /// Precondition: count is above 0, or the decimal division throws. Only durations are
        /// divided, because the phases' slip angles are already averaged as they are combined.
        /// </summary>
        internal void Divide(int count)
        {
            LapTime /= count;
            Acceleration.DivideDurations(count);
            Braking.DivideDurations(count);
            CornerEntry.DivideDurations(count);
            MidCorner.DivideDurations(count);
            CornerExit.DivideDurations(count);
        }
    }
}
