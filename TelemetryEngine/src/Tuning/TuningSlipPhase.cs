using System;

namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// Tyre slip in one phase of a lap: milliseconds spent slipping by the inside (I) or outside
    /// (O) front (F) or rear (R) tyre alone, or by both (B) tyres of an axle, and the average slip
    /// angle of each tyre.
    /// </summary>
    public class TuningSlipPhase
    {
        internal const int IF = 0, OF = 1, IR = 2, OR = 3, BF = 4, BR = 5;

        private readonly decimal[] _durationMS = new decimal[6];
        private readonly decimal[] _angleSum = new decimal[4];
        private readonly int[] _angleCount = new int[4];

        public decimal IF_SlipDurationMS => _durationMS[IF];
        public decimal OF_SlipDurationMS => _durationMS[OF];
        public decimal IR_SlipDurationMS => _durationMS[IR];
        public decimal OR_SlipDurationMS => _durationMS[OR];
        public decimal BF_SlipDurationMS => _durationMS[BF];
        public decimal BR_SlipDurationMS => _durationMS[BR];
        public decimal IF_SlipAngleAvg => AngleAvg(IF);
        public decimal OF_SlipAngleAvg => AngleAvg(OF);
        public decimal IR_SlipAngleAvg => AngleAvg(IR);
        public decimal OR_SlipAngleAvg => AngleAvg(OR);

        private decimal AngleAvg(int tyre) => _angleCount[tyre] > 0 ? _angleSum[tyre] / _angleCount[tyre] : 0M;

        internal void AddDuration(int tyre, decimal ms)
        {
            _durationMS[tyre] += ms;
        }

        internal void AddAngle(int tyre, decimal angle)
        {
            _angleSum[tyre] += angle;
            _angleCount[tyre]++;
        }

        /// <summary>
        /// Adds another phase's figures into this one (durations summed, angle averages averaged),
        /// or with bMinimum keeps the lower duration of each tyre.
        /// </summary>
        internal void Combine(TuningSlipPhase phase, bool bFirst, bool bMinimum)
        {
            for (var i = 0; i < _durationMS.Length; i++)
            {
                _durationMS[i] = bFirst ? phase._durationMS[i]
                    : bMinimum ? Math.Min(_durationMS[i], phase._durationMS[i])
                    : _durationMS[i] + phase._durationMS[i];
            }

            for (var i = 0; i < _angleSum.Length; i++)
            {
                if (!bMinimum && phase._angleCount[i] > 0)
                {
                    AddAngle(i, phase.AngleAvg(i));
                }
            }
        }

        internal void DivideDurations(int count)
        {
            for (var i = 0; i < _durationMS.Length; i++)
            {
                _durationMS[i] /= count;
            }
        }
    }
}
