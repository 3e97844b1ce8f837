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
    public class F12023_Partial_Event_Retirement
    {
        public byte VehicleIdx { get; private set; }

        /// <summary>
        /// Reads one byte, then skips the rest of the union so the reader ends after it.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            VehicleIdx = r.ReadByte();

            // Jump the rest...
            // Deal with the right union size lurking...
            if ((unionStructSize - sizeof(byte))> 0)
            {
                r.ReadBytes(unionStructSize - sizeof(byte));
            }
        }

        private void DebugOutput(String message)
        {
        }
    }
}
