using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_TeamMateInPits  // F1 2022 Only
    {
        /* F1 2022 Only
        uint8 = vehicleIdx 	Vehicle index of team mate
        */
        public byte VehicleIdx { get; private set; }

        /// <summary>
        /// Reads the one-byte team mate index, then skips the rest of the union for alignment.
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
