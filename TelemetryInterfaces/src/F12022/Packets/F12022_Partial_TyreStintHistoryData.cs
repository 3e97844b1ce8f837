/*
 * Reads one 3-byte tyre stint entry: the lap the stint ended on, the actual compound and the
 * visual compound. The end lap and the visual compound are exposed as raw bytes.
 */
using System.IO;
using TelemetryInterfaces.F12022.Enums;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_TyreStintHistoryData
    {
        private byte m_endLap;
        private byte m_tyreActualCompound;
        private byte m_tyreVisualCompound;

        public byte EndLap
        {
            get{ return m_endLap;}
        }

        public byte VisualTyreCompound
        {
            get{ return m_tyreVisualCompound;}
        }
        
        public void Populate(BinaryReader r)
        {
            m_endLap = r.ReadByte();
            m_tyreActualCompound = r.ReadByte();
            m_tyreVisualCompound = r.ReadByte();
        }
        
        private void DebugOutput(string message)
        {
        }

    }
}
