using System.IO;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_Event_SpeedTrap  // F1 2022 Only
    {
        /* F1 2022 Only
        uint8 = vehicleIdx 	Vehicle index of the vehicle triggering speed trap
        float = speed 		Top speed achieved in kilometres per hour
        uint8 = 	isOverallFastestInSession 	Overall fastest speed in session = 1, otherwise 0
        uint8 = 	isDriverFastestInSession 	Fastest speed for driver in session = 1, otherwise 0
        uint8 = 	fastestVehicleIdxInSession 	Vehicle index of the vehicle that is the fastest in this session
        float = 	fastestSpeedInSession 	Speed of the vehicle that is the fastest in this session
        */
        public byte VehicleIdx { get; private set; }
        public float SpeedKPH { get; private set; }
        public byte IsOverallFastestInSession { get; private set; }
        public byte IsDriverFastestInSession { get; private set; }
        public byte FastestVehicleIdxInSession { get; private set; }
        public float FastestSpeedInSessionKPH { get; private set; }

        /// <summary>
        /// The payload is 12 bytes: byte, float, three bytes and float. The two fastest-in-session
        /// fields stay raw bytes, 1 for yes and 0 for no, and the rest of the union is skipped.
        /// </summary>
        public void Populate(BinaryReader r, int unionStructSize)
        {
            VehicleIdx = r.ReadByte();
            SpeedKPH = r.ReadSingle();
            IsOverallFastestInSession = r.ReadByte();
            IsDriverFastestInSession = r.ReadByte();
            FastestVehicleIdxInSession = r.ReadByte();
            FastestSpeedInSessionKPH = r.ReadSingle();

            if (unionStructSize - 12 > 0)
            {
                r.ReadBytes(unionStructSize - 12);
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
