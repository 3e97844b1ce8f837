using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// One car's telemetry block, 60 bytes read in wire order with no padding.
    /// </summary>
    public class F12022_Partial_CarTelemetryData
    {
        ushort m_speed;                      // Speed of car in kilometres per hour
        float m_throttle;                     // Amount of throttle applied (0.0 to 1.0)
        float m_steer;                        // Steering (-1.0 (full lock left) to 1.0 (full lock right))
        float m_brake;                        // Amount of brake applied (0.0 to 1.0)
        byte m_clutch;                       // Amount of clutch applied (0 to 100)
        /// <summary>
        /// Signed because reverse is -1. An unsigned read would turn it into 255.
        /// </summary>
        sbyte m_gear;                         // Gear selected (1-8, N=0, R=-1)
        ushort m_engineRPM;                  // Engine RPM
        byte m_drs;                          // 0 = off, 1 = on
        byte m_revLightsPercent;             // Rev lights indicator (percentage)
        ushort m_revLightsBitValue;            // Rev lights (bit 0 = leftmost LED, bit 14 = rightmost LED)
        ushort[] m_brakesTemperature = new ushort[4];          // RL, RR, FL, FR
        byte[] m_tyresSurfaceTemperature = new byte[4];            // RL, RR, FL, FR
        byte[] m_tyresInnerTemperature = new byte[4];              // RL, RR, FL, FR
        ushort m_engineTemperature;           // Engine temperature (degrees celsius)
        float[] m_tyresPressure = new float[4];                  // RL, RR, FL, FR
        byte[] m_surfaceType = new byte[4];                        // Driving surface, see appendices

        // computed
        public ushort SpeedKPH => m_speed;
        /// <summary>
        /// Throttle and brake arrive as 0.0 to 1.0, and steering as -1.0 to 1.0, each scaled to a
        /// percentage. A throttle of 0.75 gives 75, and full left lock gives -100.
        /// </summary>
        public decimal ThrottlePct => ((decimal)m_throttle) * 100;
        public decimal SteeringPct => ((decimal)m_steer) * 100;
        public decimal BrakePct => ((decimal)m_brake) * 100;
        /// <summary>
        /// Clutch is already 0 to 100 on the wire, so it is not scaled.
        /// </summary>
        public decimal ClutchPct => (decimal)m_clutch;
        public sbyte Gear => m_gear;
        public ushort RPM => m_engineRPM;
        public bool DRS => m_drs > 0;
        public byte RevLightsPct => m_revLightsPercent;
        /// <summary>
        /// One bit per rev light, bits 0 to 14. Test a light with (RevLightBits &amp; (1 &lt;&lt;
        /// n)) != 0.
        /// </summary>
        public int RevLightBits => (int)m_revLightsBitValue;

        /// <summary>
        /// All four-wheel arrays use RL, RR, FL, FR order, so front left is index 2.
        /// </summary>
        public ushort BrakeTempC_FL => m_brakesTemperature[2];      // Front Left
        public ushort BrakeTempC_FR => m_brakesTemperature[3];      // Front Right
        public ushort BrakeTempC_RL => m_brakesTemperature[0];      // Rear Left
        public ushort BrakeTempC_RR => m_brakesTemperature[1];      // Rear Right

        public ushort TyreTempSurfaceC_FL => m_tyresSurfaceTemperature[2];      // Front Left
        public ushort TyreTempSurfaceC_FR => m_tyresSurfaceTemperature[3];      // Front Right
        public ushort TyreTempSurfaceC_RL => m_tyresSurfaceTemperature[0];      // Rear Left
        public ushort TyreTempSurfaceC_RR => m_tyresSurfaceTemperature[1];      // Rear Right

        public ushort TyreTempInnerC_FL => m_tyresInnerTemperature[2];      // Front Left
        public ushort TyreTempInnerC_FR => m_tyresInnerTemperature[3];      // Front Right
        public ushort TyreTempInnerC_RL => m_tyresInnerTemperature[0];      // Rear Left
        public ushort TyreTempInnerC_RR => m_tyresInnerTemperature[1];      // Rear Right

        public ushort EngineTempC => m_engineTemperature;

        public float TyrePressurePSI_FL => m_tyresPressure[2];      // Front Left
        public float TyrePressurePSI_FR => m_tyresPressure[3];      // Front Right
        public float TyrePressurePSI_RL => m_tyresPressure[0];      // Rear Left
        public float TyrePressurePSI_RR => m_tyresPressure[1];      // Rear Right

        /// <summary>
        /// The order and widths here define the 60-byte block. A change misaligns every following
        /// car.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_speed = r.ReadUInt16();
            m_throttle = r.ReadSingle();
            m_steer = r.ReadSingle();
            m_brake = r.ReadSingle();
            m_clutch = r.ReadByte();
            m_gear = r.ReadSByte();
            m_engineRPM = r.ReadUInt16();
            m_drs = r.ReadByte();
            m_revLightsPercent = r.ReadByte();
            m_revLightsBitValue = r.ReadUInt16();

            for (int i = 0; i < 4; i++)
            {
                m_brakesTemperature[i] = r.ReadUInt16();
            }

            for (int i = 0; i < 4; i++)
            {
                m_tyresSurfaceTemperature[i] = r.ReadByte();
            }

            for (int i = 0; i < 4; i++)
            {
                m_tyresInnerTemperature[i] = r.ReadByte();
            }

            m_engineTemperature = r.ReadUInt16();

            for (int i = 0; i < 4; i++)
            {
                m_tyresPressure[i] = r.ReadSingle();
            }

            for (int i = 0; i < 4; i++)
            {
                m_surfaceType[i] = r.ReadByte();
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
