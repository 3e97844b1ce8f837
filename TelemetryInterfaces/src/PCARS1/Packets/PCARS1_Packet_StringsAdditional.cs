using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.PCARS1.Helpers;

namespace TelemetryInterfaces.PCARS1.Packets
{
    public class PCARS1_Packet_StringsAdditional : PCARS1_PacketBase
    {
        public int ParticipantsOffset;
        public PCARS1_ParticipantNameHelper[] Participants = new PCARS1_ParticipantNameHelper[16];

        public void Populate(BinaryReader r)
        {
            // The packet must be exactly 1028 bytes: header, one offset byte and 16 names of 64
            // bytes (1024), which leaves 3 bytes for the header.
            if (r.BaseStream.Length != _PACKET_STRINGSADDITIONAL_SIZE_)
                throw new InvalidDataException(
                    $"PCARS1_Packet_StringsAdditional(r): Unexpected stream length! {r.BaseStream.Length} != {_PACKET_STRINGSADDITIONAL_SIZE_}");

            PopulateHeader(r);
            ParticipantsOffset = r.ReadByte();
            for (var i = 0; i < 16; i++)
            {
                // The offset places this block in the full list. With offset 16, slot 0 is
                // participant 16 and defaults to "Driver 17".
                var index = ParticipantsOffset + i;
                Participants[i] = new PCARS1_ParticipantNameHelper(index, PCARS1_StringHelper.CleanString(r.ReadBytes(64), $"Driver {index + 1}", false));
            }

            if (r.BaseStream.Position != _PACKET_STRINGSADDITIONAL_SIZE_)
                throw new InvalidDataException(
                    $"PCARS1_Packet_StringsAdditional(r): Unexpected stream position! {r.BaseStream.Position} != {_PACKET_STRINGSADDITIONAL_SIZE_}");
        }

        public void Update(Telemetry telemetry, string[] driverNamesByIndex)
        {
            for (var i = 0; i < 16; i++)
            {
                // Indices ascend, so the first one at or past the player count ends the loop.
                if (ParticipantsOffset + i >= telemetry.SessionInfo.SessionNumPlayers)
                    break;

                Participants[i].Update(telemetry, driverNamesByIndex);
            }

            //PCars doesn't tell us when a driver leaves, so we have to do it manually here.
            //The driverNamesByIndex String will have arbitrary drivers remaining that aren't at all relevant, but they will get shown as DRIVERNAME_NEVERDRIVES in
            //the leaderboard, and won't get re-used if another driver joins.
            if (telemetry.SessionInfo.SessionNumPlayers <= ParticipantsOffset + 16)
                for (var i = telemetry.SessionInfo.SessionNumPlayers; i < driverNamesByIndex.Length; i++)
                {
                    // Names are cleared only up to the first null slot.
                    if (driverNamesByIndex[i] == null)
                        break;

                    var drivername = driverNamesByIndex[i];
                    // Clearing the slot stops the same driver being reported as leaving again.
                    driverNamesByIndex[i] = null;
                    telemetry.NotifyDriverHasLeftSession(drivername);
                }
        }
    }
}
