using System;
using System.IO;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.F12023.Enums;

using static TelemetryInterfaces.F12023.DataManager;

namespace TelemetryInterfaces.F12023.Packets
{
    //
    // [Packet]
    // Packet Name = LapData
    // PacketId    = 2
    // FrameRate   = Rate as specified in menus
    //
    /// <summary>
    /// Every car's lap, sector, position and status. Populate decodes a whole packet, and Update
    /// moves each active car's timing forward, closing laps and sectors as the car crosses them.
    /// </summary>
    public class F12023_Packet_LapData : F12023_PacketBase
    {
        F12023_Partial_LapData[] m_lapData = new F12023_Partial_LapData[_NUM_CARS_];
        byte m_timeTrialPBCarIdx;               // Index of Personal Best car in time trial (255 if invalid)
        byte m_timeTrialRivalCarIdx;            // Index of Rival car in time trial (255 if invalid)

        /// <summary>
        /// The slots are created once and refilled in place by every Populate.
        /// </summary>
        public F12023_Packet_LapData()
        {
            for (int i = 0; i < m_lapData.Length; i++)
            {
                m_lapData[i] = new F12023_Partial_LapData();
            }
        }

        public void Populate(BinaryReader r)
        {
            CheckLength(r, _PACKET_LAPDATA_SIZE_, nameof(F12023_Packet_LapData));

            PopulateHeader(r);

            for (int i = 0; i < m_lapData.Length; i++)
            {
                m_lapData[i].Populate(r);
            }

            m_timeTrialPBCarIdx = r.ReadByte();
            m_timeTrialRivalCarIdx = r.ReadByte();

            CheckPosition(r, _PACKET_LAPDATA_SIZE_, nameof(F12023_Packet_LapData));
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            Array.Clear(telemetry.RaceOrder, 0, telemetry.RaceOrder.Length);

            for (int i = 0; i < m_lapData.Length; i++)
            {
                var lap = m_lapData[i];
                // Invalid and inactive slots carry no car.
                if (lap.ResultStatus <= F12023_ResultStatus.Inactive)
                {
                    continue;
                }

                Driver driver = telemetry.GetOrCreateDriver(i.ToString(), String.Empty, i == PlayerCarIndex);
                if (driver == null)
                {
                    continue;
                }

                if (driver.IsPlayer)
                {
                    driver.Car = telemetry.Car;
                    // Analysis samples only while Racing, so an active player is racing.
                    telemetry.SessionInfo.RaceState = lap.RaceState == RaceStates.InSession ? RaceStates.Racing : lap.RaceState;
                }

                UpdateDriver(telemetry, driver, lap);

                if (lap.CurrentPosition >= 1 && lap.CurrentPosition <= telemetry.RaceOrder.Length)
                {
                    telemetry.RaceOrder[lap.CurrentPosition - 1] = driver;
                }
            }

            telemetry.UpdateRaceStatistics();
        }

        /// <summary>
        /// Must see the driver's values from the previous packet before overwriting them: a new
        /// lap or sector number is what closes the lap or sector just finished.
        /// </summary>
        void UpdateDriver(TelemetryEngine.Telemetry.Telemetry telemetry, Driver driver, F12023_Partial_LapData lap)
        {
            bool bNewLap = driver.CurrentLapNum != lap.CurrentLapNumber;
            bool bNewSector = bNewLap || driver.CurrentSectorNum != lap.CurrentSectorNumber;
            // The finished lap's sector times and validity, before the new lap resets them.
            decimal previousSector1Time = driver.CurrentSector1Time;
            decimal previousSector2Time = driver.CurrentSector2Time;
            bool bPreviousLapInvalid = driver.CurrentLapInvalid;

            driver.CurrentPosition = lap.CurrentPosition;
            driver.CurrentLapNum = lap.CurrentLapNumber;
            driver.CurrentSectorNum = lap.CurrentSectorNumber;
            driver.CurrentLapTime = lap.CurrentLapTime;
            driver.CurrentLapInvalid = lap.CurrentLapInvalid;
            driver.CurrentSector1Time = lap.CurrentSector1Time;
            driver.CurrentSector2Time = lap.CurrentSector2Time;
            driver.LapDistanceM = lap.LapDistanceM;
            driver.LapProgressPct = telemetry.Track.TrackLength <= 0 ? 0 : Math.Min(100, lap.LapDistanceM * 100 / telemetry.Track.TrackLength);
            driver.InPits = lap.InPits;
            driver.RaceState = lap.RaceState;
            if (lap.StartingPosition > 0)
            {
                driver.StartingPosition = lap.StartingPosition;
            }

            if (!bNewSector)
            {
                return;
            }

            switch (lap.CurrentSectorNumber)
            {
                case 1:
                    // Lap 1 has no previous lap to close.
                    if (bNewLap && lap.CurrentLapNumber > 1 && lap.LastLapTime > 0)
                    {
                        driver.UpdatePreviousLap(lap.LastLapTime, lap.CurrentPosition, null, null, true);

                        // The game gives no best lap here, so a valid lap faster than the best so
                        // far becomes the session best; the session history makes it official.
                        var sessionBestLap = driver.SessionBestLap;
                        if (!bPreviousLapInvalid && (sessionBestLap == null || sessionBestLap.LapTime <= 0 || lap.LastLapTime < sessionBestLap.LapTime))
                        {
                            decimal sector3Time = previousSector1Time > 0 && previousSector2Time > 0 ? lap.LastLapTime - previousSector1Time - previousSector2Time : 0;
                            driver.UpdateSessionBestLap((ushort)(lap.CurrentLapNumber - 1), lap.LastLapTime, previousSector1Time, previousSector2Time, sector3Time, false);
                        }
                    }
                    break;
                case 2:
                    driver.UpdateCurrentLapSectorTime(lap.CurrentLapNumber, 1, lap.CurrentPosition, lap.CurrentSector1Time, lap.CurrentLapInvalid, lap.InPits);
                    break;
                case 3:
                    driver.UpdateCurrentLapSectorTime(lap.CurrentLapNumber, 2, lap.CurrentPosition, lap.CurrentSector2Time, lap.CurrentLapInvalid, lap.InPits);
                    break;
            }
        }

        void DebugOutput(string message)
        {
        }
    }
}
