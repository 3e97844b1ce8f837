using System;
using System.IO;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = Event
    // PacketId    = 3
    // FrameRate   = Once per second
    //
    public class F12023_Partial_Event_SpeedTrap
    {
        // 2023 NEW
        // Indicated the new fastest speed
        // struct SpeedTrap
        // {
        //     uint8  vehicleIdx; // Vehicle index of the vehicle triggering speed trap
        //     float  speed;      // Top speed achieved in kilometres per hour
        //     uint8  overallFastestInSession; // Overall fastest speed in session = 1, otherwise 0
        //     uint8  driverFastestInSession; // Fastest speed for driver in session = 1, otherwise 0
        //     uint8  fastestVehicleIdxInSession; // Vehicle index of the vehicle that is the fastest in this session
        //     float  fastestSpeedInSession; // Speed of the vehicle that is the fastest
        //                                      // in this session
        // };
        public byte VehicleIdx { get; private set; }
        public float SpeedKPH { get; private set; }
        /// <summary>
        /// Raw 1-or-0 bytes as sent, not converted to bool.
        /// </summary>
        public byte IsOverallFastestInSession { get; private set; }
        public byte IsDriverFastestInSession { get; private set; }
        public byte FastestVehicleIdxInSession { get; private set; }
        /// <summary>
        /// Describes the session's fastest car, which may differ from VehicleIdx.
        /// </summary>
        public float FastestSpeedInSessionKPH { get; private set; }

        /// <summary>
        /// count adds the six reads: 1 + 4 + 1 + 1 + 1 + 4 = 12 bytes, packed with no padding. It
        /// must track the reads, or the skip over- or under-reads the union.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            VehicleIdx = r.ReadByte();                      // uint8        vehicleIdx                      Vehicle index of the vehicle triggering speed trap
            SpeedKPH = r.ReadSingle();                      // float        speed                           Top speed achieved in kilometres per hour
            IsOverallFastestInSession = r.ReadByte();       // uint8        overallFastestInSession         Overall fastest speed in session = 1, otherwise 0
            IsDriverFastestInSession = r.ReadByte();        // uint8        driverFastestInSession          Fastest speed for driver in session = 1, otherwise 0
            FastestVehicleIdxInSession = r.ReadByte();      // uint8        fastestVehicleIdxInSession      Vehicle index of the vehicle that is the fastest in this session
            FastestSpeedInSessionKPH = r.ReadSingle();      // float        fastestSpeedInSession           Speed of the vehicle that is the fastest in this session

            // Jump rest of struct space
            int count = sizeof(byte) + sizeof(float) + sizeof(byte) + sizeof(byte) + sizeof(byte) + sizeof(float);
            // Deal with the right union size lurking...
            if ((unionStructSize - count) > 0)
            {
                r.ReadBytes(unionStructSize - count);
            }
        }

        private void DebugOutput(String message)
        {
        }
    }
}
