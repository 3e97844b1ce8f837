using System;
using System.IO;
using System.Diagnostics;

using SelroLix.Shared;
using SelroLix.Shared.Logging;
using TelemetryEngine;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12023.Enums;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = LapData
    // PacketId    = 2
    // FrameRate   = Variable
    //
    // In deck [Notes]
    //
    public class F12023_Partial_LapData
    {
        /// <summary>
        /// Fields are declared in the order Populate reads them; a change to one must be mirrored
        /// in the other.
        /// </summary>
        private UInt32 m_lastLapTimeMS;                 // uint32	lastLapTimeInMS	                Last lap time in milliseconds
        private UInt32 m_currentLapTimeMS;              // uint32	currentLapTimeInMS	            Current time around the lap in milliseconds
        /// <summary>
        /// Sector times come split into a whole-minute byte plus a millisecond part. The getters
        /// combine them, so 1 minute and 23456 ms give 83.456 s.
        /// </summary>
        private UInt16 m_sector1TimeInMS;               // uint16	sector1TimeInMS	                Sector 1 time milliseconds part
        private byte m_sector1TimeMinutes;              // uint8	sector1TimeMinutes	            Sector 1 whole minute part
        private UInt16 m_sector2TimeInMS;               // uint16	sector2TimeInMS	                Sector 2 time milliseconds part
        private byte m_sector2TimeMinutes;              // uint8	sector2TimeMinutes	            Sector 2 whole minute part
        /// <summary>
        /// UInt16 milliseconds, so a delta cannot exceed 65535 ms (65.535 s).
        /// </summary>
        private UInt16 m_deltaToCarInFrontInMS;         // uint16	deltaToCarInFrontInMS	        Time delta to car in front in milliseconds
        private UInt16 m_deltaToRaceLeaderInMS;         // uint16	deltaToRaceLeaderInMS	        Time delta to race leader in milliseconds
        /// <summary>
        /// Negative before the start line is first crossed. LapDistanceM and TotalSessionDistanceM
        /// report such values as 0.
        /// </summary>
        private float m_lapDistance;                    // float	lapDistance	                    Distance vehicle is around current lap in metres – could
                                                        // be negative if line hasn’t been crossed yet
        private float m_totalDistance;                  // float	totalDistance	                Total distance travelled in session in metres – could
                                                        // be negative if line hasn’t been crossed yet
        private float m_safetyCarDelta;                 // float	safetyCarDelta	                Delta in seconds for safety car
        private byte m_carPosition;                     // uint8	carPosition	                    Car race position
        private byte m_currentLapNum;                   // uint8	currentLapNum	                Current lap number
        private byte m_pitStatus;                       // uint8	pitStatus	                    0 = none, 1 = pitting, 2 = in pit area
        private byte m_numPitStops;                     // uint8	numPitStops	                    Number of pit stops taken in this race
        /// <summary>
        /// Zero-based on the wire; CurrentSectorNumber adds 1 to give 1 to 3.
        /// </summary>
        private byte m_sector;                          // uint8	sector	                        0 = sector1, 1 = sector2, 2 = sector3
        private byte m_currentLapInvalid;               // uint8	currentLapInvalid	            Current lap invalid - 0 = valid, 1 = invalid
        private byte m_penalties;                       // uint8	penalties	                    Accumulated time penalties in seconds to be added
        private byte m_totalWarnings;                   // uint8	totalWarnings	                Accumulated number of warnings issued
        private byte m_cornerCuttingWarnings;           // uint8	cornerCuttingWarnings	        Accumulated number of corner cutting warnings issued
        private byte m_numUnservedDriveThroughPens;     // uint8	numUnservedDriveThroughPens	    Num drive through pens left to serve
        private byte m_numUnservedStopGoPens;           // uint8	numUnservedStopGoPens	        Num stop go pens left to serve
        private byte m_gridPosition;                    // uint8	gridPosition	                Grid position the vehicle started the race in
        private byte m_driverStatus;                    // uint8	driverStatus	                Status of driver - 0 = in garage, 1 = flying lap, 2 = in lap, 3 = out lap, 4 = on track
        private byte m_resultStatus;                    // uint8	resultStatus	                Result status - 0 = invalid, 1 = inactive, 2 = active, 3 = finished, 4 = did not finish, 5 = disqualified, 6 = not classified, 7 = retired
        private byte m_pitLaneTimerActive;              // uint8	pitLaneTimerActive	            Pit lane timing, 0 = inactive, 1 = active
        /// <summary>
        /// Like the pit stop timer, a UInt16 in ms, capped at 65.535 s.
        /// </summary>
        private UInt16 m_pitLaneTimeInLaneInMS;         // uint16	pitLaneTimeInLaneInMS	        If active, the current time spent in the pit lane in ms
        private UInt16 m_pitStopTimerInMS;              // uint16	pitStopTimerInMS	            Time of the actual pit stop in ms
        private byte m_pitStopShouldServePen;           // uint8	pitStopShouldServePen	        Whether the car should serve a penalty at this stop

        //
        // For interpretation
        //

        // Lap time as a std decimal
        public decimal LastLapTime { get { return ((decimal)m_lastLapTimeMS * 0.001M); } }

        public byte CurrentPosition { get { return m_carPosition; } }

        /// <summary>
        /// Widened from a byte. OverrideLapNumber can replace the value until the next Populate
        /// overwrites it.
        /// </summary>
        public UInt16 CurrentLapNumber { get { return m_currentLapNum; } }

        // See deck... these are from 0 to 2, but are (probably) accurate sector indicators
        public byte CurrentSectorNumber { get { return (byte)(m_sector + 1); } }

        //
        public decimal CurrentLapTime { get { return ((decimal)m_currentLapTimeMS * 0.001M); } }

        //
        public decimal CurrentSector1Time { get { return ((60.0M * m_sector1TimeMinutes) + ((decimal)m_sector1TimeInMS * 0.001M)); } }

        //
        public decimal CurrentSector2Time { get { return ((60.0M * m_sector2TimeMinutes) + ((decimal)m_sector2TimeInMS * 0.001M)); } }

        //
        public bool CurrentLapInvalid { get { return m_currentLapInvalid > 0; } }

        // Could be negative if line hasn’t been crossed yet
        // Implement in XAML binding expressions with string formats
        //
        public decimal LapDistanceM { get { return m_lapDistance < 0.0f ? 0.0M : Convert.ToDecimal(m_lapDistance); } }

        // Could be negative if line hasn’t been crossed yet
        // Implement in XAML binding expressions with string formats
        //
        public decimal TotalSessionDistanceM { get { return m_totalDistance < 0.0f ? 0.0M : Convert.ToDecimal(m_totalDistance); } }

        // Status of Pit - 0 = none, 1 = pitting, 2 = in pit area
        public F12023_PitStatus PitStatus { get { return (F12023_PitStatus)m_pitStatus; } }

        /// <summary>
        /// A byte, so at most 255 seconds of pending penalties.
        /// </summary>
        public int PenaltySeconds { get { return m_penalties; } }

        public byte StartingPosition { get { return m_gridPosition; } }

        // In the pits, or in the garage
        public bool InPits
        {
            // True when pitting, in the pit area, or in the garage.
            get
            {
                // The literal 0 converts implicitly to the enum, so this compares the raw pit
                // status byte against 0.
                return PitStatus > 0 || DriverStatus == TelemetryInterfaces.F12023.Enums.F12023_DriverStatus.InGarage;

            } 
        }

        // Delta in seconds for safety car
        // Implement in XAML binding expressions with string formats
        //
        public decimal SafetyCarDelta { get { return Convert.ToDecimal(m_safetyCarDelta); } }

        // Status of driver
        public F12023_DriverStatus DriverStatus { get { return (F12023_DriverStatus)m_driverStatus; } }

        // Finishing status is here
        public F12023_ResultStatus ResultStatus { get { return (F12023_ResultStatus)m_resultStatus; } }

        // Maps a F1 status to std telemetry model
        public RaceStates RaceState { get; private set; }

        /// <summary>
        /// Reads one car's lap record. RaceState is set only here, so it holds default(RaceStates)
        /// until the first call and changes only when the next record is read.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            // Compiled out of release builds. There, a short buffer surfaces as
            // EndOfStreamException from the reads.
            Debug.Assert(PacketLengthEngine.HasEnough(PacketLengthEngine.F12023.LapData, r.BaseStream.Position, r.BaseStream.Length) == true);

            // LastLapTime divides by 1000, so 91234 ms reads as 91.234 s.
            m_lastLapTimeMS = r.ReadUInt32();			    // uint32	lastLapTimeInMS	                Last lap time in milliseconds
            m_currentLapTimeMS = r.ReadUInt32();			// uint32	currentLapTimeInMS	            Current time around the lap in milliseconds
            m_sector1TimeInMS = r.ReadUInt16();			    // uint16	sector1TimeInMS	                Sector 1 time milliseconds part
            m_sector1TimeMinutes = r.ReadByte();			// uint8	sector1TimeMinutes	            Sector 1 whole minute part
            m_sector2TimeInMS = r.ReadUInt16();			    // uint16	sector2TimeInMS	                Sector 2 time milliseconds part
            m_sector2TimeMinutes = r.ReadByte();			// uint8	sector2TimeMinutes	            Sector 2 whole minute part
            m_deltaToCarInFrontInMS = r.ReadUInt16();		// uint16	deltaToCarInFrontInMS	        Time delta to car in front in milliseconds
            m_deltaToRaceLeaderInMS = r.ReadUInt16();		// uint16	deltaToRaceLeaderInMS	        Time delta to race leader in milliseconds
            m_lapDistance = r.ReadSingle();					// float	lapDistance	                    Distance vehicle is around current lap in metres – could
                                                            // be negative if line hasn’t been crossed yet
            m_totalDistance = r.ReadSingle();				// float	totalDistance	                Total distance travelled in session in metres – could
                                                            // be negative if line hasn’t been crossed yet
            m_safetyCarDelta = r.ReadSingle();				// float	safetyCarDelta	                Delta in seconds for safety car
            m_carPosition = r.ReadByte();					// uint8	carPosition	                    Car race position
            m_currentLapNum = r.ReadByte();					// uint8	currentLapNum	                Current lap number
            m_pitStatus = r.ReadByte();					    // uint8	pitStatus	                    0 = none, 1 = pitting, 2 = in pit area
            m_numPitStops = r.ReadByte();					// uint8	numPitStops	                    Number of pit stops taken in this race
            // Stored zero-based; see CurrentSectorNumber.
            m_sector = r.ReadByte();						// uint8	sector	                        0 = sector1, 1 = sector2, 2 = sector3
            m_currentLapInvalid = r.ReadByte();				// uint8	currentLapInvalid	            Current lap invalid - 0 = valid, 1 = invalid
            m_penalties = r.ReadByte();					    // uint8	penalties	                    Accumulated time penalties in seconds to be added
            m_totalWarnings = r.ReadByte();				    // uint8	totalWarnings	                Accumulated number of warnings issued
            m_cornerCuttingWarnings = r.ReadByte();			// uint8	cornerCuttingWarnings	        Accumulated number of corner cutting warnings issued
            m_numUnservedDriveThroughPens = r.ReadByte();	// uint8	numUnservedDriveThroughPens	    Num drive through pens left to serve
            m_numUnservedStopGoPens = r.ReadByte();		    // uint8	numUnservedStopGoPens	        Num stop go pens left to serve
            m_gridPosition = r.ReadByte();					// uint8	gridPosition	                Grid position the vehicle started the race in
            // 0 (in garage) feeds InPits alongside PitStatus.
            m_driverStatus = r.ReadByte();					// uint8	driverStatus	                Status of driver - 0 = in garage, 1 = flying lap, 2 = in lap, 3 = out lap, 4 = on track
            m_resultStatus = r.ReadByte();					// uint8	resultStatus	                Result status - 0 = invalid, 1 = inactive, 2 = active, 3 = finished, 4 = did not finish, 5 = disqualified, 6 = not classified, 7 = retired
            m_pitLaneTimerActive = r.ReadByte();			// uint8	pitLaneTimerActive	            Pit lane timing, 0 = inactive, 1 = active
            m_pitLaneTimeInLaneInMS = r.ReadUInt16();		// uint16	pitLaneTimeInLaneInMS	        If active, the current time spent in the pit lane in ms
            m_pitStopTimerInMS = r.ReadUInt16();			// uint16	pitStopTimerInMS	            Time of the actual pit stop in ms
            m_pitStopShouldServePen = r.ReadByte();		    // uint8	pitStopShouldServePen	        Whether the car should serve a penalty at this stop

            // Unlike RaceState in the final classification record, there is no DNF case here. DNF
            // and any other unmatched status map to Unknown.
            switch (ResultStatus)
            {
                case F12023_ResultStatus.Active: RaceState = RaceStates.InSession; break;
                case F12023_ResultStatus.Finished: RaceState = RaceStates.Finished; break;
                case F12023_ResultStatus.Disqualified: RaceState = RaceStates.Disqualified; break;
                case F12023_ResultStatus.NotClassified: RaceState = RaceStates.NotClassified; break;
                case F12023_ResultStatus.Retired: RaceState = RaceStates.Retired; break;
                default: RaceState = RaceStates.Unknown; break;
            }

            Debug.Assert(PacketLengthEngine.HasNoMore(PacketLengthEngine.F12023.LapData, r.BaseStream.Position, r.BaseStream.Length) == true);
        }

        //
        // Uses for custom session types like LapSessionBest...
        //
        public void OverrideLapNumber(int newLapNumber)
        {
            // The cast keeps only the low 8 bits: 300 becomes 44 and -1 becomes 255. Only the lap
            // number changes, and the next Populate overwrites it.
            m_currentLapNum = (byte)newLapNumber;
        }

        private void DebugOutput(String message)
        {
        }
    }
}
