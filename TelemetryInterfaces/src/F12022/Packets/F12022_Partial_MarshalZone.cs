/*
 * Reads one marshal zone's 5-byte entry, a float start and a signed flag byte, into private
 * fields.
 */
using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_MarshalZone
    {
        private float m_zoneStart;
        private sbyte m_zoneFlag;
        
        public void Populate(BinaryReader r)
        {
            m_zoneStart = r.ReadSingle();
            m_zoneFlag = r.ReadSByte();
        }
        
        private void DebugOutput(string message)
        {
        }
    }
}
