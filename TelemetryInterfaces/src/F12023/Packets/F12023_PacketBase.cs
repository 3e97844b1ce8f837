using System;
using System.IO;

namespace TelemetryInterfaces.F12023.Packets
{
    /// <summary>
    /// The 29-byte header that starts every F1 23 datagram. On its own it reads just the header,
    /// which is how the data manager finds the packet id before decoding the whole packet.
    /// </summary>
    public class F12023_PacketBase
    {
        /// <summary>
        /// The "UDP Format" the game is set to send. Only 2023 is decoded here.
        /// </summary>
        public const ushort _PACKET_FORMAT_ = 2023;

        private UInt16 m_packetFormat;                  // uint16	packetFormat	            2023
        private byte m_gameYear;                        // uint8	gameYear	                Game year - last two digits e.g. 23
        private byte m_gameMajorVersion;                // uint8	gameMajorVersion	        Game major version - "X.00"
        private byte m_gameMinorVersion;                // uint8	gameMinorVersion	        Game minor version - "1.XX"
        private byte m_packetVersion;                   // uint8	packetVersion	            Version of this packet type, all start from 1
        private byte m_packetId;                        // uint8	packetId	                Identifier for the packet type
        private UInt64 m_sessionUID;                    // uint64	sessionUID	                Unique identifier for the session
        private float m_sessionTime;                    // float	sessionTime	                Session timestamp
        private UInt32 m_frameIdentifier;               // uint32	frameIdentifier	            Identifier for the frame the data was retrieved on
        private UInt32 m_overallFrameIdentifier;        // uint32	overallFrameIdentifier	    Doesn't go back after flashbacks
        private byte m_playerCarIndex;                  // uint8	playerCarIndex	            Index of player's car in the array
        private byte m_secondaryPlayerCarIndex;         // uint8	secondaryPlayerCarIndex	    255 if no second player

        public byte PacketId { get { return m_packetId; } }

        public UInt64 SessionUID { get { return m_sessionUID; } }

        /// <summary>
        /// Seconds since the session started.
        /// </summary>
        public float SessionTime { get { return m_sessionTime; } }

        public byte PlayerCarIndex { get { return m_playerCarIndex; } }

        /// <summary>
        /// e.g. "1.05".
        /// </summary>
        public string GameVersion { get { return m_gameMajorVersion + "." + m_gameMinorVersion.ToString("00"); } }

        /// <summary>
        /// Set by every header read; a packet's Update may clear it once it has used the packet.
        /// </summary>
        public bool HasPacketChanged { get; set; }

        /// <summary>
        /// Reads the header from the current position. Throws InvalidDataException for a packet
        /// format other than 2023, whose layouts differ.
        /// </summary>
        public void PopulateHeader(BinaryReader r)
        {
            m_packetFormat = r.ReadUInt16();
            if (m_packetFormat != _PACKET_FORMAT_)
            {
                throw new InvalidDataException(String.Format($"F12023_PacketBase(r): Unexpected packet format! {m_packetFormat} != {_PACKET_FORMAT_}"));
            }

            m_gameYear = r.ReadByte();
            m_gameMajorVersion = r.ReadByte();
            m_gameMinorVersion = r.ReadByte();
            m_packetVersion = r.ReadByte();
            m_packetId = r.ReadByte();
            m_sessionUID = r.ReadUInt64();
            m_sessionTime = r.ReadSingle();
            m_frameIdentifier = r.ReadUInt32();
            m_overallFrameIdentifier = r.ReadUInt32();
            m_playerCarIndex = r.ReadByte();
            m_secondaryPlayerCarIndex = r.ReadByte();

            HasPacketChanged = true;
        }

        /// <summary>
        /// Throws InvalidDataException unless the stream holds exactly one packet of the given
        /// size. Called before the header is read, so a short datagram changes nothing.
        /// </summary>
        protected static void CheckLength(BinaryReader r, long size, string packetName)
        {
            if (r.BaseStream.Length != size)
            {
                throw new InvalidDataException(String.Format($"{packetName}(r): Unexpected stream length! {r.BaseStream.Length} != {size}"));
            }
        }

        /// <summary>
        /// Throws InvalidDataException unless the reads ended exactly at the packet's end.
        /// </summary>
        protected static void CheckPosition(BinaryReader r, long size, string packetName)
        {
            if (r.BaseStream.Position != size)
            {
                throw new InvalidDataException(String.Format($"{packetName}(r): Unexpected stream position! {r.BaseStream.Position} != {size}"));
            }
        }
    }
}
