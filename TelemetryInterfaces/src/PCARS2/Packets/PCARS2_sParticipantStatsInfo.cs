/*
 * Decodes one 32-byte participant stats record: best and last lap and sector times, read as floats
 * and converted to decimal, plus an online rating and a multiplayer index. Its DriverID follows
 * the same rule as the timing record, so both packets map a participant to the same Driver.
 */
using System.IO;

namespace TelemetryInterfaces.PCARS2.Packets
{
    public class PCARS2_sParticipantStatsInfo
    {
        private ushort sMPParticipantIndex;

        /// <summary>
        /// assigned by the telemetry engine, to assist in identifying a driver slot within one PCARS2_Packet_sTimeStatsData packet (cannot be determined directly from the packet payload)
        /// </summary>
        private byte _participantArrayIndex;

        /// <summary>
        /// Setters are private, so values change only through Populate.
        /// </summary>
        public decimal FastestLapTime { get; private set; }

        public decimal LastLapTime { get; private set; }

        public decimal LastSectorTime { get; private set; }

        public decimal FastestSector1Time { get; private set; }

        public decimal FastestSector2Time { get; private set; }

        public decimal FastestSector3Time { get; private set; }

        public uint ParticipantOnlineRep { get; private set; }

        public string DriverID
        {
            get
            {
                // A multiplayer index of 0 falls back to the array index passed to Populate.
                if (sMPParticipantIndex <= 0)
                    return _participantArrayIndex.ToString();
                return sMPParticipantIndex.ToString();
            }
        }

        public void Populate(BinaryReader r, byte participantArrayIndex)
        {
            long offset = r.BaseStream.Position;
            this._participantArrayIndex = participantArrayIndex; // see comment for _participantArrayIndex
            this.FastestLapTime = (decimal)r.ReadSingle();
            this.LastLapTime = (decimal)r.ReadSingle();
            this.LastSectorTime = (decimal)r.ReadSingle();
            this.FastestSector1Time = (decimal)r.ReadSingle();
            this.FastestSector2Time = (decimal)r.ReadSingle();
            this.FastestSector3Time = (decimal)r.ReadSingle();
            this.ParticipantOnlineRep = r.ReadUInt32();
            this.sMPParticipantIndex = r.ReadUInt16();
            // Two padding bytes bring the record to 32 bytes, and skipping them keeps the next
            // record aligned.
            r.ReadUInt16(); //padding
            if (r.BaseStream.Position - offset != 32)
                throw new System.Exception("PCARS2_Struct_sParticipantStatsInfo(r): Unexpected stream position!");
        }
    }
}
