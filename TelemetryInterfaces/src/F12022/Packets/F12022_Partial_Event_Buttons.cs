using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_Buttons
    {
        /* App v1.16+
        For each button, 1 = pressed, 0 = released
        Bit 0: Cross or A
        Bit 1: Triangle or Y
        Bit 2: Circle or B
        Bit 3: Square or X
        Bit 4: D-pad Left
        Bit 5: D-pad Right
        Bit 6: D-pad Up
        Bit 7: D-pad Down
        Bit 8: Options or Menu
        Bit 9: L1 or LB
        Bit 10: R1 or RB
        Bit 11: L2 or LT
        Bit 12: R2 or RT
        Bit 13: Left Stick Click
        Bit 14: Right Stick Click
        */
        public uint ButtonStatus { get; private set; }

        /// <summary>
        /// The payload is a 4-byte bitmask, and the rest of the event union is skipped so the
        /// reader ends at the same place for every event type. ReadBytes throws on a negative
        /// count, which the guard prevents.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            ButtonStatus = r.ReadUInt32();

            if (unionStructSize - 4 > 0)
            {
                r.ReadBytes(unionStructSize - 4);
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
