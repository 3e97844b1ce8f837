using System;
using System.IO;
using TelemetryEngine.Telemetry;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = Participants
    // PacketId    = 4
    // FrameRate   = Every 5 seconds
    //
    /// <summary>
    /// Who is in the session. Populate decodes a whole packet, and Update names the drivers and
    /// their cars, keyed by car index as the other F1 packets are.
    /// </summary>
    public class F12023_Packet_Participants : F12023_PacketBase
    {
        byte m_numActiveCars;       // Number of active cars in the data – should match number of cars on HUD
        F12023_Partial_ParticipantData[] m_participants = new F12023_Partial_ParticipantData[_NUM_CARS_];

        /// <summary>
        /// The slots are created once and refilled in place by every Populate.
        /// </summary>
        public F12023_Packet_Participants()
        {
            for (int i = 0; i < m_participants.Length; i++)
            {
                m_participants[i] = new F12023_Partial_ParticipantData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_PARTICIPANTS_SIZE_, nameof(F12023_Packet_Participants));

            PopulateHeader(r);

            m_numActiveCars = r.ReadByte();
            for (int i = 0; i < m_participants.Length; i++)
            {
                m_participants[i].Populate(r);
            }

            CheckPosition(r, _PACKET_PARTICIPANTS_SIZE_, nameof(F12023_Packet_Participants));
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            telemetry.SessionInfo.SessionNumPlayers = m_numActiveCars;

            for (int i = 0; i < m_numActiveCars && i < m_participants.Length; i++)
            {
                var participant = m_participants[i];
                if (!participant.IsParticipant)
                {
                    continue;
                }

                bool myCar = i == PlayerCarIndex;
                Driver driver = telemetry.GetOrCreateDriver(i.ToString(), participant.DriverName, myCar);
                if (driver == null)
                {
                    continue;
                }

                driver.UpdateDriverName(participant.DriverName);
                if (driver.IsPlayer)
                {
                    // The player's driver shares the telemetry Car, as the ACC reader does.
                    driver.Car = telemetry.Car;
                }
                driver.Car.CarName = participant.CarName;
                driver.Car.CarRaceNumber = participant.CarRaceNumber;
                driver.Car.IsUnderAIControl = participant.AIControlled;
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
