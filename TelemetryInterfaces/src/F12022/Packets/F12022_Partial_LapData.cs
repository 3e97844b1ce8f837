/*
 * Holds one car's live lap state, decoded from a 43-byte packet entry by Populate. Populate reads
 * each field in packet order and then derives RaceState from the result status, so RaceState is a
 * snapshot from the last Populate. The other properties convert the raw fields on every read.
 * Times arrive as integer milliseconds and come out as decimal seconds, and negative distances are
 * reported as zero. OverrideLapNumber can replace the lap number between calls, but the next
 * Populate overwrites it.
 */
using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12022.Enums;
using TelemetryInterfaces.Helpers;

namespace TelemetryInterfaces.F12022.Packets
{
    public class F12022_Partial_LapData
    {
        private uint m_lastLapTimeMS;
        private uint m_currentLapTimeMS;
        private ushort m_sector1TimeInMS;
        private ushort m_sector2TimeInMS;
        private float m_lapDistance;
        private float m_totalDistance;
        private float m_safetyCarDelta;
        private byte m_carPosition;
        private byte m_currentLapNum;
        private byte m_pitStatus;
        private byte m_numPitStops;
        private byte m_sector;
        private byte m_currentLapInvalid;
        private byte m_penalties;
        private byte m_warnings;
        private byte m_numUnservedDriveThroughPens;
        private byte m_numUnservedStopGoPens;
        private byte m_gridPosition;
        private byte m_driverStatus;
        private byte m_resultStatus;
        private byte m_pitLaneTimerActive;
        private ushort m_pitLaneTimeInLaneInMS;
        private ushort m_pitStopTimerInMS;
        private byte m_pitStopShouldServePen;
        
        public decimal LastLapTime
        {
            get { return m_lastLapTimeMS * 0.001M; }
        }

        public byte CurrentPosition
        {
            get { return m_carPosition; }
        }

        /// <summary>
        /// Widens the single-byte lap number, so the value never exceeds 255.
        /// </summary>
        public ushort CurrentLapNumber
        {
            get { return m_currentLapNum; }
        }

        /// <summary>
        /// The raw sector index is zero-based, so adding one gives 1 for the first sector and 2 for
        /// the second.
        /// </summary>
        public byte CurrentSectorNumber
        {
            get { return (byte) (m_sector + 1); }
        }

        public decimal CurrentLapTime
        {
            get { return m_currentLapTimeMS * 0.001M; }
        }

        public decimal CurrentSector1Time
        {
            get { return m_sector1TimeInMS * 0.001M; }
        }

        public decimal CurrentSector2Time
        {
            get { return m_sector2TimeInMS * 0.001M; }
        }

        /// <summary>
        /// Any non-zero byte counts as invalid, not only 1.
        /// </summary>
        public bool CurrentLapInvalid
        {
            get { return m_currentLapInvalid > 0; }
        }

        /// <summary>
        /// Negative raw distances are reported as 0, e.g. -120.5 gives 0, while 350.25 passes
        /// through as a decimal.
        /// </summary>
        public decimal LapDistanceM
        {
            get { return m_lapDistance < 0 ? 0 : (decimal) m_lapDistance; }
        }

        public decimal TotalSessionDistanceM
        {
            get { return m_totalDistance < 0 ? 0 : (decimal) m_totalDistance; }
        }

        public F12022_PitStatus PitStatus
        {
            get { return (F12022_PitStatus) m_pitStatus; }
        }

        public int PenaltySeconds
        {
            get
            {
                return m_penalties;
            }
        }

        public byte StartingPosition
        {
            get { return m_gridPosition;}
        }

        /// <summary>
        /// True whenever the pit status is anything but None. It is also true when the driver
        /// status is InGarage, even if the pit status is None.
        /// </summary>
        public bool InPits
        {
            get { return PitStatus != F12022_PitStatus.None || DriverStatus == F12022_DriverStatus.InGarage; }
        }

        public decimal SafetyCarDelta
        {
            get { return (decimal) m_safetyCarDelta; }
        }

        public F12022_DriverStatus DriverStatus
        {
            get{return (F12022_DriverStatus) m_driverStatus;}
        }

        public F12022_ResultStatus ResultStatus
        {
            get { return (F12022_ResultStatus) m_resultStatus; }
        }

        public RaceStates RaceState { get; private set; }

        /// <summary>
        /// Consumes 43 bytes in packet order, and every read must keep its place and width, or all
        /// later fields and the next car's entry shift.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_lastLapTimeMS = r.ReadUInt32();
            m_currentLapTimeMS = r.ReadUInt32();
            m_sector1TimeInMS = r.ReadUInt16();
            m_sector2TimeInMS = r.ReadUInt16();
            m_lapDistance = r.ReadSingle();
            m_totalDistance = r.ReadSingle();
            m_safetyCarDelta = r.ReadSingle();
            m_carPosition = r.ReadByte();
            m_currentLapNum = r.ReadByte();
            m_pitStatus = r.ReadByte();
            m_numPitStops = r.ReadByte();
            m_sector = r.ReadByte();
            m_currentLapInvalid = r.ReadByte();
            m_penalties = r.ReadByte();
            m_warnings = r.ReadByte();
            m_numUnservedDriveThroughPens = r.ReadByte();
            m_numUnservedStopGoPens = r.ReadByte();
            m_gridPosition = r.ReadByte();
            m_driverStatus = r.ReadByte();
            m_resultStatus = r.ReadByte();
            m_pitLaneTimerActive = r.ReadByte();
            m_pitLaneTimeInLaneInMS = r.ReadUInt16();
            m_pitStopTimerInMS = r.ReadUInt16();
            m_pitStopShouldServePen = r.ReadByte();
            
            
            // Uses the same mapping as the final classification data. Active gives Racing,
            // Finished gives RaceCompleted, Disqualified gives Crashed, NotClassified and DNF give
            // WasRetired, Retired gives Retired, and every other status gives NotInRace. It runs
            // last because it depends on m_resultStatus read above.
            RaceState = this.ResultStatus == F12022_ResultStatus.Active ?
                RaceStates.Racing :
                this.ResultStatus == F12022_ResultStatus.Finished ?
                    RaceStates.RaceCompleted :
                    this.ResultStatus == F12022_ResultStatus.Disqualified ?
                        RaceStates.Crashed :
                        this.ResultStatus == F12022_ResultStatus.NotClassified ?
                            RaceStates.WasRetired :
                            this.ResultStatus == F12022_ResultStatus.Retired ?
                                RaceStates.Retired :
                                this.ResultStatus == F12022_ResultStatus.DNF?
                                    RaceStates.WasRetired:
                                    RaceStates.NotInRace;
        }

        /// <summary>
        /// Casts without a range check, so in the default unchecked context only the low 8 bits
        /// survive: 256 becomes 0. RaceState and the other fields are left as they are.
        /// </summary>
        public void OverrideLapNumber(int newLapNumber)
        {
            m_currentLapNum = (byte) newLapNumber;
        }

        private void DebugOutput(string message)
        {
        }
    }
}
