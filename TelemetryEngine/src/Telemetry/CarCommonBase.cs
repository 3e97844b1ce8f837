namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// The car values that have a session minimum and maximum (see CarMetric). Speeds are in kph,
    /// temperatures in °C, pressures in kPa, fuel in litres, percentages run 0 to 100 (steering
    /// -100 to 100).
    /// </summary>
    public class CarCommonBase
    {
        public decimal SpeedKPH { get; set; }
        public ushort RPM { get; set; }
        /// <summary>
        /// -1 is reverse, 0 neutral.
        /// </summary>
        public sbyte Gear { get; set; }
        public decimal ThrottlePct { get; set; }
        public decimal BrakePct { get; set; }
        public decimal ClutchPct { get; set; }
        public decimal SteeringPct { get; set; }
        public decimal FuelLevel { get; set; }
        public decimal FuelLevelPct { get; set; }
        public FuelMix FuelMix { get; set; }
        public decimal FuelPressureKPA { get; set; }
        public decimal OilTempC { get; set; }
        public decimal OilPressureKPA { get; set; }
        public decimal WaterTempC { get; set; }
        public decimal WaterPressureKPA { get; set; }
        public decimal HorsePower { get; set; }
        public decimal TorqueNM { get; set; }
        public decimal OdometerKM { get; set; }
        public decimal DamageAeroPct { get; set; }
        public decimal DamageEnginePct { get; set; }
        public decimal DamageTransmissionPct { get; set; }
        public Wheel FrontLeft { get; set; } = new Wheel();
        public Wheel FrontRight { get; set; } = new Wheel();
        public Wheel RearLeft { get; set; } = new Wheel();
        public Wheel RearRight { get; set; } = new Wheel();
    }
}
