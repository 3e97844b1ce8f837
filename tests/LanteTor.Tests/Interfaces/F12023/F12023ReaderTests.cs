/*
 * Builds the 2023 game interface reader with the UDP stream option and plays hand-built datagrams
 * to it over loopback. Game owns one reader per test, attaches counters to its events before Start
 * and stops the reader on Dispose. Play sends datagrams and blocks until the UI update count
 * reaches a target; the count accumulates over the reader's life. The builders size each datagram
 * to the constant for its packet type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using Xunit;

namespace LanteTor.Tests.Interfaces.F12023
{
    /// <summary>
    /// The F1 23 reader as the app makes it (InterfaceFactory), fed datagrams built from the
    /// game's published 2023 UDP format over loopback.
    /// </summary>
    [Collection("UDP")]
    public class F12023ReaderTests
    {
        /// <summary>
        /// These members are internal so other tests can use the same port and builders. The UDP
        /// collection keeps these tests from running alongside the 2022 tests, which use the same
        /// port number.
        /// </summary>
        internal const int Port = 20777;
        /// <summary>
        /// The expected datagram lengths per packet type. The format test shows that a length one
        /// byte off in either direction is refused.
        /// </summary>
        const int SessionSize = 644, ParticipantsSize = 1306, LapDataSize = 1131, EventSize = 45, TelemetrySize = 1352, StatusSize = 1239;

        internal class Licensed : IInterfaceLicensing
        {
            public bool IsLicensed(GameInterfaces game) => true;
            public bool IsLicensedForAnalysis(GameInterfaces game) => true;
        }

        /// <summary>
        /// Starts a reader and counts its events; the reader stops when the test ends.
        /// </summary>
        sealed class Game : IDisposable
        {
            public readonly IInterfaceReader Reader = InterfaceFactory.NewInterface(GameInterfaces.F1_2023, InterfaceReaderOptions.UDPStream, "Tester", false, new Licensed());
            /// <summary>
            /// OnUpdateSelvoVan may raise its events off the test thread, so every reader and
            /// writer of this list takes its lock.
            /// </summary>
            public readonly List<TelemetryUpdatedEventArgs> Updates = new List<TelemetryUpdatedEventArgs>();
            public int UIUpdates, Resets, Invalids;
            public Telemetry Telemetry;

            public Game()
            {
                Reader.OnUpdateUI += (s, e) => { Telemetry = e.Telemetry; UIUpdates++; };
                Reader.OnUpdateSelvoVan += (s, e) => { lock (Updates) Updates.Add(e); };
                Reader.OnReset += (s, e) => Resets++;
                Reader.OnTelemetryFormatInvalid += (s, e) => Invalids++;
                // The handlers are attached before Start, so no event from the first datagram can
                // be missed.
                Reader.Start();
            }

            public void Play(int expectedUpdates, params byte[][] datagrams)
            {
                UdpGame.Send(Port, datagrams);
                // Waits for at least the target, not exactly it, so extra updates do not fail the
                // wait. The message reports the count reached.
                Assert.True(UdpGame.WaitFor(() => UIUpdates >= expectedUpdates), $"{UIUpdates} of {expectedUpdates} updates");
            }

            public void Dispose() => Reader.Stop();
        }

        /// <summary>
        /// Header (29 bytes) plus body, cut or zero-padded to size.
        /// </summary>
        internal static byte[] Packet(byte packetId, int size, Action<BinaryWriter> body, ulong sessionUid = 1, ushort format = 2023)
        {
            // The expandable stream takes the whole body before Resize cuts it or zero-pads it to
            // size, unlike the fixed-size 2022 builder.
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // 2 + 5 + 8 + 4 + 4 + 4 + 2 = 29 header bytes. The extra byte after the format and the
            // second uint make it 5 bytes longer than the 2022 header.
            w.Write(format); w.Write((byte)23); w.Write((byte)1); w.Write((byte)5); w.Write((byte)1); w.Write(packetId);
            w.Write(sessionUid); w.Write(12.5f); w.Write(100u); w.Write(100u); w.Write((byte)0); w.Write((byte)255);
            body(w);
            var data = ms.ToArray();
            Array.Resize(ref data, size);
            return data;
        }

        internal static byte[] Session(ulong uid) => Packet(1, SessionSize, w =>
        {
            w.Write((byte)0); w.Write((sbyte)30); w.Write((sbyte)20); w.Write((byte)5); w.Write((ushort)5891);
            w.Write((byte)10); w.Write((sbyte)7); w.Write((byte)0); w.Write((ushort)3600); w.Write((ushort)3600);     // race at Silverstone
        }, uid);

        internal static byte[] Participants(ulong uid) => Packet(4, ParticipantsSize, w =>
        {
            w.Write((byte)2);
            Participant(w, 255, 0, "Tester");       // the player: a network human with a name
            Participant(w, 9, 2, "");               // an AI driver, named from the driver id
        }, uid);

        static void Participant(BinaryWriter w, byte driverId, byte teamId, string name)
        {
            // The first byte is 0 only for driver id 255 and 1 otherwise. The name goes into a
            // 48-byte field, so a name longer than 48 UTF-8 bytes makes CopyTo throw.
            w.Write((byte)(driverId == 255 ? 0 : 1)); w.Write(driverId); w.Write((byte)0); w.Write(teamId); w.Write((byte)0); w.Write((byte)44); w.Write((byte)10);
            var nameBytes = new byte[48];
            Encoding.UTF8.GetBytes(name).CopyTo(nameBytes, 0);
            w.Write(nameBytes); w.Write((byte)1); w.Write((byte)1); w.Write((byte)1);
        }

        /// <summary>
        /// The player (car 0) in first and car 1 in second, on the same lap; sector is zero-based.
        /// </summary>
        internal static byte[] LapData(uint lastMs, uint currentMs, ushort s1Ms, ushort s2Ms, byte lap, byte sector) => Packet(2, LapDataSize, w =>
        {
            for (byte position = 1; position <= 2; position++)
            {
                // Both cars get identical timings, lap and sector; only the position fields
                // differ, so the race order can only follow the positions.
                w.Write(lastMs); w.Write(currentMs); w.Write(s1Ms); w.Write((byte)0); w.Write(s2Ms); w.Write((byte)0);
                w.Write((ushort)0); w.Write((ushort)0); w.Write(1000f); w.Write(1000f); w.Write(0f);
                w.Write(position); w.Write(lap); w.Write((byte)0); w.Write((byte)0); w.Write(sector); w.Write((byte)0);
                w.Write(new byte[5]); w.Write(position); w.Write((byte)4); w.Write((byte)2); w.Write(new byte[6]);     // grid, on track, active
            }
        });

        internal static byte[] CarTelemetry(ushort speed, ushort format = 2023, int size = TelemetrySize, ushort rpm = 11000) => Packet(6, size, w =>
        {
            // Speed is written first. The format and size parameters let one test send a
            // well-formed body under a wrong format number or length.
            w.Write(speed); w.Write(0.8f); w.Write(0f); w.Write(0f); w.Write((byte)0); w.Write((sbyte)7); w.Write(rpm);
            w.Write((byte)0); w.Write((byte)50); w.Write((ushort)0x7F);
        }, format: format);

        internal static byte[] CarStatus() => Packet(7, StatusSize, w =>
        {
            w.Write((byte)1); w.Write((byte)0); w.Write((byte)1); w.Write((byte)56); w.Write((byte)0);
            w.Write(42.5f); w.Write(110f); w.Write(3f); w.Write((ushort)13000); w.Write((ushort)4000); w.Write((byte)8); w.Write((byte)1);
            w.Write((ushort)0); w.Write((byte)18); w.Write((byte)16); w.Write((byte)3); w.Write((sbyte)1);
        });

        internal static byte[] Event(string code, uint payload) => Packet(3, EventSize, w =>
        {
            w.Write(Encoding.ASCII.GetBytes(code)); w.Write(payload);
        });

        [Fact]
        public void F12023Telemetry_FillsTheModel()
        {
            using (var game = new Game())
            {
                // Twelve datagrams with one UI update each. The lap data runs laps 1 and 2 through
                // sectors 0 to 2 and then starts lap 3, so 92500 ms and 90000 ms arrive as the
                // last-lap times of laps 1 and 2.
                game.Play(12,
                    Session(1), Participants(1),
                    LapData(0, 10000, 0, 0, 1, 0), LapData(0, 35000, 30000, 0, 1, 1), LapData(0, 70000, 30000, 31000, 1, 2),
                    LapData(92500, 2000, 0, 0, 2, 0), LapData(92500, 32000, 29500, 0, 2, 1), LapData(92500, 62000, 29500, 30500, 2, 2),
                    LapData(90000, 1000, 0, 0, 3, 0),
                    CarTelemetry(250), CarStatus(), Event("BUTN", 0x00100001));

                var telemetry = game.Telemetry;
                Assert.Equal(250M, telemetry.Car.SpeedKPH);
                Assert.Equal((sbyte)7, telemetry.Car.Gear);
                Assert.Equal((ushort)11000, telemetry.Car.RPM);
                Assert.Equal(42.5M, telemetry.Car.FuelLevel);
                Assert.Equal(SessionTypes.Race, telemetry.SessionInfo.SessionType);
                Assert.Equal("Silverstone", telemetry.Track.TrackName);

                var player = telemetry.Player;
                Assert.Equal("Tester", player.DriverName);
                Assert.Equal("Max Verstappen", telemetry.Drivers["1"].DriverName);
                Assert.Equal(1, player.CurrentPosition);
                Assert.Same(player, telemetry.RaceOrder[0]);
                Assert.Same(telemetry.Drivers["1"], telemetry.RaceOrder[1]);

                Assert.Equal(3, player.CurrentLapNum);
                // The last lap is lap 2: 90000 ms from the lap 3 packet, with sectors of 29500 and
                // 30500 ms from the lap 2 packets. These read back as 90.0, 29.5 and 30.5 seconds.
                Assert.Equal(90M, player.LastLap.LapTime);
                Assert.Equal(29.5M, player.LastLap.Sector1Time);
                Assert.Equal(30.5M, player.LastLap.Sector2Time);
                // Lap 2 (90.0) beat lap 1 (92.5).
                Assert.Equal(90M, player.SessionBestLap.LapTime);
                // No sector 3 time is sent; the expected 30.0 equals 90.0 − 29.5 − 30.5.
                Assert.Equal(new[] { 29.5M, 30.5M, 30M }, new[] { player.SessionBestLap.Sector1Time, player.SessionBestLap.Sector2Time, player.SessionBestLap.Sector3Time });

                Assert.Equal(0x00100001L, telemetry.ControllerButtonFlags);
                Assert.Equal("Cross or A + UDP Action 1", game.Reader.GetButtonName(telemetry.ControllerButtonFlags));
                Assert.Equal(0, game.Invalids);
            }
        }

        [Theory]
        [InlineData(TelemetrySize + 1, 2023)]
        [InlineData(TelemetrySize - 1, 2023)]
        [InlineData(TelemetrySize, 2022)]       // the game set to its older format
        [InlineData(10, 2023)]                  // not even a header
        public void WrongLengthOrFormat_RaisesFormatInvalid_AndLeavesTheModel(int size, int format)
        {
            using (var game = new Game())
            {
                // One valid packet goes first, so the model holds a speed of 250 that the bad
                // datagram must fail to overwrite.
                game.Play(1, CarTelemetry(250));

                UdpGame.Send(Port, CarTelemetry(100, (ushort)format, size));

                Assert.True(UdpGame.WaitFor(() => game.Invalids == 1));
                // Still the first packet's 250, not the 100 in the bad datagram, and there is no
                // second UI update.
                Assert.Equal(250M, game.Telemetry.Car.SpeedKPH);
                Assert.Equal(1, game.UIUpdates);
            }
        }

        [Fact]
        public void NewSessionUid_RaisesReset_AndDropsTheOldSessionsCars()
        {
            using (var game = new Game())
            {
                // The session and participants packets give two updates and two cars, with no
                // reset on the first session id.
                game.Play(2, Session(1), Participants(1));
                Assert.Equal(0, game.Resets);
                Assert.Equal(2, game.Telemetry.Drivers.Count);

                // The target is 3 because the count carries over from the first Play.
                game.Play(3, Session(2));

                Assert.Equal(1, game.Resets);
                Assert.Empty(game.Telemetry.Drivers);
            }
        }

        [Fact]
        public void Stop_EndsTheReceiveLoop_WithNoFormatInvalidEvents()
        {
            // Twenty cycles of start, receive and stop. The 50 ms pause after Stop leaves time for
            // a stray format-invalid event to be counted.
            for (int iRun = 0; iRun < 20; iRun++)
            {
                var game = new Game();
                game.Play(1, CarTelemetry(250));

                game.Reader.Stop();
                System.Threading.Thread.Sleep(50);

                Assert.Equal(0, game.Invalids);
            }
        }

        [Fact]
        public void Flashback_MarksOnlyItsOwnUpdateAsARepeatedLap()
        {
            using (var game = new Game())
            {
                game.Play(2, Event("FLBK", 0), Event("BUTN", 0));

                lock (game.Updates)
                {
                    // Read under the handler's lock; the list keeps the order in which the updates
                    // were raised.
                    Assert.Equal(new[] { true, false }, game.Updates.ConvertAll(e => e.IsLapIsBeingRepeated));
                }
            }
        }
    }
}
