using System;
using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12023.Enums;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = SessionHistory
    // PacketId    = 11
    // FrameRate   = 20 per second, cycling through the cars
    //
    /// <summary>
    /// One car's lap and tyre-stint history. Populate decodes a whole packet, and Update copies the
    /// laps into the shared timing model for that car as official times, as in F1 22.
    /// </summary>
    public class F12023_Packet_SessionHistory : F12023_PacketBase
    {
        byte m_carIdx;
        byte m_numLaps;
        byte m_numTyreStints;
        byte m_bestLapTimeLapNum;
        byte m_bestSector1LapNum;
        byte m_bestSector2LapNum;
        byte m_bestSector3LapNum;

        // Both lengths are part of the wire layout: all slots are read, whatever the counts say.
        F12023_Partial_LapHistoryData[] m_lapHistoryData = new F12023_Partial_LapHistoryData[100];
        F12023_Partial_TyreStintHistoryData[] m_tyreStintsHistoryData = new F12023_Partial_TyreStintHistoryData[8];

        /// <summary>
        /// The slots are created once and refilled in place by every Populate.
        /// </summary>
        public F12023_Packet_SessionHistory()
        {
            for (int i = 0; i < m_lapHistoryData.Length; i++)
            {
                m_lapHistoryData[i] = new F12023_Partial_LapHistoryData();
            }

            for (int i = 0; i < m_tyreStintsHistoryData.Length; i++)
            {
                m_tyreStintsHistoryData[i] = new F12023_Partial_TyreStintHistoryData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_SESSIONHISTORY_SIZE_, nameof(F12023_Packet_SessionHistory));

            PopulateHeader(r);

            m_carIdx = r.ReadByte();
            m_numLaps = r.ReadByte();
            m_numTyreStints = r.ReadByte();
            m_bestLapTimeLapNum = r.ReadByte();
            m_bestSector1LapNum = r.ReadByte();
            m_bestSector2LapNum = r.ReadByte();
            m_bestSector3LapNum = r.ReadByte();

            for (int i = 0; i < m_lapHistoryData.Length; i++)
            {
                m_lapHistoryData[i].Populate(r);
            }

            for (int i = 0; i < m_tyreStintsHistoryData.Length; i++)
            {
                m_tyreStintsHistoryData[i].Populate(r);
            }

            CheckPosition(r, _PACKET_SESSIONHISTORY_SIZE_, nameof(F12023_Packet_SessionHistory));
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            if (!HasPacketChanged)
            {
                return;
            }
            HasPacketChanged = false;

            if (telemetry.SessionInfo.SessionNumPlayers <= 0)
            {
                return; // no participants yet
            }

            Driver driver = telemetry.GetOrCreateDriver(m_carIdx.ToString(), String.Empty, m_carIdx == PlayerCarIndex);
            if (driver == null)
            {
                return;
            }

            // The game sends stale laps in the first seconds of a session.
            int iNumLaps = (SessionTime > 0 && SessionTime < 3) ? 0 : Math.Min((int)m_numLaps, m_lapHistoryData.Length);

            for (int i = 0; i < iNumLaps; i++)
            {
                var incomingLap = m_lapHistoryData[i];
                if (incomingLap.LapTime <= 0)
                {
                    continue;   // no time yet: the current lap
                }

                // Slot i holds lap i + 1.
                var lap = driver.GetOrCreateLapInfo(i + 1);
                if (lap.LapResultOfficial
                    && lap.LapTime == incomingLap.LapTime
                    && lap.Sector3Time == incomingLap.Sector3Time
                    && lap.Invalid == incomingLap.Invalid)
                {
                    continue;   // already official with the same times
                }

                lap.UpdateTiming((byte)lap.Position, incomingLap.LapTime, incomingLap.Sector1Time, incomingLap.Sector2Time, incomingLap.Sector3Time, incomingLap.Invalid);
                lap.LapResultOfficial = true;

                // The first stint ending at or after this lap supplies the compound.
                for (int j = 0; j < m_numTyreStints && j < m_tyreStintsHistoryData.Length; j++)
                {
                    var tyreInfo = m_tyreStintsHistoryData[j];
                    if (tyreInfo.EndLap != 0 && lap.LapNumber <= tyreInfo.EndLap)
                    {
                        lap.UpdateTyres(F12023_Constants.GetTyreName(tyreInfo.VisualTyreCompound), F12023_Constants.GetTyreSymbol(tyreInfo.VisualTyreCompound));
                        break;
                    }
                }
            }

            // The lap number is 1-based, and 0 means no best lap yet.
            if (m_bestLapTimeLapNum > 0 && m_bestLapTimeLapNum <= m_lapHistoryData.Length)
            {
                var bestLap = m_lapHistoryData[m_bestLapTimeLapNum - 1];
                var sessionBestLap = driver.SessionBestLap;
                if (bestLap.LapTime > 0
                    && (sessionBestLap == null || bestLap.LapTime != sessionBestLap.LapTime || bestLap.Sector3Time != sessionBestLap.Sector3Time))
                {
                    driver.UpdateSessionBestLap(m_bestLapTimeLapNum, bestLap.LapTime, bestLap.Sector1Time, bestLap.Sector2Time, bestLap.Sector3Time, true);
                }
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
