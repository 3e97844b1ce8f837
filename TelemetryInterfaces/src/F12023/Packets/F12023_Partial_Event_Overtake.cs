using System;
using System.IO;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = Event
    // PacketId    = 3
    // FrameRate   = Once per second
    //
    public class F12023_Partial_Event_Overtake
    {
        //
        // Takes care of the following:
        // struct Overtake
        // {
        //	uint8		overtakingVehicleIdx;			// Vehicle index of the vehicle overtaking
        //	uint8		beingOvertakenVehicleIdx;		// Vehicle index of the vehicle being overtaken
        // };
        //
        // Event details packet
        // The event details packet is different for each type of event.Make sure only the correct type is interpreted.
        //
        // Event Code	        Description
        // “FTLP”	            Fastest Lap
        // “RTMT”	            Retirement
        // “TMPT”	            Team mate in pits
        // “RCWN”	            Race winner
        // “PENA”	            Penalty issued
        // “SPTP”	            Speed trap triggered
        // “STLG”	            Start lights
        // “LGOT”	            Lights out
        // “DTSV”	            Drive through served
        // “SGSV”	            Stop go served
        // “FLBK”	            Flashback
        // “BUTN”	            Button status
        // “RDFL”	            Red Flag
        // “OVTK”	            Overtake
        //
        public byte OvertakingVehicleIdx { get; private set; }
        /// <summary>
        /// Both indices are stored exactly as sent; this class does not check them against any car
        /// count.
        /// </summary>
        public byte BeingOvertakenVehicleIdx { get; private set; }

        /// <summary>
        /// Reads 2 bytes, overtaking car first, then skips the rest of the union. The guard keeps
        /// ReadBytes from getting a negative count, which would throw ArgumentOutOfRangeException.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            OvertakingVehicleIdx = r.ReadByte();		// uint8	overtakingVehicleIdx	Vehicle index of the vehicle overtaking
            BeingOvertakenVehicleIdx = r.ReadByte();    // uint8	beingOvertakenVehicleIdx Vehicle index of the vehicle being overtaken

            // Deal with the right union size lurking...
            if ((unionStructSize - sizeof(byte) - sizeof(byte)) > 0)
            {
                r.ReadBytes(unionStructSize - sizeof(byte) - sizeof(byte));
            }


        }

        private void DebugOutput(String message)
        {
        }
    }
}
