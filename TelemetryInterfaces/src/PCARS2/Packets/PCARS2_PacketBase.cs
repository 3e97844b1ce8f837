using System.IO;

namespace TelemetryInterfaces.PCARS2.Packets
{
    /// <summary>
    /// The 12-byte header that starts every PCARS2-format datagram (Project CARS 2 and 3,
    /// AutoMobilista 2), and the whole-packet sizes.
    /// </summary>
    public class PCARS2_PacketBase
    {
        public const int _PACKET_RACE_DATA_SIZE_ = 308;
        public const int _PACKET_TIMINGS_DATA_SIZE_ = 1063;
        public const int _PACKET_TIME_STATS_DATA_SIZE_ = 1040;
        public const int _PACKET_VEHICLE_NAMES_DATA_SIZE_ = 1164;
        public const int _PACKET_VEHICLE_CLASS_NAMES_DATA_SIZE_ = 1452;

        /// <summary>
        /// 1-based index of this part when the game splits one packet into several (timings and
        /// time stats carry 32 participants per part).
        /// </summary>
        public byte PartialPacketIndex { get; private set; }

        /// <summary>
        /// The packet type (EUDPStreamerPacketHandlerType): see PCARS2_PacketConstants.
        /// </summary>
        public byte PacketType { get; private set; }

        /// <summary>
        /// Reads the header: packet number and category packet number (uint each), partial index,
        /// partial count, packet type and packet version (a byte each).
        /// </summary>
        public void PopulateHeader(BinaryReader r)
        {
            r.ReadUInt32(); // mPacketNumber
            r.ReadUInt32(); // mCategoryPacketNumber
            PartialPacketIndex = r.ReadByte();
            r.ReadByte(); // mPartialPacketNumber
            PacketType = r.ReadByte();
            r.ReadByte(); // mPacketVersion
        }
    }
}
