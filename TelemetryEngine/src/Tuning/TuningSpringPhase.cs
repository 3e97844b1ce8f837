using System;

namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// Suspension travel in one phase of a lap: the lowest and highest travel (0 to 100 % of the
    /// range) of the inside (I) and outside (O) front (F) and rear (R) wheels.
    /// </summary>
    public class TuningSpringPhase
    {
        internal const int IF = 0, OF = 1, IR = 2, OR = 3;

        private readonly float[] _min = new float[4];
        private readonly float[] _max = new float[4];
        private int _iSamples;

        public float IF_SpringMin => _min[IF];
        public float IF_SpringMax => _max[IF];
        public float OF_SpringMin => _min[OF];
        public float OF_SpringMax => _max[OF];
        public float IR_SpringMin => _min[IR];
        public float IR_SpringMax => _max[IR];
        public float OR_SpringMin => _min[OR];
        public float OR_SpringMax => _max[OR];

        /// <summary>
        /// Adds one sample of the four wheels' travel, in the IF, OF, IR, OR order.
        /// </summary>
        internal void Add(float[] travelPct)
        {
            for (var i = 0; i < _min.Length; i++)
            {
                _min[i] = _iSamples == 0 ? travelPct[i] : Math.Min(_min[i], travelPct[i]);
                _max[i] = _iSamples == 0 ? travelPct[i] : Math.Max(_max[i], travelPct[i]);
            }

            _iSamples++;
        }

        /// <summary>
        /// Adds another phase's figures into this one (summed, to be divided into averages), or
        /// with bExtents keeps the lowest minimum and highest maximum. Phases without samples are
        /// left out.
        /// </summary>
        internal void Combine(TuningSpringPhase phase, bool bExtents)
        {
            if (phase._iSamples == 0)
            {
                return;
            }

            for (var i = 0; i < _min.Length; i++)
            {
                _min[i] = _iSamples == 0 ? phase._min[i] : bExtents ? Math.Min(_min[i], phase._min[i]) : _min[i] + phase._min[i];
                _max[i] = _iSamples == 0 ? phase._max[i] : bExtents ? Math.Max(_max[i], phase._max[i]) : _max[i] + phase._max[i];
            }

            _iSamples++;
        }

        /// <summary>
        /// Turns the sums of Combine into averages.
        /// </summary>
        internal void Average()
        {
            for (var i = 0; i < _min.Length && _iSamples > 0; i++)
            {
                _min[i] /= _iSamples;
                _max[i] /= _iSamples;
            }
        }
    }
}
