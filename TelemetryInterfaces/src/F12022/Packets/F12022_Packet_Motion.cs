using System;
using System.IO;
using TelemetryEngine.Telemetry;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// Positions and g-forces of every car (packet id 0).
    /// </summary>
    public class F12022_Packet_Motion : F12022_PacketBase
    {
        readonly F12022_Partial_CarMotion[] m_carMotionData = new F12022_Partial_CarMotion[_MAX_CARS_];

        /// <summary>
        /// The extra player-only block after the cars: suspension position, velocity and
        /// acceleration, wheel speed and slip (4 floats each), local velocity, angular velocity and
        /// angular acceleration (3 floats each) and the front wheels angle. Nothing uses it.
        /// </summary>
        const int _PLAYER_EXTRA_DATA_SIZE_ = (5 * 4 + 3 * 3 + 1) * 4;

        public F12022_Packet_Motion()
        {
            for (int i = 0; i < m_carMotionData.Length; i++)
            {
                m_carMotionData[i] = new F12022_Partial_CarMotion();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_MOTION_SIZE_);
            PopulateHeader(r);

            for (int i = 0; i < m_carMotionData.Length; i++)
            {
                m_carMotionData[i].Populate(r);
            }
            r.ReadBytes(_PLAYER_EXTRA_DATA_SIZE_);

            CheckPosition(r, _PACKET_MOTION_SIZE_);
        }

        /// <summary>
        /// Writes the position of every known driver, and the player's g-forces and heading.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            for (int i = 0; i < m_carMotionData.Length; i++)
            {
                if (telemetry.Drivers.TryGetValue(i.ToString(), out Driver driver))
                {
                    driver.X = m_carMotionData[i].X;
                    driver.Z = m_carMotionData[i].Z;
                }
            }

            if (PlayerCarIndex < m_carMotionData.Length)
            {
                var motion = m_carMotionData[PlayerCarIndex];
                telemetry.Car.GForceLat = motion.GForceLateral;
                telemetry.Car.GForceLong = motion.GForceLongitudinal;
                // Heading in degrees from the forward direction: 0 along +Z, 90 along +X.
                telemetry.Car.OrientationDeg = (float)(Math.Atan2(motion.ForwardDirX, motion.ForwardDirZ) * 180 / Math.PI);
            }
        }
    }
}
