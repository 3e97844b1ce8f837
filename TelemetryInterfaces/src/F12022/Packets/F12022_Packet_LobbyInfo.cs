using System.IO;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// The players in a multiplayer lobby (packet id 9). Nothing of it belongs to a session, so it
    /// is decoded but not written into the model.
    /// </summary>
    public class F12022_Packet_LobbyInfo : F12022_PacketBase
    {
        byte m_numPlayers;                  // Number of players in the lobby data
        readonly F12022_Partial_LobbyInfoData[] m_lobbyPlayers = new F12022_Partial_LobbyInfoData[_MAX_CARS_];

        public F12022_Packet_LobbyInfo()
        {
            for (int i = 0; i < m_lobbyPlayers.Length; i++)
            {
                m_lobbyPlayers[i] = new F12022_Partial_LobbyInfoData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_LOBBYINFO_SIZE_);
            PopulateHeader(r);

            m_numPlayers = r.ReadByte();
            for (int i = 0; i < m_lobbyPlayers.Length; i++)
            {
                m_lobbyPlayers[i].Populate(r);
            }

            CheckPosition(r, _PACKET_LOBBYINFO_SIZE_);
        }
    }
}
