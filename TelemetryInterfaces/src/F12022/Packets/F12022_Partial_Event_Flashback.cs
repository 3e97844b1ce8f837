using System;
using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_Flashback  // Version 1.05+ (not in 2020)
    {
        /* Version 1.05+ (not in 2020)
        uint32 = flashbackFrameIdentifier 	Frame identifier flashed back to
        float = 	flashbackSessionTime   Session time flashed back to
        */
        public uint FlashbackFrameIdentifier { get; private set; }
        public float FlashbackSessionTime { get; private set; }

        /// <summary>
        /// The payload is 8 bytes, a 32-bit frame identifier followed by a float session time, and
        /// the remainder of the union is skipped to stay aligned.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            FlashbackFrameIdentifier = r.ReadUInt32();
            FlashbackSessionTime = r.ReadSingle();

            if (unionStructSize - 8 > 0)
            {
                r.ReadBytes(unionStructSize - 8);
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
