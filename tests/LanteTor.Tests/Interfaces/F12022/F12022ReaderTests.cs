/*
 * Runs the reader the app builds for the 2022 game interface and feeds it loopback UDP datagrams
 * shaped by Packet. One test sends several packet types and checks the resulting telemetry model.
 * The others check the finished state, the refusal of malformed datagrams, a single reset on a
 * session id change, and the button and flashback flags. Each test starts its own reader and stops
 * it in finally, even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using Xunit;

namespace LanteTor.Tests.Interfaces.F12022
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another. Both reader test classes join UDP
    /// because they send to the same port number.
    /// </summary>
    [Collection("UDP")]
    public class F12022ReaderTests
    {
        const int Port = 20777;

        class Licensed : IInterfaceLicensing
        {
            public bool IsLicensed(GameInterfaces game) => true;
            public bool IsLicensedForAnalysis(GameInterfaces game) => true;
        }

        /// <summary>
        /// A packet of the published F1 22 format: the 24-byte header (player car 0), then the body
        /// written from offset 24; the rest stays zero.
        /// </summary>
        static byte[] Packet(byte id, int size, Action<BinaryWriter> body = null, ulong uid = 7, ushort format = 2022)
        {
            // The stream wraps a fixed array of size bytes, so the result is always exactly size
            // long with unwritten bytes left zero. A body that runs past size throws instead of
            // growing the packet.
            var ms = new MemoryStream(new byte[size]);
            var w = new BinaryWriter(ms);
            // The header adds up to 24 bytes: 2 for the format, four single bytes ending in the
            // packet id, 8 for the session id, 4 each for the float and the uint, and two final
            // bytes.
            w.Write(format); w.Write((byte)1); w.Write((byte)5); w.Write((byte)1); w.Write(id);
            w.Write(uid); w.Write(10f); w.Write(100u); w.Write((byte)0); w.Write((byte)255);
            body?.Invoke(w);
            return ms.ToArray();
        }

        /// <summary>
        /// The 24 header bytes, 4 code bytes and a 4-byte payload fill 32 of the 40. The code's
        /// bytes go in as given, so a code that is not four characters long shifts the payload.
        /// </summary>
        static byte[] Event(string code, uint payload) => Packet(3, 40, w => { w.Write(Encoding.ASCII.GetBytes(code)); w.Write(payload); });

        static IInterfaceReader NewReader() => InterfaceFactory.NewInterface(GameInterfaces.F1_2022, InterfaceReaderOptions.None, "Tester", false, new Licensed());

        [Fact]
        public void Telemetry_FromTheGame_FillsPositionsLapsFuelAndTyres()
        {
            var reader = NewReader();
            var updates = new List<Telemetry>();
            reader.OnUpdateSelvoVan += (s, e) => { lock (updates) updates.Add(e.Telemetry); };
            reader.Start();
            try
            {
                UdpGame.Send(Port,
                    Packet(1, 632, w => { w.Write((byte)0); w.Write((sbyte)30); w.Write((sbyte)20); w.Write((byte)5); w.Write((ushort)5000); w.Write((byte)10); w.Write((sbyte)7); }),
                    Packet(4, 1257, w => { w.Write((byte)1); w.Write(new byte[] { 0, 7, 0, 0, 0, 44, 10 }); w.Write(Encoding.UTF8.GetBytes("Lewis")); }),
                    Packet(2, 972, w =>
                    {
                        w.Write(0u); w.Write(12000u); w.Write((ushort)0); w.Write((ushort)0); w.Write(500f); w.Write(10500f); w.Write(0f);
                        w.Write(new byte[] { 1, 3, 0, 0, 0, 0, 0, 0, 0, 0, 2, 4, 2 });
                    }),
                    Packet(11, 1155, w =>
                    {
                        w.Write(new byte[] { 0, 2, 1, 1, 1, 1, 1 });
                        // Each history entry is 11 bytes (a uint, three ushorts and a byte). The
                        // assertions below read 90500 ms and 30100 ms back as 90.5 and 30.1
                        // seconds for lap 1.
                        w.Write(90500u); w.Write((ushort)30100); w.Write((ushort)30200); w.Write((ushort)30200); w.Write((byte)0x0F);
                        w.Write(91000u); w.Write((ushort)30000); w.Write((ushort)31000); w.Write((ushort)30000); w.Write((byte)0x0F);
                        // 24 + 7 + 100 * 11 = 1131 skips the header, the 7 leading bytes and 100
                        // eleven-byte entries, so the three bytes land just past the history
                        // block.
                        w.Seek(24 + 7 + 100 * 11, SeekOrigin.Begin); w.Write(new byte[] { 255, 18, 16 });
                    }),
                    Packet(0, 1464, w => { w.Write(100f); w.Write(1f); w.Write(-50f); }),
                    Packet(7, 1058, w => { w.Write(new byte[] { 0, 0, 1, 56, 0 }); w.Write(12.5f); w.Write(110f); w.Write(3f); w.Write((ushort)13000); w.Write((ushort)4000); w.Write(new byte[] { 8, 0, 0, 0, 18, 16 }); }),
                    Packet(10, 948, w => { w.Write(10f); w.Write(11f); w.Write(37.9f); w.Write(12f); }));

                // Exactly seven updates, one per datagram, so index 6 holds the model after the
                // last packet.
                Assert.True(UdpGame.WaitFor(() => { lock (updates) return updates.Count == 7; }));
                var t = updates[6];
                Assert.Equal(100f, t.Player.X);
                Assert.Equal(-50f, t.Player.Z);
                Assert.Equal(3, t.Player.CurrentLapNum);
                Assert.Equal(1, t.Player.CurrentPosition);
                Assert.Equal(RaceStates.Racing, t.SessionInfo.RaceState);
                var lap1 = t.Player.GetLapInfoIfExists(1);
                Assert.True(lap1.LapResultOfficial);
                Assert.Equal(90.5M, lap1.LapTime);
                Assert.Equal(30.1M, lap1.Sector1Time);
                Assert.Equal(12.5M, t.Car.FuelLevel);
                Assert.Equal("Soft", t.Car.FrontLeft.TyreName);
                // The wear was sent as 37.9 and reads back as 37, so the fraction is dropped
                // rather than rounded.
                Assert.Equal(37M, t.Car.FrontLeft.TyreWearPct);
            }
            finally
            {
                reader.Stop();
            }
        }

        [Fact]
        public void FinishedPlayer_GivesTheSessionFinishedState()
        {
            var reader = NewReader();
            Telemetry telemetry = null;
            reader.OnUpdateSelvoVan += (s, e) => telemetry = e.Telemetry;
            reader.Start();
            try
            {
                // Seeking leaves the first 24 body bytes zero. The byte row then lands where the
                // first test's seven fields put it, and it differs from that row only in its last
                // byte, which gives the Finished state.
                UdpGame.Send(Port, Packet(2, 972, w => { w.Seek(24 + 24, SeekOrigin.Begin); w.Write(new byte[] { 1, 3, 0, 0, 0, 0, 0, 0, 0, 0, 2, 4, 3 }); }));
                Assert.True(UdpGame.WaitFor(() => telemetry != null));
                Assert.Equal(RaceStates.Finished, telemetry.SessionInfo.RaceState);
            }
            finally
            {
                reader.Stop();
            }
        }

        [Theory]
        [InlineData("truncated")]
        [InlineData("format2021")]
        [InlineData("shorterThanHeader")]
        [InlineData("unknownPacketId")]
        public void Datagram_NotOfTheFormat_IsRefusedAsFormatInvalid(string kind)
        {
            // Four ways to miss the format: a valid packet cut to 500 bytes, the right layout with
            // another format number, a 3-byte datagram shorter than any header, and an id outside
            // the packet types used above.
            byte[] datagram = kind switch
            {
                "truncated" => Packet(2, 972).AsSpan(0, 500).ToArray(),
                "format2021" => Packet(2, 972, format: 2021),
                "shorterThanHeader" => new byte[] { 0xE6, 0x07, 1 },
                _ => Packet(12, 972),
            };
            var reader = NewReader();
            int invalid = 0, updates = 0;
            reader.OnTelemetryFormatInvalid += (s, e) => invalid++;
            reader.OnUpdateUI += (s, e) => updates++;
            reader.Start();
            try
            {
                UdpGame.Send(Port, datagram);
                Assert.True(UdpGame.WaitFor(() => invalid == 1));
                Assert.Equal(0, updates);
            }
            finally
            {
                reader.Stop();
            }
        }

        [Fact]
        public void NewSessionUid_RaisesResetOnce()
        {
            var reader = NewReader();
            int resets = 0, invalid = 0;
            reader.OnReset += (s, e) => resets++;
            reader.OnTelemetryFormatInvalid += (s, e) => invalid++;
            reader.Start();
            try
            {
                // Lobby packets write nothing into the model; the last datagram marks the end.
                UdpGame.Send(Port, Packet(9, 1191, uid: 1), Packet(9, 1191, uid: 1), Packet(9, 1191, uid: 2), new byte[1]);
                // The test relies on the datagrams being handled in the order sent, so refusing
                // the 1-byte one means the three before it were handled.
                Assert.True(UdpGame.WaitFor(() => invalid == 1));
                // Three packets across session ids 1 and 2 give exactly one reset, so a repeated
                // id raises none.
                Assert.Equal(1, resets);
            }
            finally
            {
                reader.Stop();
            }
        }

        [Fact]
        public void ButtonsAndFlashback_ReachTheModelAndTheUpdate()
        {
            var reader = NewReader();
            var updates = new List<(long Buttons, bool Repeated)>();
            reader.OnUpdateUI += (s, e) => { lock (updates) updates.Add((e.Telemetry.ControllerButtonFlags, e.IsLapIsBeingRepeated)); };
            reader.Start();
            try
            {
                // Four events are sent but three updates are expected. The tuples show the
                // flashback's update keeping the last button flags with the repeated mark, and the
                // next button event clearing that mark.
                UdpGame.Send(Port, Event("BUTN", 0x201), Event("SPTP", 0), Event("FLBK", 0), Event("BUTN", 0x1));
                Assert.True(UdpGame.WaitFor(() => { lock (updates) return updates.Count == 3; }));
                Assert.Equal(new[] { (0x201L, false), (0x201L, true), (0x1L, false) }, updates);
                Assert.Equal("Cross or A + L1 or LB", reader.GetButtonName(0x201));
            }
            finally
            {
                reader.Stop();
            }
        }
    }
}
