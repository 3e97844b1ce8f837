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
    public class F12023_Partial_Event_Flashback
    {
        // In case we need it to check something
        public UInt32 FlashbackFrameIdentifier { get; private set; }
        public float FlashbackSessionTime { get; private set; }

        /// <summary>
        /// Reads 8 bytes, frame identifier then session time, and skips the remaining
        /// unionStructSize − 8 so the reader ends after the union. A size of 8 or less skips
        /// nothing.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            FlashbackFrameIdentifier = r.ReadUInt32();			// uint32	flashbackFrameIdentifier	    Frame identifier flashed back to
            FlashbackSessionTime = r.ReadSingle();              // float	flashbackSessionTime            Session time flashed back to

            // Deal with the right union size lurking...
            if ((unionStructSize - sizeof(UInt32) - sizeof(float)) > 0)
            {
                r.ReadBytes(unionStructSize - sizeof(UInt32) - sizeof(float));
            }
        }

        private void DebugOutput(String message)
        {
        }
    }
}
