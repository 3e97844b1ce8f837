using System;
using System.IO;
using TelemetryInterfaces.F12023.Enums;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = Event
    // PacketId    = 3
    // FrameRate   = Once per second
    //
    public class F12023_Partial_Event_Penalty
    {
        // 2023 NEW
        // uint8    penaltyType;     // Penalty type – see Appendices
        // uint8    infringementType;// Infringement type – see Appendices
        // uint8    vehicleIdx;      // Vehicle index of the car the penalty is applied to
        // uint8    otherVehicleIdx; // Vehicle index of the other car involved
        // uint8    time;            // Time gained, or time spent doing action in seconds
        // uint8    lapNum;          // Lap the penalty occurred on
        // uint8    placesGained;    // Number of places gained by this
        //
        public byte PenaltyType { get; private set; }
        public byte InfringementType { get; private set; }
        public byte VehicleIdx { get; private set; }
        byte otherVehicleIdx;
        byte time;
        byte lapNum;
        byte placesGained;

        // For the normal UDP description...
        public string PenaltyDescription { get; private set; }
        public string InfringementDescription { get; private set; }

        /// <summary>
        /// Reads seven single-byte fields in wire order, resolves the two descriptions, then skips
        /// the remaining unionStructSize − 7 bytes.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            PenaltyType = r.ReadByte();					// uint8	penaltyType         Penalty type – see Appendices
            InfringementType = r.ReadByte();			// uint8	infringementType    Infringement type – see Appendices
            VehicleIdx = r.ReadByte();					// uint8	vehicleIdx	        Vehicle index of the car the penalty is applied to
            otherVehicleIdx = r.ReadByte();				// uint8	otherVehicleIdx	    Vehicle index of the other car involved
            // A byte, so at most 255 seconds.
            time = r.ReadByte();						// uint8	time	            Time gained, or time spent doing action in seconds
            lapNum = r.ReadByte();						// uint8	lapNum	            Lap the penalty occurred on
            placesGained = r.ReadByte();				// uint8	placesGained	    Number of places gained by this

            // Lookups...
            PenaltyDescription = F12023_Constants.GetPenaltyName(PenaltyType);
            // Descriptions are derived once from the codes just read, so they always match
            // PenaltyType and InfringementType.
            InfringementDescription = F12023_Constants.GetInfringementName(InfringementType);

            // Deal with the right union size lurking...
            if ((unionStructSize - 7 * sizeof(byte)) > 0)
            {
                // The 7 here must equal the number of ReadByte calls above, or the skip leaves the
                // reader mis-positioned.
                r.ReadBytes(unionStructSize - 7 * sizeof(byte));
            }
        }

        private void DebugOutput(String message)
        {
        }
    }
}
