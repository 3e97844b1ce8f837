/*
 * Reads the start-lights event's one-byte light count, then skips the remaining union bytes so the
 * reader ends past the event.
 */
using System;
using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_StartLights
    {
        /* Version 1.04+ (not in 2020)
        uint8 = 	numLights 	Number of lights showing 
        */
        public byte NumLights { get; private set; }

        public void Populate(BinaryReader r, int unionStructSize)
        {
            NumLights = r.ReadByte();
			
            // A size of 1 or less skips nothing; a size of 12 skips 11.
            if (unionStructSize - 1 > 0)
            {
                r.ReadBytes(unionStructSize - 1);
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
