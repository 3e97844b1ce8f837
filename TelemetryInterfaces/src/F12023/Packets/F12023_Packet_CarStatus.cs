/*
 * Decodes the car status packet into one entry per car slot and copies the player's entry into the
 * telemetry car and player. Populate checks the datagram size, reads the header, reads every slot
 * in array order, then checks that the reads ended exactly at the packet size. Update reads only
 * the slot at PlayerCarIndex, so it relies on a successful Populate having filled the array first.
 * The array is created once and refilled by each packet, so values from the last good packet stay
 * in place.
 */
using System;
using System.IO;
using TelemetryEngine.Telemetry;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = CarStatus
    // PacketId    = 7
    // FrameRate   = Rate as specified in menus
    //
    /// <summary>
    /// Every car's aids, fuel, engine limits, tyres and flag. Populate decodes a whole packet, and
    /// Update copies the player's car into the telemetry Car.
    /// </summary>
    public class F12023_Packet_CarStatus : F12023_PacketBase
    {
        /// <summary>
        /// Each slot is created in the constructor and never replaced, so Populate and Update never
        /// meet a null entry.
        /// </summary>
        F12023_Partial_CarStatusData[] m_carStatusData = new F12023_Partial_CarStatusData[_NUM_CARS_];

        public F12023_Packet_CarStatus()
        {
            for (int i = 0; i < m_carStatusData.Length; i++)
            {
                m_carStatusData[i] = new F12023_Partial_CarStatusData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_CARSTATUS_SIZE_, nameof(F12023_Packet_CarStatus));

            PopulateHeader(r);

            // Slots are read back to back in packet order; reading fewer would leave the stream
            // short and fail CheckPosition.
            for (int i = 0; i < m_carStatusData.Length; i++)
            {
                m_carStatusData[i].Populate(r);
            }

            CheckPosition(r, _PACKET_CARSTATUS_SIZE_, nameof(F12023_Packet_CarStatus));
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // Any index at or past the slot count, such as 255, means there is no player car, and
            // the model is left unchanged.
            if (PlayerCarIndex >= m_carStatusData.Length)
            {
                return;     // 255 while spectating
            }

            var status = m_carStatusData[PlayerCarIndex];
            var car = telemetry.Car;

            car.TC.IsEquipped = true;
            car.TC.IsEngaged = status.TC;
            car.ABS.IsEquipped = true;
            car.ABS.IsEngaged = status.ABS;
            car.PitLimiter.IsEquipped = true;
            car.PitLimiter.IsEngaged = status.PitLimiter;
            car.DRS.IsEquipped = true;
            car.DRS.IsAllowed = status.DRSAllowed;
            car.ERS.Value = status.ERSBatteryPct;
            car.ERS.Mode = status.ERSDeployMode;
            car.FuelMix = status.FuelMix;
            car.FrontBrakeBiasPct = status.FrontBrakeBiasPct;
            car.FuelLevel = status.FuelLevelL;
            car.FuelCapacityL = status.FuelCapacityL;
            // 55 L in a 110 L tank gives 55 / 110 * 100 = 50; a zero capacity gives 0 instead of
            // dividing by zero.
            car.FuelLevelPct = status.FuelCapacityL > 0 ? status.FuelLevelL / status.FuelCapacityL * 100M : 0M;
            car.MaxRPM = status.MaxRPM;
            car.NumGears = status.NumGears;

            // The packet carries one compound per car, so all four wheels get the same name.
            car.FrontLeft.TyreName = status.TyreCompoundName;
            car.FrontRight.TyreName = status.TyreCompoundName;
            car.RearLeft.TyreName = status.TyreCompoundName;
            car.RearRight.TyreName = status.TyreCompoundName;

            var player = telemetry.Player;
            // Without a player the car fields are still set, but the flag and lap tyre update are
            // skipped.
            if (player != null)
            {
                player.Flag = status.FlagShown;
                player.CurrentLap?.UpdateTyres(status.TyreCompoundName, status.TyreSymbol);
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
