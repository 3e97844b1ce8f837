using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// One car's setup block, 49 bytes, with bytes and floats packed back to back.
    /// </summary>
    public class F12022_Partial_CarSetupData
    {
        byte m_frontWing;                // Front wing aero
        byte m_rearWing;                 // Rear wing aero
        byte m_onThrottle;               // Differential adjustment on throttle (percentage)
        byte m_offThrottle;              // Differential adjustment off throttle (percentage)
        float m_frontCamber;               // Front camber angle (suspension geometry)
        float m_rearCamber;                // Rear camber angle (suspension geometry)
        float m_frontToe;                  // Front toe angle (suspension geometry)
        float m_rearToe;                   // Rear toe angle (suspension geometry)
        byte m_frontSuspension;          // Front suspension
        byte m_rearSuspension;           // Rear suspension
        byte m_frontAntiRollBar;         // Front anti-roll bar
        byte m_rearAntiRollBar;          // Rear anti-roll bar
        byte m_frontSuspensionHeight;    // Front ride height
        byte m_rearSuspensionHeight;     // Rear ride height
        byte m_brakePressure;            // Brake pressure (percentage)
        byte m_brakeBias;                // Brake bias (percentage)
        float m_rearLeftTyrePressure;      // Rear left tyre pressure (PSI)
        float m_rearRightTyrePressure;     // Rear right tyre pressure (PSI)
        float m_frontLeftTyrePressure;     // Front left tyre pressure (PSI)
        float m_frontRightTyrePressure;    // Front right tyre pressure (PSI)
        byte m_ballast;                  // Ballast
        float m_fuelLoad;                  // Fuel load

        public byte FrontWing => m_frontWing;
        public byte RearWing => m_rearWing;

        /// <summary>
        /// Each ReadByte or ReadSingle here must match the wire width. Reading a byte field as a
        /// float, or the reverse, shifts every later field and every following car.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_frontWing = r.ReadByte();
            m_rearWing = r.ReadByte();
            m_onThrottle = r.ReadByte();
            m_offThrottle = r.ReadByte();
            m_frontCamber = r.ReadSingle();
            m_rearCamber = r.ReadSingle();
            m_frontToe = r.ReadSingle();
            m_rearToe = r.ReadSingle();
            m_frontSuspension = r.ReadByte();
            m_rearSuspension = r.ReadByte();
            m_frontAntiRollBar = r.ReadByte();
            m_rearAntiRollBar = r.ReadByte();
            m_frontSuspensionHeight = r.ReadByte();
            m_rearSuspensionHeight = r.ReadByte();
            m_brakePressure = r.ReadByte();
            m_brakeBias = r.ReadByte();
            m_rearLeftTyrePressure = r.ReadSingle();
            m_rearRightTyrePressure = r.ReadSingle();
            m_frontLeftTyrePressure = r.ReadSingle();
            m_frontRightTyrePressure = r.ReadSingle();
            m_ballast = r.ReadByte();
            // The fuel load float follows a single byte directly, because the layout has no
            // alignment padding.
            m_fuelLoad = r.ReadSingle();
        }

        void DebugOutput(string message)
        {
        }
    }
}
