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
    public class F12023_Partial_Event_StopGoServed
    {
        public byte VehicleIdx { get; private set; }

        /// <summary>
        /// Reads the 1-byte vehicle index, then skips the rest of the union so the next read starts
        /// after it.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            VehicleIdx = r.ReadByte();

            // Deal with the right union size lurking...
            if ((unionStructSize - sizeof(byte)) > 0)
            {
                r.ReadBytes(unionStructSize - sizeof(byte));
            }
        }

        private void DebugOutput(String message)
        {
        }
    }
}
