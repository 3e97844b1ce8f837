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
    public class F12023_Partial_Event_Buttons
    {
        public uint ButtonStatus { get; private set; }

        /// <summary>
        /// Reads 4 bytes, then skips the remaining unionStructSize − 4 bytes of the union. A size
        /// of 12 skips 8; a size of 4 or less skips nothing.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            ButtonStatus = r.ReadUInt32();      // Bit field of currently pressed buttons

            // Deal with the right union size lurking...
            if ((unionStructSize - sizeof(uint)) > 0)
            {
                r.ReadBytes(unionStructSize - sizeof(uint));
            }
        }

        private void DebugOutput(String message)
        {
        }
    }
}
