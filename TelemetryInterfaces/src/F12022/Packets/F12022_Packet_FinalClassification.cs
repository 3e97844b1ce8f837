using System;
using System.IO;
using TelemetryEngine.Telemetry;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// The result of every car, sent once at the end of a race (packet id 8).
    /// </summary>
    public class F12022_Packet_FinalClassification : F12022_PacketBase
    {
        byte m_numCars;                     // Number of cars in the final classification
        readonly F12022_Partial_FinalClassificationData[] m_classificationData = new F12022_Partial_FinalClassificationData[_MAX_CARS_];

        public F12022_Packet_FinalClassification()
        {
            for (int i = 0; i < m_classificationData.Length; i++)
            {
                m_classificationData[i] = new F12022_Partial_FinalClassificationData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_FINALCLASSIFICATION_SIZE_);
            PopulateHeader(r);

            m_numCars = r.ReadByte();
            for (int i = 0; i < m_classificationData.Length; i++)
            {
                m_classificationData[i].Populate(r);
            }

            CheckPosition(r, _PACKET_FINALCLASSIFICATION_SIZE_);
        }

        /// <summary>
        /// Writes the final position, grid position, result, penalties and race time of the first
        /// m_numCars cars.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            for (int i = 0; i < m_numCars && i < m_classificationData.Length; i++)
            {
                var result = m_classificationData[i];
                Driver driver = telemetry.GetOrCreateDriver(i.ToString(), String.Empty, i == PlayerCarIndex);

                driver.CurrentPosition = result.Position;
                driver.StartingPosition = result.StartingPosition;
                driver.RaceState = result.RaceState;
                driver.PenaltySeconds = result.PenaltiesTimeSec;
                driver.RaceTime = result.RaceTime;
            }
        }
    }
}
