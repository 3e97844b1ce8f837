/*
 * Reads the retirement event's one-byte vehicle index, then skips the rest of the union block so
 * the stream stays aligned.
 */
using System;
using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_Retirement
    {
        /* Version 1.06+ (2020: 1.15+)
        uint8 = vehicleIdx -/- 	Vehicle index of the retiring car
        */
        public byte VehicleIdx { get; private set; }

        public void Populate(BinaryReader r, int unionStructSize)
        {
            VehicleIdx = r.ReadByte();

            // Only bytes beyond the first are skipped; for example, a size of 12 skips 11.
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
