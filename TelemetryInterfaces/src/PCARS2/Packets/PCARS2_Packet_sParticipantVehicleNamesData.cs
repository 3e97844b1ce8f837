using System.Collections.Generic;
using System.IO;
using TelemetryInterfaces.PCARS2.Helpers;

namespace TelemetryInterfaces.PCARS2.Packets
{
    /// <summary>
    /// Vehicle names packet: 16 entries of a 2-byte vehicle index, a 4-byte class index, a 64-byte
    /// name and 2 padding bytes, 1152 bytes after the 12-byte header.
    /// </summary>
    public class PCARS2_Packet_sParticipantVehicleNamesData : PCARS2_PacketBase
    {
        private PCARS2_sVehicleInfo[] sVehicles = new PCARS2_sVehicleInfo[16];

        public void Populate(BinaryReader r)
        {
            if (r.BaseStream.Length != _PACKET_VEHICLE_NAMES_DATA_SIZE_)
                throw new InvalidDataException(string.Format("PCARS2_Struct_sParticipantVehicleNamesData(r): Unexpected stream length! {0} != {1}",
                    r.BaseStream.Length, _PACKET_VEHICLE_NAMES_DATA_SIZE_));
            PopulateHeader(r);
            for (int p = 0; p < 16; p++)
            {
                ushort sIndex = r.ReadUInt16();
                uint sClass = r.ReadUInt32();
                string sName = PCARS2_StringHelper.CleanString(r.ReadBytes(64));
                r.ReadUInt16(); //padding
                sVehicles[p] = new PCARS2_sVehicleInfo(sIndex, sClass, sName);
            }
            if (r.BaseStream.Position != _PACKET_VEHICLE_NAMES_DATA_SIZE_)
                throw new InvalidDataException(string.Format("PCARS2_Struct_sParticipantVehicleNamesData(r): Unexpected stream position! {0} != {1}",
                    r.BaseStream.Position, _PACKET_VEHICLE_NAMES_DATA_SIZE_));
        }

        /// <summary>
        /// Adds or replaces each named entry by its vehicle index, the key of the timings packet's
        /// CarID. Unused entries of the last part are all zeros and are skipped.
        /// </summary>
        public void UpdateLookup(Dictionary<ushort, PCARS2_sVehicleInfo> vehicleInfo)
        {
            foreach (PCARS2_sVehicleInfo vehicle in sVehicles)
            {
                if (!string.IsNullOrEmpty(vehicle.Name))
                    vehicleInfo[vehicle.Index] = vehicle;
            }
        }
    }
}
