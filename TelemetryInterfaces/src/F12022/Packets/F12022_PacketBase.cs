using System.IO;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// The 24-byte header every packet starts with, and the length checks the whole packets make
    /// around it.
    /// </summary>
    public abstract class F12022_PacketBase
    {
        ushort m_packetFormat;              // 2022
        byte m_gameMajorVersion;            // Game major version - "X.00"
        byte m_gameMinorVersion;            // Game minor version - "1.XX"
        byte m_packetVersion;               // Version of this packet type, all start from 1
        byte m_packetId;                    // Identifier for the packet type
        ulong m_sessionUID;                 // Unique identifier for the session
        float m_sessionTime;                // Session timestamp
        uint m_frameIdentifier;             // Identifier for the frame the data was retrieved on
        byte m_playerCarIndex;              // Index of player's car in the array
        byte m_secondaryPlayerCarIndex;     // Index of secondary player's car in the array (splitscreen), 255 if none

        public ulong SessionUID => m_sessionUID;
        public float SessionTime => m_sessionTime;
        public byte PlayerCarIndex => m_playerCarIndex;
        public string GameVersion => $"{m_gameMajorVersion}.{m_gameMinorVersion:00}";

        /// <summary>
        /// Set by every PopulateHeader; an Update that runs once per packet clears it.
        /// </summary>
        public bool HasPacketChanged { get; set; }

        /// <summary>
        /// Reads the header and refuses any packet format other than 2022, since the game can be set
        /// to send older formats on the same port.
        /// </summary>
        protected void PopulateHeader(BinaryReader r)
        {
            m_packetFormat = r.ReadUInt16();
            if (m_packetFormat != _PACKET_FORMAT_)
            {
                throw new InvalidDataException($"F12022_PacketBase(r): Unexpected packet format! {m_packetFormat} != {_PACKET_FORMAT_}");
            }

            m_gameMajorVersion = r.ReadByte();
            m_gameMinorVersion = r.ReadByte();
            m_packetVersion = r.ReadByte();
            m_packetId = r.ReadByte();
            m_sessionUID = r.ReadUInt64();
            m_sessionTime = r.ReadSingle();
            m_frameIdentifier = r.ReadUInt32();
            m_playerCarIndex = r.ReadByte();
            m_secondaryPlayerCarIndex = r.ReadByte();

            HasPacketChanged = true;
        }

        /// <summary>
        /// The stream must hold exactly one packet of the given size.
        /// </summary>
        protected void CheckLength(BinaryReader r, int size)
        {
            if (r.BaseStream.Length != size)
            {
                throw new InvalidDataException($"{GetType().Name}(r): Unexpected stream length! {r.BaseStream.Length} != {size}");
            }
        }

        /// <summary>
        /// Fails when the fields read no longer add up to the packet size.
        /// </summary>
        protected void CheckPosition(BinaryReader r, int size)
        {
            if (r.BaseStream.Position != size)
            {
                throw new InvalidDataException($"{GetType().Name}(r): Unexpected stream position! {r.BaseStream.Position} != {size}");
            }
        }
    }
}
