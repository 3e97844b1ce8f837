using System;

namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// One wheel and its tyre, brake and suspension. Temperatures are in °C, pressures in kPa,
    /// percentages run 0 to 100.
    /// </summary>
    public class Wheel
    {
        /// <summary>
        /// Slip ratio from which a tyre counts as spinning (10 % faster than the road).
        /// </summary>
        private const float SpinSlipRatio = 0.1F;
        /// <summary>
        /// Combined slip from which a tyre counts as sliding, for games that give only that.
        /// </summary>
        private const float SpinTyreSlip = 1.0F;

        public string TyreName { get; set; }
        public float TyreTempC { get; set; }
        public float TyreSurfaceTempC { get; set; }
        public float TyreInnerTempC { get; set; }
        public float TyreCenterTempC { get; set; }
        public float TyreOuterTempC { get; set; }
        public float TyrePressureKPA { get; set; }
        public decimal TyreWearPct { get; set; }
        public float TyreSlip { get; set; }
        public float TyreSlipAngle { get; set; }
        public float TyreSlipRatio { get; set; }
        public bool TyreIsLocked { get; set; }
        /// <summary>
        /// True while the tyre spins or slides without being locked: its slip ratio or combined
        /// slip is past the point where it still grips.
        /// </summary>
        public bool IsTyreSlipping
            => !TyreIsLocked && (Math.Abs(TyreSlipRatio) >= SpinSlipRatio || Math.Abs(TyreSlip) >= SpinTyreSlip);
        public decimal WheelRevolutionsPerSecond { get; set; }
        public float BrakeTempC { get; set; }
        public decimal BrakeDamagePct { get; set; }
        public decimal SuspensionDamagePct { get; set; }
        public float RideHeightMM { get; set; }
        /// <summary>
        /// Suspension travel in metres.
        /// </summary>
        public float FM7_SpringTravel { get; set; }
        /// <summary>
        /// Suspension travel as a share of the full range: 0 is fully extended, 1 fully compressed.
        /// </summary>
        public float FM7_SpringTravelRatio { get; set; }
        /// <summary>
        /// True while the wheel runs over a kerb (rumble strip), for games that report it. The
        /// tuning springs tables leave these samples out of their NoRumble figures.
        /// </summary>
        public bool IsOnRumbleStrip { get; set; }

        internal void UpdateExtreme(Wheel wheel, bool bMax, bool bFirst)
        {
            BrakeDamagePct = Pick(BrakeDamagePct, wheel.BrakeDamagePct, bMax, bFirst);
            SuspensionDamagePct = Pick(SuspensionDamagePct, wheel.SuspensionDamagePct, bMax, bFirst);
            TyreWearPct = Pick(TyreWearPct, wheel.TyreWearPct, bMax, bFirst);
            BrakeTempC = Pick(BrakeTempC, wheel.BrakeTempC, bMax, bFirst);
            TyrePressureKPA = Pick(TyrePressureKPA, wheel.TyrePressureKPA, bMax, bFirst);
            TyreSurfaceTempC = Pick(TyreSurfaceTempC, wheel.TyreSurfaceTempC, bMax, bFirst);
            TyreTempC = Pick(TyreTempC, wheel.TyreTempC, bMax, bFirst);
        }

        internal static decimal Pick(decimal current, decimal value, bool bMax, bool bFirst)
            => bFirst ? value : (bMax ? Math.Max(current, value) : Math.Min(current, value));

        internal static float Pick(float current, float value, bool bMax, bool bFirst)
            => bFirst ? value : (bMax ? Math.Max(current, value) : Math.Min(current, value));

        internal static int Pick(int current, int value, bool bMax, bool bFirst)
            => bFirst ? value : (bMax ? Math.Max(current, value) : Math.Min(current, value));
    }
}
