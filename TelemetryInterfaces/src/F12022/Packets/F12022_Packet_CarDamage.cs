/*
 * Holds the damage and tyre wear of every car from one packet and copies the player's entry into
 * the telemetry model. Populate must run first: it checks the packet size, reads the shared header
 * that supplies PlayerCarIndex, then fills each preallocated per-car entry in order. Update then
 * reads only the entry at that index.
 */
using System;
using System.IO;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// Tyre wear and the damage of every car (packet id 10).
    /// </summary>
    public class F12022_Packet_CarDamage : F12022_PacketBase
    {
        /// <summary>
        /// One entry per car slot, allocated once in the constructor and overwritten in place on
        /// every Populate.
        /// </summary>
        readonly F12022_Partial_CarDamageData[] m_carDamageData = new F12022_Partial_CarDamageData[_MAX_CARS_];

        public F12022_Packet_CarDamage()
        {
            for (int i = 0; i < m_carDamageData.Length; i++)
            {
                m_carDamageData[i] = new F12022_Partial_CarDamageData();
            }
        }

        public void Populate(BinaryReader r)
        {
            // The length check comes before the header read, so a datagram of the wrong size is
            // refused before HasPacketChanged is set.
            CheckLength(r, _PACKET_CARDAMAGE_SIZE_);
            PopulateHeader(r);

            for (int i = 0; i < m_carDamageData.Length; i++)
            {
                m_carDamageData[i].Populate(r);
            }

            CheckPosition(r, _PACKET_CARDAMAGE_SIZE_);
        }

        /// <summary>
        /// Writes the player's tyre wear and damage. Aero damage is the worst of the wings, floor,
        /// diffuser and sidepod.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // An index past the array would throw, so the model keeps its previous damage values
            // instead.
            if (PlayerCarIndex >= m_carDamageData.Length)
            {
                return;
            }

            var damage = m_carDamageData[PlayerCarIndex];
            var car = telemetry.Car;

            car.FrontLeft.TyreWearPct = damage.TyreWearPctFL;
            car.FrontRight.TyreWearPct = damage.TyreWearPctFR;
            car.RearLeft.TyreWearPct = damage.TyreWearPctRL;
            car.RearRight.TyreWearPct = damage.TyreWearPctRR;

            car.FrontLeft.BrakeDamagePct = damage.BrakeDamagePctFL;
            car.FrontRight.BrakeDamagePct = damage.BrakeDamagePctFR;
            car.RearLeft.BrakeDamagePct = damage.BrakeDamagePctRL;
            car.RearRight.BrakeDamagePct = damage.BrakeDamagePctRR;

            car.F1_DamageTyreFLPct = damage.TyreDamagePctFL;
            car.F1_DamageTyreFRPct = damage.TyreDamagePctFR;
            car.F1_DamageTyreRLPct = damage.TyreDamagePctRL;
            car.F1_DamageTyreRRPct = damage.TyreDamagePctRR;

            car.F1_DamageFrontWingLeftPct = damage.FrontLeftWingDamagePct;
            car.F1_DamageFrontWingRightPct = damage.FrontRightWingDamagePct;
            car.F1_DamageRearWingPct = damage.RearWingDamagePct;
            car.F1_DamageFloorPct = damage.FloorDamagePct;
            car.F1_DamageDiffuserPct = damage.DiffuserDamagePct;
            car.F1_DamageSidepodPct = damage.SidePodDamagePct;

            // The nested Math.Max calls pick the largest of the six aero parts; for example, wings
            // at 10 and 20, rear wing 5, floor 0, diffuser 35 and sidepod 0 give 35.
            car.DamageAeroPct = Math.Max(Math.Max(Math.Max(damage.FrontLeftWingDamagePct, damage.FrontRightWingDamagePct), damage.RearWingDamagePct),
                Math.Max(Math.Max(damage.FloorDamagePct, damage.DiffuserDamagePct), damage.SidePodDamagePct));
            car.DamageEnginePct = damage.EngineDamagePct;
            car.DamageTransmissionPct = damage.GearBoxDamagePct;
        }
    }
}
