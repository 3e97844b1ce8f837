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
    public class F12023_Partial_Event_Empty
    {
        /// <summary>
        /// For events with no payload: skips the whole union, and reads nothing when
        /// unionStructSize is 0 or negative.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            // Just jump the space: Deal with the right union size lurking...
            if (unionStructSize > 0)
            {
                r.ReadBytes(unionStructSize);
            }
        }

        private void DebugOutput(String message)
        {
        }
    }
}
