using System;
using System.IO;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = LobbyInfo
    // PacketId    = 9
    // FrameRate   = Two every second when in the lobby
    //
    /// <summary>
    /// The players in a multiplayer lobby. Only decoded: there is no session in the model yet.
    /// </summary>
    public class F12023_Packet_LobbyInfo : F12023_PacketBase
    {
        byte m_numPlayers;          // Number of players in the lobby data
        F12023_Partial_LobbyInfoData[] m_lobbyPlayers = new F12023_Partial_LobbyInfoData[_NUM_CARS_];

        /// <summary>
        /// The slots are created once and refilled in place by every Populate.
        /// </summary>
        public F12023_Packet_LobbyInfo()
        {
            for (int i = 0; i < m_lobbyPlayers.Length; i++)
            {
                m_lobbyPlayers[i] = new F12023_Partial_LobbyInfoData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_LOBBYINFO_SIZE_, nameof(F12023_Packet_LobbyInfo));

            PopulateHeader(r);

            m_numPlayers = r.ReadByte();
            for (int i = 0; i < m_lobbyPlayers.Length; i++)
            {
                m_lobbyPlayers[i].Populate(r);
            }

            CheckPosition(r, _PACKET_LOBBYINFO_SIZE_, nameof(F12023_Packet_LobbyInfo));
        }
    }
}
