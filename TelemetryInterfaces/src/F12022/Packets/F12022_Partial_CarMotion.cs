using System.IO;
namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// One car's motion block, 60 bytes: six floats, six 16-bit directions, then six floats.
    /// </summary>
    public class F12022_Partial_CarMotion
    {
        float m_worldPositionX;           // World space X position
        float m_worldPositionY;           // World space Y position
        float m_worldPositionZ;           // World space Z position
        float m_worldVelocityX;           // Velocity in world space X
        float m_worldVelocityY;           // Velocity in world space Y
        float m_worldVelocityZ;           // Velocity in world space Z
        /// <summary>
        /// The direction components arrive as signed 16-bit integers scaled so that 32767 stands
        /// for 1.0.
        /// </summary>
        short m_worldForwardDirX_PACKED;          // World space forward X direction (normalised)
        short m_worldForwardDirY_PACKED;          // World space forward Y direction (normalised)
        short m_worldForwardDirZ_PACKED;          // World space forward Z direction (normalised)
        short m_worldRightDirX_PACKED;            // World space right X direction (normalised)
        short m_worldRightDirY_PACKED;            // World space right Y direction (normalised)
        short m_worldRightDirZ_PACKED;            // World space right Z direction (normalised)
        float m_gForceLateral;           // Lateral G-Force component
        float m_gForceLongitudinal;      // Longitudinal G-Force component
        float m_gForceVertical;          // Vertical G-Force component
        float m_yaw;                     // Yaw angle in radians
        float m_pitch;                   // Pitch angle in radians
        float m_roll;                    // Roll angle in radians

        public float X => m_worldPositionX;
        public float Z => m_worldPositionZ;
        /// <summary>
        /// The value is unpacked to roughly -1..1. For example, 16384 gives about 0.5, and -32768
        /// gives about -1.00003.
        /// </summary>
        public float ForwardDirX => m_worldForwardDirX_PACKED / 32767.0f;
        public float ForwardDirZ => m_worldForwardDirZ_PACKED / 32767.0f;
        public float GForceLateral => m_gForceLateral;
        public float GForceLongitudinal => m_gForceLongitudinal;

        /// <summary>
        /// Fields are read strictly in wire order. Skipping or reordering one misaligns every
        /// following car in the packet.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_worldPositionX = r.ReadSingle();
            m_worldPositionY = r.ReadSingle();
            m_worldPositionZ = r.ReadSingle();
            m_worldVelocityX = r.ReadSingle();
            m_worldVelocityY = r.ReadSingle();
            m_worldVelocityZ = r.ReadSingle();
            m_worldForwardDirX_PACKED = r.ReadInt16();
            m_worldForwardDirY_PACKED = r.ReadInt16();
            m_worldForwardDirZ_PACKED = r.ReadInt16();
            m_worldRightDirX_PACKED = r.ReadInt16();
            m_worldRightDirY_PACKED = r.ReadInt16();
            m_worldRightDirZ_PACKED = r.ReadInt16();
            m_gForceLateral = r.ReadSingle();
            m_gForceLongitudinal = r.ReadSingle();
            m_gForceVertical = r.ReadSingle();
            m_yaw = r.ReadSingle();
            m_pitch = r.ReadSingle();
            m_roll = r.ReadSingle();
        }

        void DebugOutput(string message)
        {
        }
    }
}
