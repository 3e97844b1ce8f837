using System.IO;

namespace TelemetryInterfaces.PCARS1.Packets
{
    /// <summary>
    /// The 3-byte header that starts every Project CARS (1) datagram, and the whole-packet sizes.
    /// </summary>
    public class PCARS1_PacketBase
    {
        public const int _PACKET_STRINGSADDITIONAL_SIZE_ = 1028;

        /// <summary>
        /// Reads the header: the game's build version (ushort), then one byte holding the packet
        /// type in its low 2 bits and a sequence number in the upper 6.
        /// </summary>
        public void PopulateHeader(BinaryReader r)
        {
            r.ReadUInt16(); // sBuildVersionNumber
            r.ReadByte(); // sPacketType
        }
    }
}
