/*
 * Holds one car's final classification entry, filled from a binary packet by Populate and read
 * back through read-only properties. Populate consumes a fixed 45 bytes in packet order, so each
 * call leaves the reader at the start of the next entry. The properties convert the raw values on
 * each read. Millisecond and second counts become decimal seconds, and the result status byte is
 * cast to F12022_ResultStatus and then mapped to the engine's RaceStates.
 */
using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12022.Enums;
using TelemetryInterfaces.Helpers;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_FinalClassificationData
    {
        private byte m_position;
        private byte m_numLaps;
        private byte m_gridPosition;
        private byte m_points;
        private byte m_numPitStops;
        private byte m_resultStatus;
        private uint m_bestLapTimeMS;
        private double m_totalRaceTime;
        private byte m_penaltiesTime;
        
        private byte m_numPenalties;
        private byte m_numTyreStints;
        /// <summary>
        /// Each stint array always holds 8 slots, and Populate fills every slot whatever
        /// m_numTyreStints says, so slots past the stint count hold whatever the packet sent.
        /// </summary>
        private readonly byte[] m_tyreStintsActual = new byte[8];
        private readonly byte[] m_tyreStintsVisual = new byte[8];
        private readonly byte[] m_tyreStintsEndLaps = new byte[8];

        public byte Position
        {
            get { return m_position; }
        }

        public ushort LapsCompleted
        {
            get { return m_numLaps; }
        }
        
        public byte StartingPosition
        {
            get { return m_gridPosition; }
        }

        public byte ResultPoints
        {
            get { return m_points; }
        }

        public byte NumPitstops
        {
            get { return m_numPitStops; }
        }

        public F12022_ResultStatus ResultStatus
        {
            get { return (F12022_ResultStatus) m_resultStatus; }
        }

        /// <summary>
        /// Converts milliseconds to seconds exactly in decimal, e.g. 83456 ms gives 83.456.
        /// </summary>
        public decimal BestLapTime
        {
            get
            {
                return (m_bestLapTimeMS) * 0.001M;
            }
        }

        /// <summary>
        /// Scales seconds to milliseconds, truncates to int, then scales back, so digits below a
        /// millisecond are dropped: 5432.12345 becomes 5432123 and then 5432.123.
        /// </summary>
        public decimal RaceTime
        {
            get { return (decimal)((int)(m_totalRaceTime*1000)*0.001); }
        }

        public int PenaltiesTimeSec
        {
            get
            {
                return (int) m_penaltiesTime;
            }
        }

        /// <summary>
        /// Recomputed from the status on every read. Disqualified maps to Crashed, and both
        /// NotClassified and DNF map to WasRetired. Any value outside the six listed cases,
        /// including undefined bytes, gives NotInRace.
        /// </summary>
        public RaceStates RaceState
        {
            get
            {
                switch (this.ResultStatus)
                {
                    case F12022_ResultStatus.Disqualified:
                        return RaceStates.Crashed;
                    case F12022_ResultStatus.NotClassified:
                        return RaceStates.WasRetired;
                    case F12022_ResultStatus.DNF:
                        return RaceStates.WasRetired;
                    case F12022_ResultStatus.Retired:
                        return RaceStates.Retired;
                    case F12022_ResultStatus.Finished:
                        return RaceStates.RaceCompleted;
                    case F12022_ResultStatus.Active:
                        return RaceStates.Racing;
                    default:
                        return RaceStates.NotInRace;
                            
                }
            }
        }

        /// <summary>
        /// Reads fields in the exact order and widths of the packet entry, and reordering or
        /// dropping a read misaligns every later field and entry. A short stream makes BinaryReader
        /// throw EndOfStreamException part-way, leaving the fields already read updated.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_position = r.ReadByte();
            m_numLaps = r.ReadByte();
            m_gridPosition = r.ReadByte();
            m_points = r.ReadByte();
            m_numPitStops = r.ReadByte();
            m_resultStatus = r.ReadByte();
            m_bestLapTimeMS = r.ReadUInt32();
            m_totalRaceTime = r.ReadDouble();
            m_penaltiesTime = r.ReadByte();
            m_numPenalties = r.ReadByte();
            m_numTyreStints = r.ReadByte();
            for (int i = 0; i < 8; i++)
            {
                m_tyreStintsActual[i] = r.ReadByte();
            }
            for (int i = 0; i < 8; i++)
            {
                m_tyreStintsVisual[i] = r.ReadByte();
            }
            for (int i = 0; i < 8; i++)
            {
                m_tyreStintsEndLaps[i] = r.ReadByte();
            }
        }

        private void DebugOutput(string message)
        {
        }
    }
}
