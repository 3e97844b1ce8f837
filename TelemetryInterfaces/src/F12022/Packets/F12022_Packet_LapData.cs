using System;
using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12022.Enums;

using static TelemetryInterfaces.F12022.DataManager;

namespace TelemetryInterfaces.F12022.Packets
{
    /// <summary>
    /// Lap, sector, position and status of every car (packet id 2).
    /// </summary>
    public class F12022_Packet_LapData : F12022_PacketBase
    {
        readonly F12022_Partial_LapData[] m_lapData = new F12022_Partial_LapData[_MAX_CARS_];
        byte m_timeTrialPBCarIdx;           // Index of Personal Best car in time trial (255 if invalid)
        byte m_timeTrialRivalCarIdx;        // Index of Rival car in time trial (255 if invalid)

        public F12022_Packet_LapData()
        {
            for (int i = 0; i < m_lapData.Length; i++)
            {
                m_lapData[i] = new F12022_Partial_LapData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_LAPDATA_SIZE_);
            PopulateHeader(r);

            for (int i = 0; i < m_lapData.Length; i++)
            {
                m_lapData[i].Populate(r);
            }
            m_timeTrialPBCarIdx = r.ReadByte();
            m_timeTrialRivalCarIdx = r.ReadByte();

            CheckPosition(r, _PACKET_LAPDATA_SIZE_);
        }

        /// <summary>
        /// Creates or updates a driver for every car that sends data (result status past Inactive),
        /// rebuilds the race order by position and takes the session's race state from the player.
        /// A lap change closes the previous lap; entering sector 2 or 3 records the sector just
        /// completed.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            Array.Clear(telemetry.RaceOrder, 0, telemetry.RaceOrder.Length);

            for (int i = 0; i < m_lapData.Length; i++)
            {
                var lapData = m_lapData[i];
                if (lapData.ResultStatus <= F12022_ResultStatus.Inactive)
                {
                    continue;
                }

                bool bIsPlayer = i == PlayerCarIndex;
                Driver driver = telemetry.GetOrCreateDriver(i.ToString(), String.Empty, bIsPlayer);

                // Worked out before the current values are overwritten below.
                bool bLapChange = driver.CurrentLapNum != lapData.CurrentLapNumber;
                bool bSectorChange = driver.CurrentSectorNum != lapData.CurrentSectorNumber;

                driver.CurrentPosition = lapData.CurrentPosition;
                driver.CurrentLapNum = lapData.CurrentLapNumber;
                driver.CurrentSectorNum = lapData.CurrentSectorNumber;
                driver.CurrentLapTime = lapData.CurrentLapTime;
                driver.CurrentLapInvalid = lapData.CurrentLapInvalid;
                driver.LapDistanceM = lapData.LapDistanceM;
                driver.LapProgressPct = telemetry.Track.TrackLength <= 0 ? 0 : Math.Min(100, lapData.LapDistanceM / telemetry.Track.TrackLength * 100);
                driver.InPits = lapData.InPits;
                driver.RaceState = lapData.RaceState;
                driver.StartingPosition = lapData.StartingPosition;
                driver.PenaltySeconds = lapData.PenaltySeconds;

                if (bLapChange || bSectorChange)
                {
                    switch (lapData.CurrentSectorNumber)
                    {
                        case 1:
                            if (bLapChange && lapData.CurrentLapNumber > 1)
                            {
                                driver.UpdatePreviousLap(lapData.LastLapTime, lapData.CurrentPosition, null, null, true);
                            }
                            break;
                        case 2:
                            driver.UpdateCurrentLapSectorTime(lapData.CurrentLapNumber, 1, lapData.CurrentPosition, lapData.CurrentSector1Time, lapData.CurrentLapInvalid, lapData.InPits);
                            break;
                        case 3:
                            driver.UpdateCurrentLapSectorTime(lapData.CurrentLapNumber, 2, lapData.CurrentPosition, lapData.CurrentSector2Time, lapData.CurrentLapInvalid, lapData.InPits);
                            break;
                    }
                }

                driver.CurrentSector1Time = lapData.CurrentSector1Time;
                driver.CurrentSector2Time = lapData.CurrentSector2Time;

                if (lapData.CurrentPosition > 0 && lapData.CurrentPosition <= telemetry.RaceOrder.Length)
                {
                    telemetry.RaceOrder[lapData.CurrentPosition - 1] = driver;
                }

                if (bIsPlayer)
                {
                    // The player driver shares the telemetry Car object. The session reports a
                    // completed race as Finished, the state session recording keys on.
                    driver.Car = telemetry.Car;
                    telemetry.SessionInfo.RaceState = lapData.RaceState == RaceStates.RaceCompleted ? RaceStates.Finished : lapData.RaceState;
                }
            }

            telemetry.UpdateRaceStatistics();
        }
    }
}
