/*
 * Parses a timings packet with session-level split times and 32 participant timing records, then
 * writes positions, lap and sector times, car names and the race order into the shared Telemetry.
 * Populate validates the stream length and the final position around a fixed read order, reusing
 * record objects between packets. UpdateTelemetry rebuilds telemetry.RaceOrder on each call and
 * takes car and class names from lookups filled by the vehicle and class-name packets, so names
 * appear only once those lookups hold the matching ids. It also sets each driver's current lap and
 * sector, which the time-stats packet reads afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces.PCARS2.Packets
{
    public class PCARS2_Packet_sTimingsData : PCARS2_PacketBase
    {
        #region Timings Properties

        public sbyte NumParticipants { get; set; }

        public uint ParticipantsChangedTimestamp { get; set; }

        public decimal EventTimeRemaining { get; set; }

        public decimal SplitTimeAhead { get; set; }

        public decimal SplitTimeBehind { get; set; }

        public decimal SplitTime { get; set; }

        /// <summary>
        /// Holds 32 entries after the first Populate; slots beyond NumParticipants still hold
        /// records, but UpdateTelemetry ignores them.
        /// </summary>
        public List<PCARS2_sParticipantInfo> Participants = new List<PCARS2_sParticipantInfo>();

        // The local participant's index("first" viewed participant in splitscreen).
        public ushort sLocalParticipantIndex { get; set; }

        // A tick count that increases when the simulation is advancing
        public uint sTicksCount { get; set; }

        #endregion

        public void Populate(BinaryReader r)
        {
            if (r.BaseStream.Length != PCARS2_PacketBase._PACKET_TIMINGS_DATA_SIZE_)
                throw new System.IO.InvalidDataException(string.Format("PCARS2_Struct_sTimingsData(r): Unexpected stream length! {0} != {1}", r.BaseStream.Length, _PACKET_TIMINGS_DATA_SIZE_));
            PopulateHeader(r);
            if (r.BaseStream.Position != PCARS2_PacketConstants._PACKET_HEADER_SIZE_)
                throw new System.Exception("PCARS2_Struct_sTimingsData(r): Unexpected stream position, expected header to have been read!");
            NumParticipants = r.ReadSByte();
            ParticipantsChangedTimestamp = r.ReadUInt32();
            // The explicit float-to-decimal conversion keeps at most seven significant digits of
            // each time.
            EventTimeRemaining = (decimal)r.ReadSingle();
            SplitTimeAhead = (decimal)r.ReadSingle();
            SplitTimeBehind = (decimal)r.ReadSingle();
            SplitTime = (decimal)r.ReadSingle();
            for (int p = 0; p < 32; p++)
            {
                byte index = 0;
                // Partial packet indices 0 and 1 give array indices 0 to 31, and index 2 gives 32
                // to 63.
                if (this.PartialPacketIndex > 1)
                {
                    index = (byte)((this.PartialPacketIndex - 1) * 32);
                }
                index = (byte)(index + p);
                PCARS2_sParticipantInfo Part = null;
                if (Participants.Count <= p)
                {
                    Part = new PCARS2_sParticipantInfo();
                    Participants.Add(Part);
                }
                else
                    Part = this.Participants[p];
                Part.Populate(r, index);
            }
            // These two fields follow the 32 records, so the loop must consume exactly 32 × 32
            // bytes before them.
            sLocalParticipantIndex = r.ReadUInt16();
            sTicksCount = r.ReadUInt32();
            if (r.BaseStream.Position != _PACKET_TIMINGS_DATA_SIZE_)
                throw new InvalidDataException(string.Format("PCARS2_Struct_sTimingsData(r): Unexpected stream position! {0} != {1}", r.BaseStream.Position, _PACKET_TIMINGS_DATA_SIZE_));
        }

        public void UpdateTelemetry(Telemetry telemetry, 
                                    Dictionary<ushort, PCARS2_sVehicleInfo> vehicleInfo, 
                                    Dictionary<uint, string> classInfo)
        {
            //
            // NumParticipants is the number of 'active' cars/drivers in the session,
            // it is total including the player car and AI.
            //

            telemetry.SessionInfo.SessionNumPlayers = (int)NumParticipants;

            // EventTimeRemaining is the amount of time left in the session, used in timed session (0 on other session types)
            telemetry.SessionInfo.SessionTimeRemaining = EventTimeRemaining;
            // Depends on SessionNumLaps already holding a value; zero laps is treated as a timed
            // session.
            telemetry.SessionInfo.IsTimeBasedSession = telemetry.SessionInfo.SessionNumLaps == 0;

            // Every slot is cleared first, so a position that no active driver claims in this
            // packet ends up null.
            Array.Clear(telemetry.RaceOrder, 0, telemetry.RaceOrder.Length); //clear race order
            for (int i = 0; i < Participants.Count; i++)
            {
                // A NumParticipants of 0 or less stops the loop at the first record, leaving
                // RaceOrder empty.
                if (i >= telemetry.SessionInfo.SessionNumPlayers) //Split screen and offline with AI includes driver slots that don't have drivers in them
                    break;

                PCARS2_sParticipantInfo ParticipantInfo = Participants[i];
                // A record with position 0 or a clear active bit is skipped without touching its
                // driver.
                if (ParticipantInfo.Position <= 0 || !ParticipantInfo.IsActive)
                    continue;

                //Create slot for driver if it doesn't exist
                if (!telemetry.Drivers.ContainsKey(ParticipantInfo.DriverID))
                    telemetry.Drivers.Add(ParticipantInfo.DriverID, new Driver(ParticipantInfo.DriverID, "Driver " + ParticipantInfo.DriverID, false));
                Driver driver = telemetry.Drivers[ParticipantInfo.DriverID];
                // DriverID is a string, so the local index is compared as its decimal text. With
                // local index 0, a record that has no multiplayer index at array slot 0 counts as
                // the player.
                driver.IsPlayer = ParticipantInfo.DriverID == sLocalParticipantIndex.ToString();

                //set position x, y, z (this is not available on other drivers in split-screen, and not sure why this condition check needs to be here)
                if (!driver.IsPlayer)
                {
                    // Coordinates are copied only for non-player drivers; the player's X, Y and Z
                    // are left unchanged here.
                    driver.X = ParticipantInfo.X;
                    driver.Y = ParticipantInfo.Y;
                    driver.Z = ParticipantInfo.Z;
                }

                //Names
                driver.Car.CarID = ParticipantInfo.CarID.ToString();
                // Name and class are filled only when the vehicle lookup holds this CarID;
                // otherwise the driver keeps its previous CarName and class.
                if (vehicleInfo != null
                    && vehicleInfo.Count > 0
                    && vehicleInfo.ContainsKey(ParticipantInfo.CarID))
                {
                    PCARS2_sVehicleInfo vehicleInfoFromVehiceInfoPacket = vehicleInfo[ParticipantInfo.CarID];
                    driver.Car.CarName = vehicleInfoFromVehiceInfoPacket.Name == null 
                        ? string.Empty 
                        : vehicleInfoFromVehiceInfoPacket.Name;
                    driver.Car.ClassID = vehicleInfoFromVehiceInfoPacket.Class.ToString();
                    // The class name needs a second lookup keyed by the vehicle's class id, and a
                    // null name becomes an empty string.
                    if (classInfo != null && classInfo.ContainsKey(vehicleInfoFromVehiceInfoPacket.Class))
                        driver.Car.ClassName = classInfo[vehicleInfoFromVehiceInfoPacket.Class] == null 
                            ? string.Empty 
                            : classInfo[vehicleInfoFromVehiceInfoPacket.Class];
                }

                //other driver attributes
                driver.LapDistanceM = (decimal)ParticipantInfo.LapDistance;
                driver.InPits = ParticipantInfo.InPits;
                driver.RaceState = ParticipantInfo.RaceState;

                // Lap entries are keyed by the current lap number, so each packet updates the lap
                // in progress.
                LapInfo lapInfo = driver.GetOrCreateLapInfo((int)ParticipantInfo.CurrentLap);

                //sectors
                lapInfo.LapTime = ParticipantInfo.CurrentTime;
                // CurrentSector is the packet's zero-based sector plus one, so a value above 3
                // matches no case and no sector time is written.
                switch (ParticipantInfo.CurrentSector)
                {
                    case 1:
                        lapInfo.Sector1Time = ParticipantInfo.CurrentSectorTime;
                        break;
                    case 2:
                        lapInfo.Sector2Time = ParticipantInfo.CurrentSectorTime;
                        break;
                    case 3:
                        lapInfo.Sector3Time = ParticipantInfo.CurrentSectorTime;
                        break;
                }

                driver.CurrentLapNum = (int)ParticipantInfo.CurrentLap;
                driver.CurrentSectorNum = ParticipantInfo.CurrentSector;
                driver.CurrentPosition = (int)ParticipantInfo.Position;
                driver.CurrentLapTime = ParticipantInfo.CurrentTime;
                driver.CurrentLapInvalid = ParticipantInfo.Invalid;
                // These are copied from the lap entry, so sectors not yet reached this lap keep
                // whatever that entry already held.
                driver.CurrentSector1Time = lapInfo.Sector1Time;
                driver.CurrentSector2Time = lapInfo.Sector2Time;
                driver.CurrentSector3Time = lapInfo.Sector3Time;
                // Position is 1-based and capped at 64, and the bounds check keeps it within
                // RaceOrder. If two drivers report the same position, the later one keeps the
                // slot.
                if (driver.CurrentPosition > 0 && driver.CurrentPosition <= telemetry.RaceOrder.Length)
                    telemetry.RaceOrder[driver.CurrentPosition - 1] = driver;
                if (driver.IsPlayer)
                {
                    // The session race state follows the local player only.
                    telemetry.SessionInfo.RaceState = driver.RaceState;
                }
            }
        }
    }
}
