/*
 * Consumes an event's union payload without keeping any data, so the reader moves past the whole
 * event block.
 */
using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_Empty
    {
        public void Populate(BinaryReader r, int unionStructSize)
        {
            // A size of zero or less reads nothing.
            if (unionStructSize > 0)
            {
                r.ReadBytes(unionStructSize);
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
