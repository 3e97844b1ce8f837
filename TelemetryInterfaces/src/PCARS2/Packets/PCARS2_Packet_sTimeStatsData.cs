/*
 * Parses a time-stats packet of per-participant best and last lap and sector times and folds them
 * into the shared Telemetry drivers. Populate checks the stream size, then reads the header, a
 * timestamp and 32 fixed 32-byte participant records, reusing the same record objects across
 * packets. UpdateTelemetry relies on each Driver's CurrentSectorNum and CurrentLapNum, which the
 * timings packet sets, to decide which lap and sector a "last sector" time belongs to. Timings
 * should therefore be applied before this packet for the values to land in the right place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces.PCARS2.Packets
{
    public class PCARS2_Packet_sTimeStatsData : PCARS2_PacketBase
    {
        public uint sParticipantsChangedTimestamp { get; set; }

        /// <summary>
        /// Filled on the first Populate and kept at 32 entries afterwards; later packets overwrite
        /// the existing objects in place.
        /// </summary>
        public List<PCARS2_sParticipantStatsInfo> Participants =
            new List<PCARS2_sParticipantStatsInfo>();
        
        public void Populate(BinaryReader r)
        {
            // The whole packet must be in the stream before parsing; a short or oversized buffer
            // is rejected rather than read partially.
            if (r.BaseStream.Length != _PACKET_TIME_STATS_DATA_SIZE_)
                throw new InvalidDataException(string.Format("PCARS2_Struct_sTimeStatsData(r): Unexpected stream length! {0} != {1}", r.BaseStream.Length, _PACKET_TIME_STATS_DATA_SIZE_));
            PopulateHeader(r);
            if (r.BaseStream.Position != PCARS2_PacketConstants._PACKET_HEADER_SIZE_)
                throw new Exception("PCARS2_Struct_sTimeStatsData(r): Unexpected stream position, expected header to have been read!");
            sParticipantsChangedTimestamp = r.ReadUInt32();
            // Always exactly 32 records per packet, whether or not each slot holds a car.
            for (int p = 0; p < 32; p++)
            {
                byte index = 0;
                // Partial packet indices 0 and 1 both map to slot offset 0, and index 2 gives 32,
                // so record p = 5 gets array index 37. That array index is only used as a driver
                // identity when a record carries no multiplayer index.
                if (this.PartialPacketIndex > 1)
                {
                    index = (byte)((this.PartialPacketIndex - 1) * 32);
                }
                index = (byte)(index + p);
                PCARS2_sParticipantStatsInfo Part = null;
                // The list grows only on first use; the record objects are reused on later calls.
                if (Participants.Count <= p)
                {
                    Part = new PCARS2_sParticipantStatsInfo();
                    Participants.Add(Part);
                }
                else
                    Part = this.Participants[p];
                Part.Populate(r, index);
            }
            // Confirms that the header, the timestamp and the 32 records consumed exactly the
            // declared packet size.
            if (r.BaseStream.Position != _PACKET_TIME_STATS_DATA_SIZE_)
                throw new System.IO.InvalidDataException(string.Format("PCARS2_Struct_sTimeStatsData(r): Unexpected stream position! {0} != {1}", r.BaseStream.Position, _PACKET_TIME_STATS_DATA_SIZE_));
        }

        public void UpdateTelemetry(Telemetry telemetry)
        {
            // Drivers are created here with a placeholder name if the timings packet has not yet
            // introduced them.
            for (int i = 0; i < Participants.Count; i++)
            {
                PCARS2_sParticipantStatsInfo ParticipantInfo = Participants[i];

                //Create slot for driver if it doesn't exist
                Driver driver;
                if (!telemetry.Drivers.ContainsKey(ParticipantInfo.DriverID))
                {
                    telemetry.Drivers.Add(ParticipantInfo.DriverID, new Driver(ParticipantInfo.DriverID, "Driver " + ParticipantInfo.DriverID, false));
                }
                // LastSectorTime is the sector just finished. While a driver is in sector 2 it is
                // sector 1's time, in sector 3 it is sector 2's, and in sector 1 it is the
                // previous lap's sector 3. A zero time is ignored for sectors 1 and 2, so it
                // cannot blank a stored split.
                driver = telemetry.Drivers[ParticipantInfo.DriverID];

                //current sector
                if (driver.CurrentSectorNum == 2
                    && ParticipantInfo.LastSectorTime > 0)
                    driver.GetOrCreateLapInfo(driver.CurrentLapNum).Sector1Time = ParticipantInfo.LastSectorTime;
                else if (driver.CurrentSectorNum == 3
                    && ParticipantInfo.LastSectorTime > 0)
                    driver.GetOrCreateLapInfo(driver.CurrentLapNum).Sector2Time = ParticipantInfo.LastSectorTime;

                //Minisector 1 is not the same as Sector 3.  The Sector 3 time does not get sent until the lap is completed (so pit laps will have no sector 3 time)
                else if (driver.CurrentSectorNum == 1
                    && driver.CurrentLapNum > 1)
                {
                    // On lap 4, sector 1, this writes sector 3 and the lap time into lap 3's
                    // entry, then offers that lap's three sectors to the theoretical best. The lap
                    // > 1 condition means nothing is written while the driver is still on lap 1.
                    LapInfo OldLapInfo = driver.GetOrCreateLapInfo(driver.CurrentLapNum - 1);
                    OldLapInfo.Sector3Time = ParticipantInfo.LastSectorTime;
                    OldLapInfo.LapTime = ParticipantInfo.LastLapTime;
                    driver.TheoreticalBestLap.UpdateTimingAsTheoreticalBest(OldLapInfo.Sector1Time, OldLapInfo.Sector2Time, OldLapInfo.Sector3Time);
                }

                //session best lap
                if (ParticipantInfo.FastestLapTime > 0)
                {
                    // A stored LapTime of 0 means no best yet, so the first positive fastest time
                    // is taken; after that, only a strictly lower time replaces it. The lap number
                    // passed is 0. The personal best below follows the same rule with the same
                    // values.
                    if (driver.SessionBestLap.LapTime == 0 
                        || ParticipantInfo.FastestLapTime < driver.SessionBestLap.LapTime)
                        driver.SessionBestLap.UpdateTiming(0, ParticipantInfo.FastestLapTime, ParticipantInfo.FastestSector1Time, ParticipantInfo.FastestSector2Time, ParticipantInfo.FastestSector3Time, false);
                }

                //personal best lap
                if (ParticipantInfo.FastestLapTime > 0)
                {
                    if (driver.PersonalBestLap.LapTime == 0 
                        || ParticipantInfo.FastestLapTime < driver.PersonalBestLap.LapTime)
                        driver.PersonalBestLap.UpdateTiming(0, ParticipantInfo.FastestLapTime, ParticipantInfo.FastestSector1Time, ParticipantInfo.FastestSector2Time, ParticipantInfo.FastestSector3Time, false);
                }

                //theoretical best lap
                if (ParticipantInfo.FastestLapTime > 0)
                    driver.TheoreticalBestLap.UpdateTimingAsTheoreticalBest(ParticipantInfo.FastestSector1Time, ParticipantInfo.FastestSector2Time, ParticipantInfo.FastestSector3Time);                
            }
        }
    }
}
