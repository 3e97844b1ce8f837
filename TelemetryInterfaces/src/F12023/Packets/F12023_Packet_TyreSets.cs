using System;
using System.IO;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = TyreSets
    // PacketId    = 12
    // FrameRate   = 20 per second, cycling through the cars
    //
    /// <summary>
    /// One car's tyre sets. Only decoded: the model holds no tyre sets, and the fitted compound
    /// comes from the car status.
    /// </summary>
    public class F12023_Packet_TyreSets : F12023_PacketBase
    {
        byte m_carIdx;              // Index of the car this data relates to
        F12023_Partial_TyreSetData[] m_tyreSetData = new F12023_Partial_TyreSetData[20];    // 13 (dry) + 7 (wet)
        byte m_fittedIdx;           // Index into array of fitted tyre

        /// <summary>
        /// The slots are created once and refilled in place by every Populate.
        /// </summary>
        public F12023_Packet_TyreSets()
        {
            for (int i = 0; i < m_tyreSetData.Length; i++)
            {
                m_tyreSetData[i] = new F12023_Partial_TyreSetData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_TYRESETS_SIZE_, nameof(F12023_Packet_TyreSets));

            PopulateHeader(r);

            m_carIdx = r.ReadByte();
            for (int i = 0; i < m_tyreSetData.Length; i++)
            {
                m_tyreSetData[i].Populate(r);
            }
            m_fittedIdx = r.ReadByte();

            CheckPosition(r, _PACKET_TYRESETS_SIZE_, nameof(F12023_Packet_TyreSets));
        }
    }
}
