using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_DriveThroughServed  // F1 2022 Only
    {
        /* F1 2022 Only
        byte = vehicleIdx 	Vehicle index of the vehicle serving drive through
        */
        public byte VehicleIdx { get; private set; }

        /// <summary>
        /// Reads the one-byte vehicle index, then skips the rest of the union so the stream stays
        /// aligned.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            VehicleIdx = r.ReadByte();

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
