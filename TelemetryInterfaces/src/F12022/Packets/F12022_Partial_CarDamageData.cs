/*
 * Reads one car's damage block and exposes it as per-corner and per-part values. The order on the
 * wire must be matched exactly: four tyre-wear floats, four tyre-damage bytes, four brake-damage
 * bytes, then eighteen single bytes, 42 bytes in all. Corner arrays arrive as rear-left,
 * rear-right, front-left, front-right, so each front-left property reads index 2 and each
 * rear-left property reads index 0.
 */
using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_CarDamageData
    {
        /// <summary>
        /// Wear arrives as 4-byte floats, while the tyre and brake damage arrays hold one byte per
        /// corner.
        /// </summary>
        float[] m_tyresWear = new float[4];          // RL, RR, FL, FR - wear %
        byte[] m_tyresDamage = new byte[4];         // RL, RR, FL, FR
        byte[] m_brakesDamage = new byte[4];         // RL, RR, FL, FR

        byte m_frontLeftWingDamage;                 // Front left wing    - damage %
        byte m_frontRightWingDamage;                // Front right wing   - damage %
        byte m_rearWingDamage;                      // Rear wing          - damage %
        byte m_floorDamage;                         // Floor              - damage %
        byte m_diffuserDamage;                      // Diffuser           - damage %
        byte m_sidepodDamage;                       // Sidepod            - damage %
        byte m_drsFault;                            // DRS fault          - 0 = OK, 1 = fault
        byte m_ersFault;                            // ERS fault          - 0 = OK, 1 = fault
        byte m_gearBoxDamage;                       // Gear box           - damage %
        byte m_engineDamage;                        // Engine             - damage %
        byte m_engineMGUHWear;                      // Engine wear MGU-H  - wear %
        byte m_engineESWear;                        // Engine wear ES     - wear %
        byte m_engineCEWear;                        // Engine wear CE     - wear %
        byte m_engineICEWear;                       // Engine wear ICE    - wear %
        byte m_engineMGUKWear;                      // Engine wear MGU-K  - wear %
        byte m_engineTCWear;                        // Engine wear TC     - wear %
        byte m_engineBlown;                         // Engine blown       - 0 = OK, 1 = fault
        byte m_engineSeized;                        // Engine seized      - 0 = OK, 1 = fault

        /// <summary>
        /// The cast to byte drops the fraction, so a wear of 37.9 reports 37.
        /// </summary>
        public byte TyreWearPctFL => (byte)m_tyresWear[2];
        public byte TyreWearPctFR => (byte)m_tyresWear[3];
        public byte TyreWearPctRL => (byte)m_tyresWear[0];
        public byte TyreWearPctRR => (byte)m_tyresWear[1];

        public byte TyreDamagePctFL => m_tyresDamage[2];
        public byte TyreDamagePctFR => m_tyresDamage[3];
        public byte TyreDamagePctRL => m_tyresDamage[0];
        public byte TyreDamagePctRR => m_tyresDamage[1];

        public byte BrakeDamagePctFL => m_brakesDamage[2];
        public byte BrakeDamagePctFR => m_brakesDamage[3];
        public byte BrakeDamagePctRL => m_brakesDamage[0];
        public byte BrakeDamagePctRR => m_brakesDamage[1];

        /// <summary>
        /// These pass through as read, with no range check, so a value above 100 is reported
        /// unchanged.
        /// </summary>
        public byte FrontLeftWingDamagePct => m_frontLeftWingDamage;
        public byte FrontRightWingDamagePct => m_frontRightWingDamage;

        public byte RearWingDamagePct => m_rearWingDamage;
        public byte EngineDamagePct => m_engineDamage;
        public byte GearBoxDamagePct => m_gearBoxDamage;

        public byte FloorDamagePct => m_floorDamage;
        public byte DiffuserDamagePct => m_diffuserDamage;
        public byte SidePodDamagePct => m_sidepodDamage;

        public byte EngineMGUHWear => m_engineMGUHWear;
        public byte EngineMGUKWear => m_engineMGUKWear;
        public byte EngineESWear => m_engineESWear;
        public byte EngineCEWear => m_engineCEWear;
        public byte EngineICEWear => m_engineICEWear;
        public byte EngineTCWear => m_engineTCWear;

        /// <summary>
        /// Reads the fields in declaration order. Changing the order or the type of any field
        /// shifts every value read after it.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            // Each of the three loops reads the corners in the order RL, RR, FL, FR. Tyre wear
            // takes 4 bytes per corner, and damage and brakes take 1 byte each, 24 bytes in total.
            for (int i = 0; i < 4; i++)
            {
                m_tyresWear[i] = r.ReadSingle();
            }

            for (int i = 0; i < 4; i++)
            {
                m_tyresDamage[i] = r.ReadByte();
            }

            for (int i = 0; i < 4; i++)
            {
                m_brakesDamage[i] = r.ReadByte();
            }

            // Eighteen one-byte fields follow in this fixed order. Damage percentages, fault flags
            // and wear values each take exactly one byte.
            m_frontLeftWingDamage = r.ReadByte();
            m_frontRightWingDamage = r.ReadByte();
            m_rearWingDamage = r.ReadByte();
            m_floorDamage = r.ReadByte();
            m_diffuserDamage = r.ReadByte();
            m_sidepodDamage = r.ReadByte();
            m_drsFault = r.ReadByte();
            m_ersFault = r.ReadByte();
            m_gearBoxDamage = r.ReadByte();
            m_engineDamage = r.ReadByte();
            m_engineMGUHWear = r.ReadByte();
            m_engineESWear = r.ReadByte();
            m_engineCEWear = r.ReadByte();
            m_engineICEWear = r.ReadByte();
            m_engineMGUKWear = r.ReadByte();
            m_engineTCWear = r.ReadByte();
            m_engineBlown = r.ReadByte();
            m_engineSeized = r.ReadByte();
        }

        void DebugOutput(string message)
        {
        }
    }
}
