/*
 * Holds one historical lap's times and validity, read from an 11-byte entry by Populate. The
 * properties turn the millisecond counts into decimal seconds, e.g. 31250 ms gives 31.25.
 */
using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_LapHistoryData
    {
        private uint m_lapTimeInMS;
        private ushort m_sector1TimeInMS;
        private ushort m_sector2TimeInMS;
        private ushort m_sector3TimeInMS;
        private byte m_lapValidBitFlags;

        public decimal LapTime
        {
            get { return (decimal) m_lapTimeInMS * 0.001M; }
        }

        public decimal Sector1Time
        {
            get { return (decimal) m_sector1TimeInMS * 0.001M; }
        }

        public decimal Sector2Time
        {
            get { return (decimal) m_sector2TimeInMS * 0.001M; }
        }

        public decimal Sector3Time
        {
            get { return (decimal) m_sector3TimeInMS * 0.001M; }
        }

        /// <summary>
        /// Only bit 0 matters, and a clear bit means invalid, so flags 0x0E give true and 0x0F give
        /// false. The other bits are ignored.
        /// </summary>
        public bool Invalid
        {
            get { return (m_lapValidBitFlags & 0b0000_0001) == 0; }
        }

        public void Populate(BinaryReader r)
        {
            m_lapTimeInMS = r.ReadUInt32();
            m_sector1TimeInMS = r.ReadUInt16();
            m_sector2TimeInMS = r.ReadUInt16();
            m_sector3TimeInMS = r.ReadUInt16();
            m_lapValidBitFlags = r.ReadByte();
        }

        private void DebugOutput(string message)
        {
        }
    }
}
