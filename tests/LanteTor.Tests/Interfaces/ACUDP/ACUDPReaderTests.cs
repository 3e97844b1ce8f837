/*
 * Tests the Assetto Corsa UDP reader against a loopback UdpClient that plays the console.
 * NewConsole binds a free port, and NewReader builds the reader through InterfaceFactory and
 * points its ConsolePort at that port. Each test starts the reader, reads its 12-byte handshake
 * datagrams with ReceiveOperation, and replies to the endpoint those receives fill in. It then
 * sends datagrams built by Datagram and Name and polls the reader's events with UdpGame.WaitFor.
 * Stop sits in finally, so the reader's socket is released even when an assertion fails.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryInterfaces.ACUDP;
using Xunit;

namespace LanteTor.Tests.Interfaces.ACUDP
{
    /// <summary>
    /// A loopback peer plays the console: it answers the reader's handshake and sends the game's
    /// datagrams (published AC remote telemetry format) back to the reader's socket.
    /// </summary>
    [Collection("UDP")]
    public class ACUDPReaderTests
    {
        /// <summary>
        /// Reports every game as licensed, both live and for analysis, so licensing never holds the
        /// reader back.
        /// </summary>
        class Licensed : IInterfaceLicensing
        {
            public bool IsLicensed(GameInterfaces game) => true;
            public bool IsLicensedForAnalysis(GameInterfaces game) => true;
        }

        static ACUDP_InterfaceReader NewReader(UdpClient console)
        {
            var reader = (ACUDP_InterfaceReader)InterfaceFactory.NewInterface(GameInterfaces.ASSETTO_CORSA_UDP, InterfaceReaderOptions.None, "", false, new Licensed(), "127.0.0.1");
            // Targets the console's OS-chosen port, so the reader's outgoing datagrams reach this
            // test's socket.
            reader.ConsolePort = ((IPEndPoint)console.Client.LocalEndPoint).Port;
            return reader;
        }

        static UdpClient NewConsole()
        {
            // Port 0 lets the OS pick a free loopback port. The 5 s timeout makes Receive throw
            // instead of hanging when the reader sends nothing.
            var console = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            console.Client.ReceiveTimeout = 5000;
            return console;
        }

        /// <summary>
        /// Receives one handshaker struct (identifier, version, operationId) and gives its operation.
        /// </summary>
        internal static int ReceiveOperation(UdpClient console, ref IPEndPoint app)
        {
            // Fills app with the reader's endpoint, which later sends reply to. The 12 bytes are
            // three 4-byte ints, and the operation is the third, at offset 8.
            byte[] data = console.Receive(ref app);
            Assert.Equal(12, data.Length);
            return BitConverter.ToInt32(data, 8);
        }

        /// <summary>
        /// Fixed 100-byte field of UTF-16 text closed by '%', with the rest left zero. Up to 49
        /// characters fit; a longer name makes CopyTo throw.
        /// </summary>
        internal static byte[] Name(string name)
        {
            var field = new byte[100];
            Encoding.Unicode.GetBytes(name + "%").CopyTo(field, 0);
            return field;
        }

        /// <summary>
        /// Writes the fields, then pads with zeros up to size, so the fields must not exceed size.
        /// For example, the 408-byte response writes 100 + 100 + 4 + 4 + 100 = 308 bytes and gets
        /// 100 zero bytes.
        /// </summary>
        internal static byte[] Datagram(int size, Action<BinaryWriter> write)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            write(w);
            w.Write(new byte[size - ms.Length]);
            return ms.ToArray();
        }

        [Fact]
        public void Session_HandshakeSubscribeUpdatesAndDismiss_FillTheModel()
        {
            using (var console = NewConsole())
            {
                var reader = NewReader(console);
                Telemetry telemetry = null;
                int invalid = 0;
                reader.OnUpdateUI += (s, e) => telemetry = e.Telemetry;
                reader.OnTelemetryFormatInvalid += (s, e) => invalid++;
                IPEndPoint app = null;
                reader.Start();
                try
                {
                    // Operation 0 must come first; a reply is only sent after it, because the
                    // receive supplies the reader's endpoint.
                    Assert.Equal(0, ReceiveOperation(console, ref app));
                    byte[] response = Datagram(408, w => { w.Write(Name("ks_ferrari")); w.Write(Name("Ann Driver")); w.Write(4242); w.Write(1); w.Write(Name("monza")); });
                    console.Send(response, response.Length, app);
                    Assert.Equal(1, ReceiveOperation(console, ref app));
                    Assert.Equal(2, ReceiveOperation(console, ref app));

                    // Lap spot event (car id, lap, driver, car, time), then a car update: 201.5 km/h,
                    // G vertical 0.1, horizontal 1.5, frontal -0.5, lap time 12.345 s, last lap
                    // 95.123 s, lap count 1, gas 0.75, brake 0.25, 7200 RPM, raw gear 4 (third).
                    byte[] lap = Datagram(212, w => { w.Write(0); w.Write(1); w.Write(Name("Ann Driver")); w.Write(Name("ks_ferrari")); w.Write(95123); });
                    // Builds car updates that differ only in RPM, so the second one isolates the
                    // shift-light change.
                    Func<float, byte[]> carAt = rpm => Datagram(328, w =>
                    {
                        w.Write(Encoding.Unicode.GetBytes("a%")); w.Write(328); w.Write(201.5f); w.Write(new byte[8 + 8]); w.Write(0.1f); w.Write(1.5f); w.Write(-0.5f);
                        w.Write(12345); w.Write(95123); w.Write(95123); w.Write(1);
                        w.Write(0.75f); w.Write(0.25f); w.Write(0f); w.Write(rpm); w.Write(0f); w.Write(4);
                    });
                    byte[] car = carAt(7200f);
                    console.Send(lap, lap.Length, app);
                    console.Send(car, car.Length, app);
                    // Waits for both the RPM and the last lap, since the lap event and the car
                    // update are handled asynchronously.
                    Assert.True(UdpGame.WaitFor(() => telemetry?.Car.RPM == 7200 && telemetry.Player?.LastLap.LapTime > 0));

                    Assert.Equal(201.5M, telemetry.Car.SpeedKPH);
                    // The raw gear 4 is read as 3.
                    Assert.Equal(3, telemetry.Car.Gear);
                    Assert.Equal(75M, telemetry.Car.ThrottlePct);
                    Assert.Equal(25M, telemetry.Car.BrakePct);
                    // Horizontal G maps to lateral and frontal G to longitudinal; the vertical 0.1
                    // is not read back.
                    Assert.Equal(1.5f, telemetry.Car.GForceLat);
                    Assert.Equal(-0.5f, telemetry.Car.GForceLong);
                    // The handshake's "monza" comes back capitalised.
                    Assert.Equal("Monza", telemetry.Track.TrackName);
                    Driver player = telemetry.Drivers["Ann Driver"];
                    Assert.True(player.IsPlayer);
                    Assert.Same(player, telemetry.Player);
                    // A lap count of 1 makes lap 2 the current one, and 12345 ms becomes 12.345 s.
                    Assert.Equal(2, player.CurrentLapNum);
                    Assert.Equal(12.345M, player.CurrentLapTime);
                    Assert.Equal(95.123M, player.LastLap.LapTime);
                    Assert.Equal(RaceStates.Racing, telemetry.SessionInfo.RaceState);

                    // The shift light counts from the highest RPM seen (7200): 6000 RPM is 52% up
                    // the 1000 RPM below 90% of it.
                    byte[] slower = carAt(6000f);
                    console.Send(slower, slower.Length, app);
                    // Waits for the percentage to leave 100, so the assert reads the value from
                    // the 6000 RPM update. Here 90% of 7200 is 6480, the window is 5480 to 6480,
                    // and (6000 − 5480) / 1000 gives 52.
                    Assert.True(UdpGame.WaitFor(() => telemetry.Car.RPM == 6000 && telemetry.Car.ShiftIndicatorPercentage != 100));
                    Assert.Equal(52M, telemetry.Car.ShiftIndicatorPercentage);

                    // A datagram of no known length is reported, and the reader goes on.
                    console.Send(new byte[7], 7, app);
                    // Waiting for exactly one invalid report also requires that no earlier
                    // datagram was reported.
                    Assert.True(UdpGame.WaitFor(() => invalid == 1));
                }
                finally
                {
                    reader.Stop();
                }
                // After Stop the console still receives one more handshake, with operation 3.
                Assert.Equal(3, ReceiveOperation(console, ref app));
            }
        }

        [Fact]
        public void Handshake_NoAnswer_IsReportedAndSentAgain()
        {
            using (var console = NewConsole())
            {
                var reader = NewReader(console);
                string message = null;
                reader.OnTelemetryFormatInvalid += (s, e) => message = e.UserMessage;
                IPEndPoint app = null;
                reader.Start();
                try
                {
                    Assert.Equal(0, ReceiveOperation(console, ref app));
                    // With no reply to the first handshake, a second operation 0 must arrive
                    // within the 5 s receive timeout.
                    Assert.Equal(0, ReceiveOperation(console, ref app));
                    Assert.True(UdpGame.WaitFor(() => message != null));
                    Assert.Contains("does not answer", message);
                }
                finally
                {
                    reader.Stop();
                }
            }
        }
    }
}
