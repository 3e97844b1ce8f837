/*
 * Holds one lap's suspension travel for each of the seven phases, and how many times each wheel
 * position reached full travel. Laps are merged the same way as the slip data: Combine once per
 * lap with bFirst on the first call, then Average to turn the sums into per-lap means. Unlike the
 * slip data, hard acceleration and hard braking each keep a phase of their own.
 */
namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// Suspension travel over one lap (or the average, extents or fastest of the laps), phase by
    /// phase, and how often each wheel reached the end of its travel.
    /// </summary>
    public class TuningData_Springs
    {
        /// <summary>
        /// Counts per wheel position, indexed by TuningSpringPhase's IF, OF, IR and OR constants.
        /// They are float so averaged counts can be fractional, e.g. 3 and 4 over two laps give
        /// 3.5.
        /// </summary>
        private readonly float[] _travelLimitReached = new float[4];

        public decimal LapTime { get; set; }
        public TuningSpringPhase Acceleration { get; set; } = new TuningSpringPhase();
        public TuningSpringPhase HardAcceleration { get; set; } = new TuningSpringPhase();
        public TuningSpringPhase Braking { get; set; } = new TuningSpringPhase();
        public TuningSpringPhase HardBraking { get; set; } = new TuningSpringPhase();
        public TuningSpringPhase CornerEntry { get; set; } = new TuningSpringPhase();
        public TuningSpringPhase MidCorner { get; set; } = new TuningSpringPhase();
        public TuningSpringPhase CornerExit { get; set; } = new TuningSpringPhase();
        /// <summary>
        /// Times the wheel was pressed to the end of its travel (bottomed out).
        /// </summary>
        public float IF_TravelLimitReached => _travelLimitReached[TuningSpringPhase.IF];
        public float OF_TravelLimitReached => _travelLimitReached[TuningSpringPhase.OF];
        public float IR_TravelLimitReached => _travelLimitReached[TuningSpringPhase.IR];
        public float OR_TravelLimitReached => _travelLimitReached[TuningSpringPhase.OR];

        /// <summary>
        /// Called once each time a wheel rises to full travel, not on every sample it stays there.
        /// </summary>
        internal void AddTravelLimitReached(int wheel)
        {
            _travelLimitReached[wheel]++;
        }

        internal TuningSpringPhase GetPhase(TuningPhases phase)
        {
            switch (phase)
            {
                case TuningPhases.Acceleration:
                    return Acceleration;
                case TuningPhases.HardAcceleration:
                    return HardAcceleration;
                case TuningPhases.Braking:
                    return Braking;
                case TuningPhases.HardBraking:
                    return HardBraking;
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

        /// <summary>
        /// Adds another lap's figures into this one (summed, see Average), or with bExtents keeps
        /// the extremes.
        /// </summary>
        internal void Combine(TuningData_Springs data, bool bFirst, bool bExtents)
        {
            // Extents keep the shortest lap time and the highest travel-limit count of each wheel.
            LapTime = bFirst ? data.LapTime : bExtents ? System.Math.Min(LapTime, data.LapTime) : LapTime + data.LapTime;
            for (var i = 0; i < _travelLimitReached.Length; i++)
            {
                _travelLimitReached[i] = bFirst ? data._travelLimitReached[i]
                    : bExtents ? System.Math.Max(_travelLimitReached[i], data._travelLimitReached[i])
                    : _travelLimitReached[i] + data._travelLimitReached[i];
            }

            // Steps through the enum from Acceleration to HardBraking, which covers every value
            // but None, so this loop depends on the enum's order.
            for (var phase = TuningPhases.Acceleration; phase <= TuningPhases.HardBraking; phase++)
            {
                GetPhase(phase).Combine(data.GetPhase(phase), bExtents);
            }
        }

        internal void Average(int count)
        {
            // Precondition: count is above 0. The phases average themselves without being given
            // the count.
            LapTime /= count;
            for (var i = 0; i < _travelLimitReached.Length; i++)
            {
                _travelLimitReached[i] /= count;
            }

            for (var phase = TuningPhases.Acceleration; phase <= TuningPhases.HardBraking; phase++)
            {
                GetPhase(phase).Average();
            }
        }
    }
}
