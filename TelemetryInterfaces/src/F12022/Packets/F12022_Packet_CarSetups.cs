/*
 * Reads the setup of every car into preallocated entries and copies the player's wing settings
 * into the telemetry model. Populate must run before Update, because the header it reads supplies
 * PlayerCarIndex.
 */
using System.IO;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// The setup of every car; other players' cars in multiplayer arrive blank (packet id 5).
    /// </summary>
    public class F12022_Packet_CarSetups : F12022_PacketBase
    {
        readonly F12022_Partial_CarSetupData[] m_carSetups = new F12022_Partial_CarSetupData[_MAX_CARS_];

        public F12022_Packet_CarSetups()
        {
            for (int i = 0; i < m_carSetups.Length; i++)
            {
                m_carSetups[i] = new F12022_Partial_CarSetupData();
            }
        }

        public void Populate(BinaryReader r)
        {
            // The size is checked before reading and the position after, so a packet whose per-car
            // layout does not add up is refused.
            CheckLength(r, _PACKET_CARSETUPS_SIZE_);
            PopulateHeader(r);

            for (int i = 0; i < m_carSetups.Length; i++)
            {
                m_carSetups[i].Populate(r);
            }

            CheckPosition(r, _PACKET_CARSETUPS_SIZE_);
        }

        /// <summary>
        /// Writes the player's wing settings.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // An out-of-range player index leaves both wing values unchanged.
            if (PlayerCarIndex < m_carSetups.Length)
            {
                telemetry.Car.FrontWing = m_carSetups[PlayerCarIndex].FrontWing;
                telemetry.Car.RearWing = m_carSetups[PlayerCarIndex].RearWing;
            }
        }
    }
}
