namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// A car: the player's live car (Telemetry.Car) with its aids, setup and session extremes, or
    /// another driver's car, of which only the names are known.
    /// </summary>
    public class Car : CarCommonBase
    {
        public string CarID { get; set; }
        public string CarName { get; set; } = "";
        public string CarRaceNumber { get; set; }
        public string ClassID { get; set; }
        public string ClassName { get; set; } = "";
        public string ClassShortName { get; set; } = "";
        public object CarPerformanceRating { get; set; }

        public ushort MaxRPM { get; set; }
        public int RedlineRPM { get; set; }
        public byte NumGears { get; set; }
        public sbyte SuggestedGear { get; set; }
        public int NumGearChanges { get; set; }
        public decimal ShiftIndicatorPercentage { get; set; }
        /// <summary>
        /// Shift lights: bit n is set while light n is lit.
        /// </summary>
        public int ShiftIndicatorLEDBitState { get; set; }
        public decimal TopSpeedKPH { get; set; }
        public decimal FuelCapacityL { get; set; }
        public int FrontBrakeBiasPct { get; set; }
        public decimal FrontWing { get; set; }
        public decimal RearWing { get; set; }
        public bool HeadlightsOn { get; set; }
        public bool IsUnderAIControl { get; set; }

        public float GForceLat { get; set; }
        public float GForceLong { get; set; }
        public float OrientationDeg { get; set; }
        public float FM7_YawDegrees { get; set; }
        public float FM7_PitchDegrees { get; set; }
        public float FM7_RollDegrees { get; set; }

        public float F1_DamageFrontWingLeftPct { get; set; }
        public float F1_DamageFrontWingRightPct { get; set; }
        public float F1_DamageRearWingPct { get; set; }
        public float F1_DamageFloorPct { get; set; }
        public float F1_DamageDiffuserPct { get; set; }
        public float F1_DamageSidepodPct { get; set; }
        public float F1_DamageTyreFLPct { get; set; }
        public float F1_DamageTyreFRPct { get; set; }
        public float F1_DamageTyreRLPct { get; set; }
        public float F1_DamageTyreRRPct { get; set; }

        public DriverAid ABS { get; set; } = new DriverAid();
        public DriverAid TC { get; set; } = new DriverAid();
        /// <summary>
        /// Stability control.
        /// </summary>
        public DriverAid SC { get; set; } = new DriverAid();
        public DriverAid PitLimiter { get; set; } = new DriverAid();
        public DriverAid DRS { get; set; } = new DriverAid();
        public DriverAid Handbrake { get; set; } = new DriverAid();
        public ERSDriverAid ERS { get; set; } = new ERSDriverAid();

        /// <summary>
        /// The lowest value of each car value this session (filled by Telemetry.UpdateRaceStatistics).
        /// </summary>
        public CarMetric Minimums { get; set; } = new CarMetric();
        /// <summary>
        /// The highest value of each car value this session (filled by Telemetry.UpdateRaceStatistics).
        /// </summary>
        public CarMetric Maximums { get; set; } = new CarMetric();
    }
}
