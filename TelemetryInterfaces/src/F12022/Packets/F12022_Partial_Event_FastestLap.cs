using System;
using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_FastestLap
    {
        /* Version 1.03+ (not in 2020)
        uint8 = vehicleIdx = Vehicle index of the vehicle that is the new fastest 
        float = lapTime 	The lap time is in seconds
        */
        public byte VehicleIdx { get; private set; }
        public float LapTime { get; private set; }

        /// <summary>
        /// The payload is 5 bytes, a byte index followed by a float lap time in seconds, and the
        /// remainder of the union is skipped.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            VehicleIdx = r.ReadByte();
            LapTime = r.ReadSingle();

            if (unionStructSize - 5 > 0)
            {
                r.ReadBytes(unionStructSize - 5);
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
