/*
 * Reads the class-names packet, made of 60 pairs of class id and 20-byte name, and copies them
 * into a shared class-id-to-name lookup that the timings packet uses to name each car's class.
 */
using System.Collections.Generic;
using System.IO;
using TelemetryInterfaces.PCARS2.Helpers;

namespace TelemetryInterfaces.PCARS2.Packets
{
    public class PCARS2_Packet_sVehicleClassNamesData : PCARS2_PacketBase
    {
        #region Properties

        /// <summary>
        /// These are parallel arrays: entry p of sName is the name for class id sClassIndex[p].
        /// </summary>
        private uint[] sClassIndex = new uint[60];
        private string[] sName = new string[60];

        #endregion

        public void Populate(BinaryReader r)
        {
            if (r.BaseStream.Length != _PACKET_VEHICLE_CLASS_NAMES_DATA_SIZE_)
                throw new System.IO.InvalidDataException(string.Format("PCARS2_Struct_sVehicleClassNamesData(r): Unexpected stream length! {0} != {1}",
                    r.BaseStream.Length, _PACKET_VEHICLE_CLASS_NAMES_DATA_SIZE_));
            PopulateHeader(r);
            if (r.BaseStream.Position != PCARS2_PacketConstants._PACKET_HEADER_SIZE_)
                throw new System.Exception("PCARS2_Struct_sVehicleClassNamesData(r): Unexpected stream position, expected header to have been read!");
            // Each entry is a 4-byte id plus a 20-byte name, so the 60 entries take 1440 bytes
            // after the header.
            for (int p = 0; p < 60; p++)
            {
                sClassIndex[p] = r.ReadUInt32();
                sName[p] = PCARS2_StringHelper.CleanString(r.ReadBytes(20));
            }
            if (r.BaseStream.Position != _PACKET_VEHICLE_CLASS_NAMES_DATA_SIZE_)
                throw new InvalidDataException(string.Format("PCARS2_Struct_sVehicleClassNamesData(r): Unexpected stream position! {0} != {1}",
                    r.BaseStream.Position, _PACKET_VEHICLE_CLASS_NAMES_DATA_SIZE_));
        }

        public void UpdateLookup(Dictionary<uint, string> classInfo)
        {
            for (int i = 0; i < 60; i++)
            {
                // Existing keys are never overwritten, so the first name seen for a class id
                // stays. classInfo must not be null.
                if (i < sClassIndex.Length && !classInfo.ContainsKey(sClassIndex[i]))
                    classInfo.Add(sClassIndex[i], sName[i]);
            }
        }
    }
}
