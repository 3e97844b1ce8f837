/*
 * Reads assists, fuel, ERS, tyre compound and flag for every car, then spreads them over the
 * telemetry model. Update writes to two places: the flag of each driver already in
 * telemetry.Drivers, keyed by the car index as a string, and the player's car. Drivers are only
 * looked up here, never created, so a car gets its flag only once GetOrCreateDriver has added it
 * under that key, as LapData's Update does.
 */
using System.IO;
using TelemetryEngine.Telemetry;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// Assists, fuel, ERS, tyre compound and flag of every car (packet id 7).
    /// </summary>
    public class F12022_Packet_CarStatus : F12022_PacketBase
    {
        readonly F12022_Partial_CarStatusData[] m_carStatusData = new F12022_Partial_CarStatusData[_MAX_CARS_];

        public F12022_Packet_CarStatus()
        {
            for (int i = 0; i < m_carStatusData.Length; i++)
            {
                m_carStatusData[i] = new F12022_Partial_CarStatusData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_CARSTATUS_SIZE_);
            PopulateHeader(r);

            for (int i = 0; i < m_carStatusData.Length; i++)
            {
                m_carStatusData[i].Populate(r);
            }

            CheckPosition(r, _PACKET_CARSTATUS_SIZE_);
        }

        /// <summary>
        /// Writes the flag every known driver is shown, and the player's car: assists, fuel, ERS
        /// and the compound on all four wheels.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // The flag loop runs before the player index check, so flags are still written when
            // that index is out of range.
            for (int i = 0; i < m_carStatusData.Length; i++)
            {
                if (telemetry.Drivers.TryGetValue(i.ToString(), out Driver driver))
                {
                    driver.Flag = m_carStatusData[i].FlagShown;
                }
            }

            if (PlayerCarIndex >= m_carStatusData.Length)
            {
                return;
            }

            var status = m_carStatusData[PlayerCarIndex];
            var car = telemetry.Car;

            car.TC.IsEngaged = status.TC;
            car.ABS.IsEngaged = status.ABS;
            car.PitLimiter.IsEngaged = status.PitLimiter;
            car.DRS.IsAllowed = status.DRSAllowed;
            car.FuelMix = status.FuelMix;
            car.FrontBrakeBiasPct = status.FrontBrakeBiasPct;
            car.FuelLevel = status.FuelLevelL;
            car.FuelCapacityL = status.FuelCapacityL;
            // Decimal division by zero throws, so a capacity of 0 gives 0%; otherwise 50 L of 110
            // L gives about 45.45%.
            car.FuelLevelPct = status.FuelCapacityL > 0 ? status.FuelLevelL / status.FuelCapacityL * 100M : 0M;
            car.MaxRPM = status.MaxRPM;
            car.NumGears = status.NumGears;
            car.ERS.Value = status.ERSBatteryPct;
            car.ERS.Mode = status.ERSDeployMode;

            // The packet carries one compound per car, so all four wheels get the same name.
            car.FrontLeft.TyreName = status.TyreCompoundName;
            car.FrontRight.TyreName = status.TyreCompoundName;
            car.RearLeft.TyreName = status.TyreCompoundName;
            car.RearRight.TyreName = status.TyreCompoundName;
        }
    }
}
