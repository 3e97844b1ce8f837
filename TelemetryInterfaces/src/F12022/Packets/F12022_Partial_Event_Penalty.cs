using System.IO;
using TelemetryInterfaces.F12022.Enums;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_Penalty  // F1 2022 Only
    {
        /* F1 2022 Only
        byte = 	penaltyType 	Penalty type – see Appendices
        byte = infringementType 	Infringement type – see Appendices
        byte = vehicleIdx 	Vehicle index of the car the penalty is applied to
        byte = otherVehicleIdx 	Vehicle index of the other car involved
        byte = time 	Time gained, or time spent doing action in seconds
        byte = 	lapNum 	Lap the penalty occurred on
        byte = placesGained 	Number of places gained by this
        */
        public byte PenaltyType { get; private set; }
        public byte InfringementType { get; private set; }
        public byte VehicleIdx { get; private set; }
        byte otherVehicleIdx;
        byte time;
        byte lapNum;
        byte placesGained;

        public string PenaltyDescription { get; private set; }
        public string InfringementDescription { get; private set; }

        /// <summary>
        /// The payload is seven single bytes read in wire order. All of them are read so the
        /// remainder skip stays correct. The descriptions are resolved here, once per event, from
        /// the raw penalty and infringement codes.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            PenaltyType = r.ReadByte();
            InfringementType = r.ReadByte();
            VehicleIdx = r.ReadByte();
            otherVehicleIdx = r.ReadByte();
            time = r.ReadByte();
            lapNum = r.ReadByte();
            placesGained = r.ReadByte();

            PenaltyDescription = F12022_Constants.GetPenaltyName(PenaltyType);
            InfringementDescription = F12022_Constants.GetInfringementName(InfringementType);

            if (unionStructSize - 7 > 0)
            {
                r.ReadBytes(unionStructSize - 7);
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
