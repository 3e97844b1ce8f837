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
    public class F12023_Partial_Event_FastestLap
    {
        public byte VehicleIdx { get; private set; }

        // Lap time is in seconds
        public float LapTime { get; private set; }

        /// <summary>
        /// Reads 5 bytes, a byte then a float with no padding between, then skips the rest. A
        /// unionStructSize of 12 would skip 7.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            VehicleIdx = r.ReadByte();									// uint8	vehicleIdx	    Vehicle index of car achieving fastest lap
            LapTime = r.ReadSingle();                                   // float    lapTime         Lap time is in seconds

            // Jump any union padding
            if ((unionStructSize - sizeof(byte) - sizeof(float)) > 0)
            {
                r.ReadBytes(unionStructSize - sizeof(byte) - sizeof(float));
            }
        }

        private void DebugOutput(String message)
        {
        }
    }
}
