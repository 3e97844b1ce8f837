using System;
using System.IO;
using TelemetryInterfaces.ACUDP.Helpers;

namespace TelemetryInterfaces.ACUDP.Packets
{
    /// <summary>
    /// The game's answer to a handshake: who is driving what, where.
    /// </summary>
    public class ACUDP_HandshakeResponse
    {
        /// <summary>
        /// Layout: 100 car name + 100 driver name + 4 identifier + 4 version + 100 track name +
        /// 100 track config = 408.
        /// </summary>
        public static int _PACKET_SIZE_ = 408; // bytes

        public string CarName { get; set; }
        public string DriverName { get; set; }
        public string TrackName { get; set; }
        public string TrackConfig { get; set; }

        #region IPopulatable
        /// <summary>
        /// Same rules as the car packet. The stream starts at 0, is exactly 408 bytes long, and is
        /// read strictly in wire order.
        /// </summary>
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

            // Each name is a fixed 100-byte UTF-16 field, up to 50 characters. The driver name is
            // kept as sent, like the lap packet's, so the two compare equal.
            this.CarName = StringHelper.ExtractString(r.ReadBytes(100), true);
            this.DriverName = StringHelper.ExtractString(r.ReadBytes(100), false);
            r.ReadInt32(); // identifier
            r.ReadInt32(); // version
            this.TrackName = StringHelper.ExtractString(r.ReadBytes(100), true);
            this.TrackConfig = StringHelper.ExtractString(r.ReadBytes(100), true);
        }
        #endregion
    }
}
