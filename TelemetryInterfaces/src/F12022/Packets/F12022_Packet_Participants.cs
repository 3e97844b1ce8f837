using System.IO;
using TelemetryEngine.Telemetry;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// Names, teams and race numbers of the cars in the session (packet id 4).
    /// </summary>
    public class F12022_Packet_Participants : F12022_PacketBase
    {
        byte m_numActiveCars;               // Number of active cars in the data – should match number of cars on HUD
        readonly F12022_Partial_ParticipantData[] m_participants = new F12022_Partial_ParticipantData[_MAX_CARS_];

        public F12022_Packet_Participants()
        {
            for (int i = 0; i < m_participants.Length; i++)
            {
                m_participants[i] = new F12022_Partial_ParticipantData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_PARTICIPANTS_SIZE_);
            PopulateHeader(r);

            m_numActiveCars = r.ReadByte();
            for (int i = 0; i < m_participants.Length; i++)
            {
                m_participants[i].Populate(r);
            }

            CheckPosition(r, _PACKET_PARTICIPANTS_SIZE_);
        }

        /// <summary>
        /// Names the drivers of the first m_numActiveCars slots (empty slots are zero-filled, which
        /// would read as driver id 0). A player shown only under the game's generic name takes the
        /// user's own name when one is given.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry, string defaultPlayerName)
        {
            telemetry.SessionInfo.SessionNumPlayers = m_numActiveCars;

            for (int i = 0; i < m_numActiveCars && i < m_participants.Length; i++)
            {
                var participant = m_participants[i];
                if (!participant.IsParticipant)
                {
                    continue;
                }

                bool bIsPlayer = i == PlayerCarIndex;
                string strName = bIsPlayer && participant.IsGenericPlayerName && !string.IsNullOrEmpty(defaultPlayerName)
                    ? defaultPlayerName : participant.DriverName;

                Driver driver = telemetry.GetOrCreateDriver(i.ToString(), strName, bIsPlayer);
                driver.UpdateDriverName(strName);

                if (bIsPlayer)
                {
                    telemetry.Car.CarName = participant.CarName;
                    telemetry.Car.CarRaceNumber = participant.CarRaceNumber;
                    telemetry.Car.IsUnderAIControl = participant.AIControlled;
                }
            }
        }
    }
}
