/*
 * Parses one car's session history packet and merges it into the shared telemetry model. Populate
 * must run first. It checks that the stream is exactly one packet long, reads the header, seven
 * single-byte fields, 100 lap records and 8 tyre stint records, and takes the best lap and sector
 * times from the lap that the best lap number points to. Update then applies each changed packet
 * once: it writes each completed lap's times and tyre compound into that car's driver entry and
 * refreshes the driver's session best lap.
 */
using System;
using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12022.Enums;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Packet_SessionHistory : F12022_PacketBase
    {
        /// <summary>
        /// Compared with PlayerCarIndex, and turned into the driver key string in Update.
        /// </summary>
        byte m_carIdx;
        byte m_numLaps;
        byte m_numTyreStints;
        byte m_bestLapTimeLapNum;
        byte m_bestSector1LapNum;
        byte m_bestSector2LapNum;
        byte m_bestSector3LapNum;

        // computed
        public ushort BestLapNumber => m_bestLapTimeLapNum;     // but stored as byte
        /// <summary>
        /// Set only in Populate from the lap record at BestLapNumber; all four stay 0 when that
        /// number is 0 or past the 100 stored laps.
        /// </summary>
        public decimal BestLapTime { get; private set; }
        public decimal BestSector1Time { get; private set; }
        public decimal BestSector2Time { get; private set; }
        public decimal BestSector3Time { get; private set; }

        // lap history
        F12022_Partial_LapHistoryData[] m_lapHistoryData = new F12022_Partial_LapHistoryData[100];  // up to 100 stored
        F12022_Partial_TyreStintHistoryData[] m_tyreStintsHistoryData = new F12022_Partial_TyreStintHistoryData[8];  // up to 8 stored

        /// <summary>
        /// Creates every record up front so Populate can have each one read itself in place; each
        /// Populate overwrites all 108 records.
        /// </summary>
        public F12022_Packet_SessionHistory()
        {
            for (int i = 0; i < m_lapHistoryData.Length; i++)
            {
                m_lapHistoryData[i] = new F12022_Partial_LapHistoryData();
            }

            for (int i = 0; i < m_tyreStintsHistoryData.Length; i++)
            {
                m_tyreStintsHistoryData[i] = new F12022_Partial_TyreStintHistoryData();
            }
        }

        public void Populate(BinaryReader r)
        {
            // Any other stream length throws before anything is read, so values from the previous
            // packet stay in place.
            if (r.BaseStream.Length != _PACKET_SESSIONHISTORY_SIZE_)
            {
                throw new InvalidDataException(String.Format($"F12022_Packet_SessionHistory(r): Unexpected stream length! {r.BaseStream.Length} != {_PACKET_SESSIONHISTORY_SIZE_}"));
            }

            PopulateHeader(r);

            m_carIdx = r.ReadByte();
            m_numLaps = r.ReadByte();
            m_numTyreStints = r.ReadByte();
            m_bestLapTimeLapNum = r.ReadByte();
            m_bestSector1LapNum = r.ReadByte();
            m_bestSector2LapNum = r.ReadByte();
            m_bestSector3LapNum = r.ReadByte();

            // All 100 lap slots and all 8 stint slots are read whatever m_numLaps and
            // m_numTyreStints say, because the packet layout has a fixed size.
            for (int i = 0; i < m_lapHistoryData.Length; i++)
            {
                m_lapHistoryData[i].Populate(r);
            }

            for (int i = 0; i < m_tyreStintsHistoryData.Length; i++)
            {
                m_tyreStintsHistoryData[i].Populate(r);
            }

            // Lap numbers are 1-based: best lap 5 selects index 4, while 0 or 101 (index 100)
            // gives zero times.
            if (m_bestLapTimeLapNum > 0 && ((m_bestLapTimeLapNum - 1) < m_lapHistoryData.Length))
            {
                var lap = m_lapHistoryData[m_bestLapTimeLapNum - 1];
                BestLapTime = lap.LapTime;
                BestSector1Time = lap.Sector1Time;
                BestSector2Time = lap.Sector2Time;
                BestSector3Time = lap.Sector3Time;
            }
            else
            {
                BestLapTime = 0M;
                BestSector1Time = 0M;
                BestSector2Time = 0M;
                BestSector3Time = 0M;
            }

            // Checks that the reads used up exactly the packet, which catches a record layout
            // whose size no longer matches.
            if (r.BaseStream.Position != _PACKET_SESSIONHISTORY_SIZE_)
            {
                throw new InvalidDataException(String.Format($"F12022_Packet_SessionHistory(r): Unexpected stream position! {r.BaseStream.Position} != {_PACKET_SESSIONHISTORY_SIZE_}"));
            }
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // Each populated packet is applied only once; the flag is cleared before the early
            // return below.
            if(!HasPacketChanged)
            {
                return;
            }
            HasPacketChanged = false;

            if (telemetry.SessionInfo.SessionNumPlayers <= 0)
            {
                return; // nothing else to update 
            }

            bool myCar = m_carIdx == PlayerCarIndex;
            string driverIndex = m_carIdx.ToString();

            // The driver is keyed by the car index as text, e.g. car 7 gives "7".
            Driver driver = telemetry.GetOrCreateDriver(driverIndex, String.Empty, myCar);

            if (SessionTime > 0 && SessionTime < 3)
            {
                m_numLaps = 0;  // bug in the game telemetry? Need this workaround to prevent leaderboards from having incorrect numbers at Start
            }

            // update laps available
            for (int i = 0; i < m_numLaps; i++)
            {
                if (i >= m_lapHistoryData.Length)
                {
                    break;  // just in case of 100+ laps?
                }

                var incomingLap = m_lapHistoryData[i];
                // A slot whose lap time is zero or negative has no completed time, so it is
                // skipped.
                if (incomingLap.LapTime <= 0)
                {
                    continue;   // no valid time here... most likely the current lap
                }

                // Slot i holds lap i + 1.
                var lap = driver.GetOrCreateLapInfo(i + 1);
                if (lap.LapResultOfficial == true
                    && lap.LapTime == incomingLap.LapTime
                    && lap.Sector3Time == incomingLap.Sector3Time    // time could be the same but sector times could be updated -> e.g. the in-lap using s3 time as total duration
                    && lap.Invalid == incomingLap.Invalid)
                {
                    continue;   // no need to update again - the time is same...
                }

                // Passes the lap's current position back unchanged; only the timings and validity
                // come from the packet.
                lap.UpdateTiming((byte)lap.Position, incomingLap.LapTime, incomingLap.Sector1Time, incomingLap.Sector2Time, incomingLap.Sector3Time, incomingLap.Invalid);
                lap.LapResultOfficial = true;   // mark this laptime as official

                // compound info
                for (int j = 0; j < m_numTyreStints; j++)
                {
                    if (j >= m_tyreStintsHistoryData.Length)
                    {
                        break;
                    }
                    var tyreInfo = m_tyreStintsHistoryData[j];
                    // Takes the first stint whose nonzero EndLap is at or after this lap. With
                    // stints ending on laps 10 and 25, lap 12 gets the second stint's compound; a
                    // stint with EndLap 0 is passed over.
                    if (tyreInfo.EndLap != 0 && lap.LapNumber <= tyreInfo.EndLap)
                    {
                        lap.UpdateTyres(F12022_Constants.GetTyreName(tyreInfo.VisualTyreCompound), F12022_Constants.GetTyreSymbol(tyreInfo.VisualTyreCompound));
                        break;
                    }
                }
            }

            // update best lap
            if (BestLapTime > 0)
            {
                // update session best lap
                var sessionBestLap = driver.SessionBestLap;
                // When the driver has no session best lap yet, nothing is written here.
                if (sessionBestLap != null)
                {
                    if (BestLapTime != sessionBestLap.LapTime
                        || (BestLapTime == sessionBestLap.LapTime
                          && sessionBestLap.Sector3Time != BestSector3Time))    // time could be the same but sector times could be updated -> e.g. the in-lap using s3 time as total duration
                    {
                        driver.UpdateSessionBestLap(BestLapNumber, BestLapTime, BestSector1Time, BestSector2Time, BestSector3Time, true);
                    }
                }
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
