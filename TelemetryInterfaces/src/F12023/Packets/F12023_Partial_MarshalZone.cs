using System;
using System.IO;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = Session
    // PacketId    = 1
    // FrameRate   = 2 / second
    //
    // For marshall zones
    //
    public class F12023_Partial_MarshalZone
    {
        /// <summary>
        /// Fraction of the lap: 0.25 means the zone starts a quarter of the way round.
        /// </summary>
        private float m_zoneStart;                      // float	zoneStart	        Fraction (0..1) of way through the lap the marshal zone starts
        private SByte m_zoneFlag;                       // int8	zoneFlag		    -1 = invalid/unknown, 0 = none, 1 = green, 2 = blue, 3 = yellow, 4 = red

        //
        //
        public void Populate(BinaryReader r)
        {
            // Each zone is 5 bytes: a float, then a signed byte read so -1 stays -1.
            m_zoneStart = r.ReadSingle();				// float	zoneStart	        Fraction (0..1) of way through the lap the marshal zone starts
            m_zoneFlag = r.ReadSByte();					// int8	zoneFlag		    -1 = invalid/unknown, 0 = none, 1 = green, 2 = blue, 3 = yellow, 4 = red
        }

        private void DebugOutput(String message)
        {
        }
    }
}
