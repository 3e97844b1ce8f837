/*
 * Decodes one 32-byte participant timing record and exposes its packed bit fields as plain values.
 * Several bytes hold two values each: sSector carries the sector and fractional world-position
 * bits, sRacePosition the position and an active flag, sCarIndex the car id and a human flag, and
 * sRaceState the race state and an invalid-lap flag. Populate must run before any property is
 * read, and the caller supplies the array index used as a driver id when no multiplayer index is
 * present.
 */
using System.IO;
using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces.PCARS2.Packets
{
    public class PCARS2_sParticipantInfo
    {
        private const int _SIZE_ = 32;

        private short[] sWorldPosition = new short[3];
        private short[] sOrientation = new short[3];
        private ushort sCurrentLapDistance;
        private byte sRacePosition;
        private byte sSector;
        private byte sHighestFlag;
        private byte sPitModeSchedule;
        private ushort sCarIndex;
        private byte sRaceState;
        private byte sCurrentLap;
        private float sCurrentTime;
        private float sCurrentSectorTime;
        private ushort sMPParticipantIndex;
        
        /// <summary>
        /// assigned by the telemetry engine, to assist in identifying a driver slot within one PCARS2_Packet_sTimingsData packet (cannot be determined directly from the packet payload)
        /// </summary>
        private byte _participantArrayIndex;
        private short _rawWorldPositionX { get { return sWorldPosition[0]; } }
        private short _rawWorldPositionY { get { return sWorldPosition[1]; } }
        private short _rawWorldPositionZ { get { return sWorldPosition[2]; } }
        /// <summary>
        /// Bits 4–5 and bits 6–7 of sSector add quarter-unit precision to X and Z.
        /// </summary>
        private byte _rawWorldPositionX2 { get { return (byte)((sSector & 0x30) >> 4); } }
        private byte _rawWorldPositionZ2 { get { return (byte)((sSector & 0xC0) >> 6); } }

        /// <summary>
        /// Example: raw X 100 with sSector 0x21 gives (0x21 &amp; 0x30) &gt;&gt; 4 = 2, so X = 100
        /// + 2 × 0.25 = 100.5. The same byte yields sector 2. Y has no fractional bits.
        /// </summary>
        public float X { get { return _rawWorldPositionX + (_rawWorldPositionX2 * 0.25f); } }
        public float Y { get { return _rawWorldPositionY; } }
        public float Z { get { return _rawWorldPositionZ + (_rawWorldPositionZ2 * 0.25f); } }

        public short OrientationX { get { return sOrientation[0]; } }
        public short OrientationY { get { return sOrientation[1]; } }
        public short OrientationZ { get { return sOrientation[2]; } }

        public ushort LapDistance { get { return sCurrentLapDistance; } }

        private byte _positionRaw
        {
            get
            {
                // The low seven bits hold the position, and the top bit is the active flag.
                return (byte)(this.sRacePosition & 0x7F);
            }
        }

        public byte Position
        {
            get
            {
                // Values 65 to 127 are clamped to 64. Example: 0x85 gives position 5 with IsActive
                // true.
                return (byte)((_positionRaw > 64) ? 64 : _positionRaw);
            }
        }

        public bool IsActive { get { return (this.sRacePosition & 0x80) > 0; } }

        /// <summary>
        /// The low nibble is zero-based, so a stored 0 becomes sector 1.
        /// </summary>
        public byte CurrentSector { get { return (byte)((this.sSector & 0xF) + 1); } }

        /// <summary>
        /// sHighestFlag holds the flag in its low nibble and its reason in the high nibble;
        /// sPitModeSchedule below is split the same way.
        /// </summary>
        public byte Flag { get { return (byte)(this.sHighestFlag & 0xF); } }

        public byte FlagReason { get { return (byte)((this.sHighestFlag & 0xF0) >> 4); } }

        public byte PitMode { get { return (byte)(this.sPitModeSchedule & 0xF); } }

        public byte PitSchedule { get { return (byte)((this.sPitModeSchedule & 0xF0) >> 4); } }

        /// <summary>
        /// Any nonzero pit mode counts as being in the pits.
        /// </summary>
        public bool InPits { get { return PitMode > 0; } }
        
        /// <summary>
        /// The low 15 bits are the car id used to find vehicle info, and the top bit marks a human
        /// driver.
        /// </summary>
        public ushort CarID { get { return (ushort)(this.sCarIndex & 0x7FFF); } }

        public bool IsHuman { get { return (this.sCarIndex & 0x8000) > 0; } }

        public byte _raceStateRaw {
            // The low three bits are the race state, and bit 3 is the invalid-lap flag.
            get { return (byte)(this.sRaceState & 0x07); }        
        }

        public bool Invalid {
            get { return (this.sRaceState & 0x08) > 0; }
        }

        public RaceStates RaceState
        {
            get
            {
                // Codes 0 and 7 fall through to NotStarted.
                switch (_raceStateRaw)
                {
                    case 1: return RaceStates.Racing;
                    case 2: return RaceStates.Finished;
                    case 3: return RaceStates.Disqualified;
                    case 4: return RaceStates.Retired;
                    case 5: return RaceStates.DNF;
                    case 6: return RaceStates.Pitting;
                }
                return RaceStates.NotStarted;
            }
        }

        public byte CurrentLap { get { return this.sCurrentLap; } }

        public decimal CurrentTime { get { return (decimal)this.sCurrentTime; } }

        public decimal CurrentSectorTime { get { return (decimal)this.sCurrentSectorTime; } }
        
        public string DriverID
        {
            get
            {
                // The field is unsigned, so this branch runs only when the multiplayer index is 0,
                // and then the slot's array index is used instead. The stats record follows the
                // same rule, so both packets key the same Driver.
                if (sMPParticipantIndex <= 0)
                    return _participantArrayIndex.ToString();
                return sMPParticipantIndex.ToString();
            }
        }

        public void Populate(BinaryReader r, byte participantArrayIndex)
        {
            long offset = r.BaseStream.Position;
            this._participantArrayIndex = participantArrayIndex; // see comment for _participantArrayIndex
            // The arrays are replaced on each call rather than overwritten in place.
            this.sWorldPosition = new short[3];
            this.sWorldPosition[0] = r.ReadInt16();
            this.sWorldPosition[1] = r.ReadInt16();
            this.sWorldPosition[2] = r.ReadInt16();
            this.sOrientation = new short[3];
            this.sOrientation[0] = r.ReadInt16();
            this.sOrientation[1] = r.ReadInt16();
            this.sOrientation[2] = r.ReadInt16();
            this.sCurrentLapDistance = r.ReadUInt16();
            this.sRacePosition = r.ReadByte();
            this.sSector = r.ReadByte();
            this.sHighestFlag = r.ReadByte();
            this.sPitModeSchedule = r.ReadByte();
            this.sCarIndex = r.ReadUInt16();
            this.sRaceState = r.ReadByte();
            this.sCurrentLap = r.ReadByte();
            this.sCurrentTime = r.ReadSingle();
            this.sCurrentSectorTime = r.ReadSingle();
            this.sMPParticipantIndex = r.ReadUInt16();
            // Checks that the fields add up to exactly 32 bytes from where this record began.
            if (r.BaseStream.Position - offset != _SIZE_)
                throw new System.Exception("PCARS2_Struct_sParticipantInfo(r): Unexpected stream position!");
        }
    }
}
