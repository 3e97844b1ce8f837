/*
 * Decodes one 56-byte participant entry and works out the names to show for it. Populate reads the
 * raw fields and looks up the team and driver names through F12022_Constants. When the driver id
 * is 255, it replaces the looked-up driver name with the name sent in the packet. IsParticipant
 * and IsGenericPlayerName are recomputed on every call.
 */
using System.IO;
using TelemetryInterfaces.F12022.Enums;
using TelemetryInterfaces.Helpers;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_ParticipantData
    {
        private byte m_aiControlled;
        private byte m_driverId;
        private byte m_networkId;
        private byte m_teamId;
        private byte m_myTeam;
        private byte m_raceNumber;
        private byte m_nationality;
        private byte[] m_name;
        private byte m_yourTelemetry;
        private string _participantName;

        public bool AIControlled
        {
            get{return m_aiControlled > 0;}
        }

        public string DriverName { get; private set; }
        public bool IsGenericPlayerName { get; private set; }

        public string CarName { get; private set; }

        public string CarRaceNumber
        {
            get{return m_raceNumber.ToString();}
        }

        public bool IsParticipant { get; private set; }

        public void Populate(BinaryReader r)
        {
            m_aiControlled = r.ReadByte();
            m_driverId = r.ReadByte();
            m_networkId = r.ReadByte();
            m_teamId = r.ReadByte();
            m_myTeam = r.ReadByte();
            m_raceNumber = r.ReadByte();
            m_nationality = r.ReadByte();
            m_name = r.ReadBytes(48);
            m_yourTelemetry = r.ReadByte();

            _participantName = Utils.DecodeUTF8String(m_name);

            CarName = F12022_Constants.GetTeamName(m_teamId);
            DriverName = F12022_Constants.GetDriverName(m_driverId, m_networkId);
            IsGenericPlayerName = false;

            // An entry counts as a participant unless all four ids are 255, so one real value
            // among them is enough.
            IsParticipant = (m_driverId != 255 ||
                             m_teamId != 255 ||
                             m_nationality != 255 ||
                             m_networkId != 255);

            // With driver id 255 the sent name is used, and an empty one becomes "Player". When
            // NameTranslatesToPlayer accepts the name, the network id plus one is appended, so
            // network id 2 gives "Player 3".
            if (m_driverId == 255)
            {
                if (string.IsNullOrEmpty(_participantName))
                {
                    _participantName = "Player";
                }
                if (_participantName.NameTranslatesToPlayer())
                {
                    _participantName += " " + (m_networkId + 1);
                    IsGenericPlayerName = true;
                }
                DriverName = _participantName;
            }
        }
        
        private void DebugOutput(string message)
        {
        }
    }
}
