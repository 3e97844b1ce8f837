/*
 * Reads one 53-byte lobby entry and keeps the player name decoded from its 48-byte name field.
 * Name stays an empty string until Populate runs.
 */
using System.IO;
using TelemetryInterfaces.Helpers;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_LobbyInfoData
    {
        private byte m_aiControlled;
        private byte m_teamId;
        private byte m_nationality;
        private byte[] m_name;
        private byte m_carNumber;
        private byte m_readyStatus;
        
        public string Name { get; private set; } = string.Empty;
        
        public void Populate(BinaryReader r)
        {
            m_aiControlled = r.ReadByte();
            m_teamId = r.ReadByte();
            m_nationality = r.ReadByte();
            // The name field has a fixed width of 48 bytes, and all of them are read so the car
            // number and ready status that follow stay aligned.
            m_name = r.ReadBytes(48);
            m_carNumber = r.ReadByte();
            m_readyStatus = r.ReadByte();

            Name = Utils.DecodeUTF8String(m_name);
        }
        
        
        private void DebugOutput(string message)
        {
        }
    }
}
