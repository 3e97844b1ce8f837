/*
 * Decodes the end-of-race classification and writes each classified car's result into the
 * telemetry drivers and the race order. Populate reads the car count and then every slot, because
 * the packet size is fixed. Update rebuilds RaceOrder from scratch. It fetches or creates the
 * driver for each counted slot, sets that driver's final and grid positions and result, and places
 * the driver by finishing position.
 */
using System;
using System.IO;
using TelemetryEngine.Telemetry;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = FinalClassification
    // PacketId    = 8
    // FrameRate   = Once per race, at the end of the race
    //
    /// <summary>
    /// The result of the race. Populate decodes a whole packet, and Update gives each classified
    /// car its final position, grid position and result.
    /// </summary>
    public class F12023_Packet_FinalClassification : F12023_PacketBase
    {
        /// <summary>
        /// Only this many leading slots are used by Update; the rest are read but ignored.
        /// </summary>
        byte m_numCars;             // Number of cars in the final classification
        F12023_Partial_FinalClassificationData[] m_classificationData = new F12023_Partial_FinalClassificationData[_NUM_CARS_];

        public F12023_Packet_FinalClassification()
        {
            for (int i = 0; i < m_classificationData.Length; i++)
            {
                m_classificationData[i] = new F12023_Partial_FinalClassificationData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_FINALCLASSIFICATION_SIZE_, nameof(F12023_Packet_FinalClassification));

            PopulateHeader(r);

            m_numCars = r.ReadByte();
            for (int i = 0; i < m_classificationData.Length; i++)
            {
                m_classificationData[i].Populate(r);
            }

            CheckPosition(r, _PACKET_FINALCLASSIFICATION_SIZE_, nameof(F12023_Packet_FinalClassification));
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // Cleared so positions left by earlier lap data do not linger; places with no
            // classified car stay null.
            Array.Clear(telemetry.RaceOrder, 0, telemetry.RaceOrder.Length);

            // Bounded by both the count and the slot count, so a count above the slot count cannot
            // index past the array.
            for (int i = 0; i < m_numCars && i < m_classificationData.Length; i++)
            {
                var result = m_classificationData[i];
                // Drivers are keyed by slot index as a string, the same key the lap data uses, so
                // the result lands on the existing driver.
                Driver driver = telemetry.GetOrCreateDriver(i.ToString(), String.Empty, i == PlayerCarIndex);
                if (driver == null)
                {
                    continue;
                }

                driver.CurrentPosition = result.Position;
                driver.StartingPosition = result.StartingPosition;
                driver.RaceState = result.RaceState;
                if (driver.IsPlayer)
                {
                    telemetry.SessionInfo.RaceState = result.RaceState;
                }

                // Position 1 goes to index 0; a position of 0 or beyond the array is not placed.
                if (result.Position >= 1 && result.Position <= telemetry.RaceOrder.Length)
                {
                    telemetry.RaceOrder[result.Position - 1] = driver;
                }
            }

            // One classified car, such as a solo session, gives false.
            telemetry.HasOpponentResults = m_numCars > 1;
        }

        void DebugOutput(string message)
        {
        }
    }
}
