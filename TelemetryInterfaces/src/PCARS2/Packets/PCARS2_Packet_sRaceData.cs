/*
 * Decodes one fixed-size race-data packet into lap times, track names and a packed session-length
 * field, then copies them into a shared telemetry object. Populate must run before Update: it
 * checks the stream length, reads the header through the base class, reads the body in a fixed
 * order and checks the end position. Update rounds the track length, rebuilds the telemetry track
 * only when that length changes, and copies the world and personal bests and the session length
 * settings.
 */
using System;
using System.IO;
using static TelemetryInterfaces.PCARS2.Helpers.PCARS2_Encoding;
using static TelemetryInterfaces.PCARS2.Helpers.PCARS2_StringHelper;
using Telemetry = TelemetryEngine.Telemetry.Telemetry;

namespace TelemetryInterfaces.PCARS2.Packets
{
    public class PCARS2_Packet_sRaceData : PCARS2_PacketBase
    {
        /// <summary>
        /// Lap and sector times are kept as raw floats and turned into Decimal only when the public
        /// properties below are read.
        /// </summary>
        private float sWorldFastestLapTime;
        private float sPersonalFastestLapTime;
        private float sPersonalFastestSector1Time;
        private float sPersonalFastestSector2Time;
        private float sPersonalFastestSector3Time;
        private float sWorldFastestSector1Time;
        private float sWorldFastestSector2Time;
        private float sWorldFastestSector3Time;
        private float sTrackLength;
        public String sTrackLocation { get; private set; } = "";
        public String sTrackVariation { get; private set; } = "";
        public String sTranslatedTrackLocation { get; private set; } = "";
        public String sTranslatedTrackVariation { get; private set; } = "";
        /// <summary>
        /// Packed field: one mask bit says whether the event is timed or lap-based, and the bits
        /// under the lap mask hold either the lap count or the duration.
        /// </summary>
        private UInt16 sLapsTimeInEvent;
        public SByte EnforcedPitStopLap { get; private set; }

        /// <summary>
        /// The float-to-Decimal cast runs on every read, and it throws OverflowException if the
        /// float is NaN or infinite.
        /// </summary>
        public Decimal WorldFastestLapTime { get { return (Decimal)sWorldFastestLapTime; } }
        public Decimal PersonalFastestLapTime { get { return (Decimal)sPersonalFastestLapTime; } }
        public Decimal PersonalFastestSector1Time { get { return (Decimal)sPersonalFastestSector1Time; } }
        public Decimal PersonalFastestSector2Time { get { return (Decimal)sPersonalFastestSector2Time; } }
        public Decimal PersonalFastestSector3Time { get { return (Decimal)sPersonalFastestSector3Time; } }
        public Decimal WorldFastestSector1Time { get { return (Decimal)sWorldFastestSector1Time; } }
        public Decimal WorldFastestSector2Time { get { return (Decimal)sWorldFastestSector2Time; } }
        public Decimal WorldFastestSector3Time { get { return (Decimal)sWorldFastestSector3Time; } }
        public bool IsTimedSession { get { return (sLapsTimeInEvent & PCARS2_RaceStateFlags.SRD_EVENT_TIME_OR_LAP_MASK) > 0; } }
        /// <summary>
        /// Lap-based events return the masked count, and timed events return 0, so a consumer sees
        /// only one of NumLaps and SessionDurationMins as non-zero.
        /// </summary>
        public UInt16 NumLaps { get { return !IsTimedSession ? (UInt16)(sLapsTimeInEvent & PCARS2_RaceStateFlags.SRD_EVENT_NUM_LAPS_MASK) : (UInt16)0; } }
        /// <summary>
        /// The masked value counts five-minute steps, so a masked value of 12 gives 60 minutes.
        /// </summary>
        public Int32 SessionDurationMins { get { return IsTimedSession ? (Int32)((sLapsTimeInEvent & PCARS2_RaceStateFlags.SRD_EVENT_NUM_LAPS_MASK) * 5) : 0; } }

