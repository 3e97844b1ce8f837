/*
 * Parses a lap packet naming one car and driver, then records its lap number and time on that
 * driver's entry in the shared telemetry. Populate needs a reader at position 0 over a stream
 * exactly _PACKET_SIZE_ bytes long. Update creates a Driver keyed by the driver name the first
 * time that name appears, then overwrites that driver's current-lap fields.
 */
using System;
using System.IO;
using TelemetryInterfaces.ACUDP.Helpers;
using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces.ACUDP.Packets
{
    /// <summary>
    /// http://www.assettocorsa.net/forum/index.php?threads/new-shared-memory-memory-mapped-file-variable-definition.2399/
    /// </summary>
    public class ACUDP_RTLap
    {
        /// <summary>
        /// Car number (4), lap count (4), driver name (100), car name (100) and lap time (4) add up
        /// to 212.
        /// </summary>
        public static int _PACKET_SIZE_ = 212; // bytes

        public int CarIdentifierNumber { get; set; }

        public string DriverName { get; set; }
        public string CarName { get; set; }
        
        int _lapNumber;
        /// <summary>
        /// Converts milliseconds to seconds: 61234 gives 61.234.
        /// </summary>
        public decimal LapTime { get { return _lapTime * 0.001M; } }
        int _lapTime;
        /// <summary>
        /// Adds one to the packet's lap count, so a count of 0 gives lap 1.
        /// </summary>
        public int LapNumber { get { return _lapNumber + 1; } }

        public ACUDP_RTLap() { }

        #region IPopulatable
        public void Populate(BinaryReader r)
        {
            if (r.BaseStream.Position != 0)
            {
                throw new Exception("Populate(r): Unexpected stream position, expected 0!");
            }
            else if (r.BaseStream.Length != _PACKET_SIZE_)
            {
                throw new InvalidDataException("Populate(r): Unexpected stream length! " + r.BaseStream.Length + " != " + _PACKET_SIZE_);
            }

            this.CarIdentifierNumber = r.ReadInt32();
            _lapNumber = r.ReadInt32();

            byte[] driverNameBytes = r.ReadBytes(100);
            byte[] carNameBytes = r.ReadBytes(100);

            _lapTime = r.ReadInt32();

            // Only the car name is formatted; the driver name stays raw because it becomes the
            // Drivers key and is compared with playerName.
            this.CarName = StringHelper.ExtractString(carNameBytes, true);
            this.DriverName = StringHelper.ExtractString(driverNameBytes, false);
            
            // Confirms exactly 212 bytes were consumed.
            if (r.BaseStream.Position != _PACKET_SIZE_)
            {
                throw new InvalidDataException("Populate(r): Unexpected stream position! " + r.BaseStream.Position + " != " + _PACKET_SIZE_);
            }
            if (r.BaseStream.Position != _PACKET_SIZE_)
            {
                throw new InvalidDataException("Populate(r): Unexpected stream position! " + r.BaseStream.Position + " != " + _PACKET_SIZE_);
            }
        }
        #endregion

        public void Update(Telemetry telemetry, string playerName)
        {
            string driverId = this.DriverName;
            // The name is the only key, so any two packets with the same driver name update the
            // same entry.
            if (!telemetry.Drivers.ContainsKey(driverId))
            {
                // isPlayer is decided only when the entry is created and is not revisited on later
                // packets.
                bool isPlayer = !string.IsNullOrEmpty(playerName) && this.DriverName == playerName;
                telemetry.Drivers.Add(driverId, new Driver(driverId, this.DriverName, isPlayer));
            }

            // Update car information.
            Driver driver = telemetry.Drivers[driverId];

            byte sectorNumber = 1;

            // The car number is stored as text on the driver's car.
            driver.Car.CarRaceNumber = this.CarIdentifierNumber.ToString();

            driver.CurrentLapNum = this.LapNumber;
            driver.CurrentSectorNum = sectorNumber;
            driver.CurrentLapTime = this.LapTime;
            // The lap is always marked valid, the sector is fixed at 1 and the sector times are
            // zeroed, since the packet has no sector data.
            driver.CurrentLapInvalid = false;
            driver.CurrentSector1Time = 0;
            driver.CurrentSector2Time = 0;
            driver.CurrentSector3Time = 0;
        }
        
        #region Diagnostics
        public override string ToString()
        {
            return string.Format("{0} Lap: {1}, Time: {2}", this.DriverName, this.LapNumber, this.LapTime);
        }
        private void DebugOutput(string message)
        {
        }
        #endregion
    }
}
