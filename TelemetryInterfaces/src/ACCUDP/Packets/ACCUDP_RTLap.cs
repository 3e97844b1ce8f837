using System;
using System.IO;

namespace TelemetryInterfaces.ACCUDP.Packets
{
    /// <summary>
    /// Represents Real-Time Lap.
    /// </summary>
    public class ACCUDP_RTLap
    {
        #region Public Vars

        /// <summary>
        /// Packet Size
        /// </summary>
        public static int _PACKET_SIZE_ = 212;

        /// <summary>
        /// The car's identifier number is shown as the car race number.
        /// </summary>
        public int CarIdentifierNumber { get; set; }
        public string DriverName { get; set; }
        public string CarName { get; set; }

        /// <summary>
        /// Converts milliseconds to seconds, so 95120 becomes 95.12.
        /// </summary>
        public decimal LapTime { get { return (decimal)_lapTime * 0.001M; } }

        private int _lapNumber;
        /// <summary>
        /// Adds one to the raw lap number, so raw 0 reports lap 1.
        /// </summary>
        public int LapNumber { get { return _lapNumber + 1; } }

        #endregion Public Vars

        #region Private Vars

        private int _lapTime;

        #endregion Private Vars

        #region Public Methods

        /// <summary>
        /// Reads incoming UDP packet data.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            if (r.BaseStream.Position != 0)
            {
                throw new Exception("Populate(r): Unexpected stream position, expected 0!");
            }

            else if (r.BaseStream.Length != _PACKET_SIZE_)
            {
                // 212 is 4 (car id) + 4 (lap) + 100 (driver name) + 100 (car name) + 4 (lap time).
                throw new InvalidDataException(string.Format("Populate(r): Unexpected stream length! {0} != {1}", r.BaseStream.Length, _PACKET_SIZE_));
            }

            CarIdentifierNumber = r.ReadInt32();
            _lapNumber = r.ReadInt32();

            // Each name is a 100-byte UTF-16 buffer holding at most 50 characters. The text is cut
            // at the first '%'.
            var driverNameBytes = r.ReadBytes(100);
            var carNameBytes = r.ReadBytes(100);

            _lapTime = r.ReadInt32();

            // Only the car name is formatted. The driver name stays raw because it serves as the
            // Drivers key and must match playerName exactly.
            CarName = Helpers.StringHelper.ExtractString(carNameBytes, true);
            DriverName = Helpers.StringHelper.ExtractString(driverNameBytes, false);            

            if (r.BaseStream.Position != _PACKET_SIZE_)
            {
                throw new InvalidDataException(string.Format("Populate(r): Unexpected stream position! {0} != {1}", r.BaseStream.Position, _PACKET_SIZE_));
            }    
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry, string playerName)
        {
            var driverName = this.DriverName;
            
            // Add to the session state if they are not in the UDP list- if this is the first time we have seen them.
            if (!telemetry.Drivers.ContainsKey(driverName))
            {
                var bIsPlayer = !string.IsNullOrEmpty(playerName) && DriverName == playerName;
                telemetry.Drivers.Add(driverName, new TelemetryEngine.Telemetry.Driver(driverName, DriverName, bIsPlayer));
            }

            // The entry is guaranteed to exist here, because a missing one was just added above.
            var driver = telemetry.Drivers[driverName];
            driver.Car.CarRaceNumber = CarIdentifierNumber.ToString();

            driver.CurrentLapNum = LapNumber;
            driver.CurrentSectorNum = 1;
            driver.CurrentLapTime = LapTime; // Current lap time (ToString mm:ss.mmm).
            driver.CurrentLapInvalid = false;

            driver.CurrentSector1Time = 0.0M; // Current lap sector Time (ToString mm:ss.mmm).
            driver.CurrentSector2Time = 0.0M; // Current lap sector Time (ToString mm:ss.mmm).
            driver.CurrentSector3Time = 0.0M; // Current lap sector Time (ToString mm:ss.mmm).
        }

        /// <summary>
        /// Gets the Lap in string form.
        /// </summary>
        public override string ToString()
        {
            return $"{this.DriverName} Lap: {this.LapNumber}, Time: {this.LapTime}";
        }
        #endregion Public Methods

        #region Private Methods

        private void DebugOutput(string message)
        {
        }

        #endregion Private Methods
    }
}
