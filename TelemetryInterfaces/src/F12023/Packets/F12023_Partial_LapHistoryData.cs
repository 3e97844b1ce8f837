using SelroLix.Shared;
using System;
using System.IO;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = LapHistory
    // PacketId    = 11
    // FrameRate   = Once per record update
    //
    public class F12023_Partial_LapHistoryData
    {
        private UInt32 m_lapTimeInMS;					// uint32	lapTimeInMS	            Lap time in milliseconds
        private UInt16 m_sector1TimeInMS;				// uint16	sector1TimeInMS	        Sector 1 time in milliseconds
        private byte m_sector1TimeMinutes;				// uint8	sector1TimeMinutes	    Sector 1 whole minute part
        private UInt16 m_sector2TimeInMS;				// uint16	sector2TimeInMS	        Sector 2 time in milliseconds
        private byte m_sector2TimeMinutes;				// uint8	sector2TimeMinutes	    Sector 2 whole minute part
        private UInt16 m_sector3TimeInMS;				// uint16	sector3TimeInMS	        Sector 3 time in milliseconds
        private byte m_sector3TimeMinutes;				// uint8	sector3TimeMinutes	    Sector 3 whole minute part
        /// <summary>
        /// Invalid tests only bit 0x01; the sector bits are kept raw. Flags 0x0E, with all sector
        /// bits set but the lap bit clear, still read as Invalid.
        /// </summary>
        private byte m_lapValidBitFlags;				// uint8	lapValidBitFlags	    0x01 bit set-lap valid,      0x02 bit set-sector 1 valid
                                                        //                                  0x04 bit set-sector 2 valid, 0x08 bit set-sector 3 valid

        //
        // For interpretation
        //
        public decimal LapTime { get { return (decimal)m_lapTimeInMS * 0.001M; } }
        /// <summary>
        /// Minutes × 60 plus milliseconds ÷ 1000, so 0 minutes and 28500 ms give 28.5 s.
        /// </summary>
        public decimal Sector1Time { get { return (60.0M * (decimal)m_sector1TimeMinutes) + ((decimal)m_sector1TimeInMS * 0.001M); } }
        public decimal Sector2Time { get { return (60.0M * (decimal)m_sector2TimeMinutes) + ((decimal)m_sector2TimeInMS * 0.001M); } }
        public decimal Sector3Time { get { return (60.0M * (decimal)m_sector3TimeMinutes) + ((decimal)m_sector3TimeInMS * 0.001M); } }

        // Inverted flag [Release 1-1-0]
        //
        public bool Invalid { get { return (m_lapValidBitFlags & 0x1) == 0; } }

        /// <summary>
        /// Consumes exactly 14 bytes per lap record: 4 + 3 × (2 + 1) + 1.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_lapTimeInMS = r.ReadUInt32();				    // uint32	lapTimeInMS	            Lap time in milliseconds
            m_sector1TimeInMS = r.ReadUInt16();			    // uint16	sector1TimeInMS	        Sector 1 time in milliseconds
            m_sector1TimeMinutes = r.ReadByte();			// uint8	sector1TimeMinutes	    Sector 1 whole minute part
            m_sector2TimeInMS = r.ReadUInt16();			    // uint16	sector2TimeInMS	        Sector 2 time in milliseconds
            m_sector2TimeMinutes = r.ReadByte();			// uint8	sector2TimeMinutes	    Sector 2 whole minute part
            m_sector3TimeInMS = r.ReadUInt16();			    // uint16	sector3TimeInMS	        Sector 3 time in milliseconds
            m_sector3TimeMinutes = r.ReadByte();			// uint8	sector3TimeMinutes	    Sector 3 whole minute part
            m_lapValidBitFlags = r.ReadByte();			    // uint8	lapValidBitFlags	    0x01 bit set-lap valid,      0x02 bit set-sector 1 valid
                                                            //                                  0x04 bit set-sector 2 valid, 0x08 bit set-sector 3 valid
        }

        private void DebugOutput(String message)
        {
        }
    }
}
