using SelroLix.Shared;
using System;
using System.Diagnostics;
using System.IO;
using TelemetryEngine;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12023.Enums;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = FinalClassification
    // PacketId    = 8
    // FrameRate   = Once per race, at the end of the race
    //
    // In the packet spec, must cast a few of these from byte to their appropriate type
    //
    public class F12023_Partial_FinalClassificationData
    {
        /// <summary>
        /// Fields follow the wire order Populate reads, one record per car.
        /// </summary>
        private byte m_position;						// uint8		position		    Finishing position
        private byte m_numLaps;							// uint8		numLaps			    Number of laps completed
        private byte m_gridPosition;					// uint8		gridPosition	    Grid position of the car
        private byte m_points;							// uint8		points			    Number of points scored
        private byte m_numPitStops;						// uint8		numPitStops		    Number of pit stops made
        private byte m_resultStatus;					// uint8		resultStatus	    Result status - 0 = invalid, 1 = inactive, 2 = active, 3 = finished, 4 = did not finish, 5 = disqualified, 6 = not classified, 7 = retired
        private UInt32 m_bestLapTimeMS;					// uint32		bestLapTime		    Best lap time of the session in milliseconds
        private double m_totalRaceTime;					// double		totalRaceTime	    Total race time in seconds without penalties
        private byte m_penaltiesTime;					// uint8		penaltiesTime	    Total penalties accumulated in seconds
        private byte m_numPenalties;					// uint8		numPenalties	    Number of penalties applied to this driver
        private byte m_numTyreStints;					// uint8		numTyreStints	    Number of tyres stints up to maximum
        private byte[] m_tyreStintsActual = new byte[8];// uint8		tyreStintsActual[8]	Actual tyres used by this driver
        private byte[] m_tyreStintsVisual = new byte[8];// uint8		tyreStintsVisual[8]	Visual tyres used by this driver
        private byte[] m_tyreStintsEndLaps = new byte[8];//uint8		tyreStintsEndLaps[8]Lap on which the tyre usage ended

        //
        // Pretty close to std Telemetry interpretations
        //

        public byte Position { get { return m_position; } }
        /// <summary>
        /// Widened from a byte, so never above 255.
        /// </summary>
        public UInt16 LapsCompleted { get { return m_numLaps; } }
        public byte StartingPosition { get { return m_gridPosition; } }
        public byte ResultPoints { get { return m_points; } }
        public byte NumPitstops { get { return m_numPitStops; } }
        /// <summary>
        /// Unchecked cast: a byte outside the enum's members passes through unnamed and lands in
        /// RaceState's default branch.
        /// </summary>
        public F12023_ResultStatus ResultStatus { get { return (F12023_ResultStatus)m_resultStatus; } }

        /// <summary>
        /// Milliseconds to seconds: 83456 becomes 83.456.
        /// </summary>
        public decimal BestLapTime { get { return (decimal)m_bestLapTimeMS * 0.001M; } }

        /// <summary>
        /// Scales to ms, truncates toward zero through int, then converts back to seconds:
        /// 5432.1239 becomes 5432.123. The int cast limits this to about 2,147,483 seconds.
        /// </summary>
        public decimal RaceTime { get { return (decimal)((int)(m_totalRaceTime * 1000.0D) * 0.001D); } }

        public int PenaltiesTimeSec { get { return m_penaltiesTime; } }

        //
        public RaceStates RaceState
        {
            get
            {
                // DNF and NotClassified both give NotClassified. Every status not listed gives
                // Unknown.
                switch (ResultStatus)
                {
                    case F12023_ResultStatus.Active: return RaceStates.InSession;
                    case F12023_ResultStatus.Finished: return RaceStates.Finished;
                    case F12023_ResultStatus.Disqualified: return RaceStates.Disqualified;
                    case F12023_ResultStatus.NotClassified: return RaceStates.NotClassified;
                    case F12023_ResultStatus.DNF: return RaceStates.NotClassified;
                    case F12023_ResultStatus.Retired: return RaceStates.Retired;
                    default:
                        return RaceStates.Unknown;
                }
            }
        }

        /// <summary>
        /// Reads one car's final classification record. The length asserts run only in debug
        /// builds.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            Debug.Assert(PacketLengthEngine.HasEnough(PacketLengthEngine.F12023.FinalClassification, r.BaseStream.Position, r.BaseStream.Length) == true);

            m_position = r.ReadByte();			        // uint8	position		    Finishing position
            m_numLaps = r.ReadByte();			        // uint8	numLaps			    Number of laps completed
            m_gridPosition = r.ReadByte();				// uint8	gridPosition	    Grid position of the car
            m_points = r.ReadByte();				    // uint8	points			    Number of points scored
            m_numPitStops = r.ReadByte();				// uint8	numPitStops		    Number of pit stops made
            m_resultStatus = r.ReadByte();				// uint8	resultStatus	    Result status - 0 = invalid, 1 = inactive, 2 = active, 3 = finished, 4 = did not finish, 5 = disqualified, 6 = not classified, 7 = retired
            m_bestLapTimeMS = r.ReadUInt32();			// uint32	bestLapTime		    Best lap time of the session in milliseconds
            // Eight-byte double, the only one in this record.
            m_totalRaceTime = r.ReadDouble();			// double	totalRaceTime	    Total race time in seconds without penalties
            m_penaltiesTime = r.ReadByte();				// uint8	penaltiesTime	    Total penalties accumulated in seconds
            m_numPenalties = r.ReadByte();				// uint8	numPenalties	    Number of penalties applied to this driver
            m_numTyreStints = r.ReadByte();				// uint8	numTyreStints	    Number of tyres stints up to maximum

            // All 8 slots of each stint array are always read, whatever m_numTyreStints holds, so
            // the record keeps its fixed size.
            for (int i = 0; i < 8; i++)
            {
                m_tyreStintsActual[i] = r.ReadByte();	// uint8	tyreStintsActual[8]	Actual tyres used by this driver
            }

            for (int i = 0; i < 8; i++)
            {
                m_tyreStintsVisual[i] = r.ReadByte();	// uint8	tyreStintsVisual[8]	Visual tyres used by this driver
            }

            for (int i = 0; i < 8; i++)
            {
                m_tyreStintsEndLaps[i] = r.ReadByte();	// uint8	tyreStintsEndLaps[8]Lap on which the tyre usage ended
            }

            Debug.Assert(PacketLengthEngine.HasNoMore(PacketLengthEngine.F12023.FinalClassification, r.BaseStream.Position, r.BaseStream.Length) == true);
        }

        private void DebugOutput(String message)
        {
        }
     }
}
