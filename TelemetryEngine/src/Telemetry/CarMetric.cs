/*
 * Keeps one running extreme per car value: UpdateExtreme hands each held value and the car's
 * current value, with bMax and bFirst, to Wheel.Pick and stores what it returns, then has each of
 * the four wheels update its own figures the same way. One instance holds only one direction, so
 * Car keeps separate Minimums and Maximums, chosen by bMax.
 */
namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// One extreme (lowest or highest) of each car value over the session.
    /// </summary>
    public class CarMetric : CarCommonBase
    {
        /// <summary>
        /// car is only read. This metric's four wheels must not be null, since UpdateExtreme is
        /// called on each.
        /// </summary>
        internal void UpdateExtreme(CarCommonBase car, bool bMax, bool bFirst)
        {
            SpeedKPH = Wheel.Pick(SpeedKPH, car.SpeedKPH, bMax, bFirst);
            RPM = (ushort)Wheel.Pick(RPM, car.RPM, bMax, bFirst);
            Gear = (sbyte)Wheel.Pick(Gear, car.Gear, bMax, bFirst);
            ThrottlePct = Wheel.Pick(ThrottlePct, car.ThrottlePct, bMax, bFirst);
            BrakePct = Wheel.Pick(BrakePct, car.BrakePct, bMax, bFirst);
            ClutchPct = Wheel.Pick(ClutchPct, car.ClutchPct, bMax, bFirst);
            SteeringPct = Wheel.Pick(SteeringPct, car.SteeringPct, bMax, bFirst);
            FuelLevel = Wheel.Pick(FuelLevel, car.FuelLevel, bMax, bFirst);
            FuelLevelPct = Wheel.Pick(FuelLevelPct, car.FuelLevelPct, bMax, bFirst);
            // FuelMix goes through int so it can use the same numeric Pick, then is cast back to
            // the enum.
            FuelMix = (FuelMix)Wheel.Pick((int)FuelMix, (int)car.FuelMix, bMax, bFirst);
            FuelPressureKPA = Wheel.Pick(FuelPressureKPA, car.FuelPressureKPA, bMax, bFirst);
            OilTempC = Wheel.Pick(OilTempC, car.OilTempC, bMax, bFirst);
            OilPressureKPA = Wheel.Pick(OilPressureKPA, car.OilPressureKPA, bMax, bFirst);
            WaterTempC = Wheel.Pick(WaterTempC, car.WaterTempC, bMax, bFirst);
            WaterPressureKPA = Wheel.Pick(WaterPressureKPA, car.WaterPressureKPA, bMax, bFirst);
            HorsePower = Wheel.Pick(HorsePower, car.HorsePower, bMax, bFirst);
            TorqueNM = Wheel.Pick(TorqueNM, car.TorqueNM, bMax, bFirst);
            OdometerKM = Wheel.Pick(OdometerKM, car.OdometerKM, bMax, bFirst);
            DamageAeroPct = Wheel.Pick(DamageAeroPct, car.DamageAeroPct, bMax, bFirst);
            DamageEnginePct = Wheel.Pick(DamageEnginePct, car.DamageEnginePct, bMax, bFirst);
            DamageTransmissionPct = Wheel.Pick(DamageTransmissionPct, car.DamageTransmissionPct, bMax, bFirst);
            FrontLeft.UpdateExtreme(car.FrontLeft, bMax, bFirst);
            FrontRight.UpdateExtreme(car.FrontRight, bMax, bFirst);
            RearLeft.UpdateExtreme(car.RearLeft, bMax, bFirst);
            RearRight.UpdateExtreme(car.RearRight, bMax, bFirst);
        }
    }
}