        /// <summary>
        /// PCARS2_Struct_sRaceData(r)
        /// </summary>
        /// <param name="r"></param>
        public void Populate(BinaryReader r)
        {
            // The packet must be exactly the expected size, and this check runs before any byte is
            // read.
            if (r.BaseStream.Length != _PACKET_RACE_DATA_SIZE_) throw new InvalidDataException(String.Format("PCARS2_Struct_sRaceData(r): Unexpected stream length! {0} != {1}", r.BaseStream.Length, _PACKET_RACE_DATA_SIZE_));

            this.PopulateHeader(r);

            // The body offsets assume the header ends exactly at the header size, otherwise every
            // field below would be read from the wrong position.
            if (r.BaseStream.Position != PCARS2_PacketConstants._PACKET_HEADER_SIZE_) throw new Exception("PCARS2_Packet_sRaceData(r): Unexpected stream position, expected header to have been read!");

            this.sWorldFastestLapTime = r.ReadSingle();
            this.sPersonalFastestLapTime = r.ReadSingle();
            this.sPersonalFastestSector1Time = r.ReadSingle();
            this.sPersonalFastestSector2Time = r.ReadSingle();
            this.sPersonalFastestSector3Time = r.ReadSingle();
            this.sWorldFastestSector1Time = r.ReadSingle();
            this.sWorldFastestSector2Time = r.ReadSingle();
            this.sWorldFastestSector3Time = r.ReadSingle();
            this.sTrackLength = r.ReadSingle();
            // Each name fills a fixed 64-byte slot that goes through CleanString, so the four
            // names together take 256 bytes.
            this.sTrackLocation = CleanString(r.ReadBytes(64));
            this.sTrackVariation = CleanString(r.ReadBytes(64));
            this.sTranslatedTrackLocation = CleanString(r.ReadBytes(64));
            this.sTranslatedTrackVariation = CleanString(r.ReadBytes(64));
            this.sLapsTimeInEvent = r.ReadUInt16();
            this.EnforcedPitStopLap = r.ReadSByte();
            // This read only moves the position past the last byte, and its value is discarded.
            byte sTerrainMaterialsTotal = r.ReadByte();

            // This confirms that the body was read to the exact end of the packet.
            if (r.BaseStream.Position != _PACKET_RACE_DATA_SIZE_) throw new InvalidDataException(String.Format("PCARS2_Struct_sRaceData(r): Unexpected stream position! {0} != {1}", r.BaseStream.Position, _PACKET_RACE_DATA_SIZE_));
        }

        /// <summary>
        /// PCARS2_Feature_RaceData_Extract_Telemetry()
        /// </summary>
        /// <param name="telemetry"></param>
        /// <param name="game"></param>
        public void Update(Telemetry telemetry, TelemetryEngine.Telemetry.GameInterfaces game)
        {
            // The length is rounded to three decimals: 5891.2346 becomes 5891234.6, plus 0.5 gives
            // 5891235.1, truncated to 5891235, times 0.001 gives 5891.235.
            decimal trackLength = (Decimal)(Int32)((this.sTrackLength * 1000) + 0.5) * 0.001m;

            // resolve track from track length
            if (telemetry.Track.TrackLength != trackLength)
            {
                (Boolean OK, String TrackName, String VariationName) trackDetails = PCARS1.Helpers.PCARS1_TrackHelper.ResolveTrackFromLength(game, trackLength);
                // Replacing the whole Track object drops any earlier map reference, which is why
                // the map is resolved again on the next line. The displayed names are the
                // translated ones.
                telemetry.Track = new TelemetryEngine.Telemetry.Track
                {
                    TrackLength = trackLength,
                    TrackName = this.sTranslatedTrackLocation,
                    VariationName = this.sTranslatedTrackVariation,
                };
                // The map lookup uses the names resolved from the length when a track name was
                // found. Otherwise it falls back to the untranslated packet names, and the
                // variation follows the same test on TrackName.
                telemetry.Track.TrackMapReference = TelemetryInterfaces.Helpers.Utils.ResolveTrackMapReference(game, new TelemetryEngine.Telemetry.Track { TrackLength = trackLength, TrackName = String.IsNullOrEmpty(trackDetails.TrackName) ? this.sTrackLocation : trackDetails.TrackName, VariationName = String.IsNullOrEmpty(trackDetails.TrackName) ? this.sTrackVariation : trackDetails.VariationName });
            }

            // session bests
            telemetry.SessionInfo.WorldBest.UpdateTiming(
                trackIdentifier: 0,
                lapTime: this.WorldFastestLapTime,
                sector1: this.WorldFastestSector1Time,
                sector2: this.WorldFastestSector2Time,
                sector3: this.WorldFastestSector3Time,
                isInvalidated: false
                );
            // Personal bests are stored with the same fixed track identifier 0 and are never
            // marked invalid.
            telemetry.SessionInfo.PersonalBest.UpdateTiming(
                trackIdentifier: 0,
                lapTime: this.PersonalFastestLapTime,
                sector1: this.PersonalFastestSector1Time,
                sector2: this.PersonalFastestSector2Time,
                sector3: this.PersonalFastestSector3Time,
                isInvalidated: false
                );

            // session data
            telemetry.SessionInfo.SessionNumLaps = NumLaps;
            telemetry.SessionInfo.SessionDurationMins = SessionDurationMins;
            // The signed byte is copied unchanged, so any sentinel the packet uses for no enforced
            // stop passes straight through.
            telemetry.SessionInfo.EnforcedPitStopLap = EnforcedPitStopLap;
        }
    }
}
