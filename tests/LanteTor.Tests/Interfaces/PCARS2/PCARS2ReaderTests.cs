/*
 * Sends hand-built datagrams in the PCARS2 layout over loopback to readers made by
 * InterfaceFactory, and checks the Telemetry they raise through OnUpdateUI or the message they
 * raise through OnTelemetryFormatInvalid. Packet, Text, RaceData and Participant build the bytes.
 * Start creates a reader, subscribes the test's callbacks and starts it. Each test stops its
 * reader in a finally block, even when an assertion fails. The same builders and port serve the
 * PROJECT_CARS_2, AMS2 and PROJECT_CARS_3 readers.
 */
using System;
using System.IO;
using System.Text;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using Xunit;

namespace LanteTor.Tests.Interfaces.PCARS2
{
    /// <summary>
    /// The game broadcasts the PCARS2 UDP format (v2) to port 5606; datagrams are built from the
    /// published layout: a 12-byte header, then the packet's fields.
    /// </summary>
    [Collection("UDP")]
    public class PCARS2ReaderTests
    {
        /// <summary>
        /// Every reader in these tests is fed on this port, whichever of the three games it was
        /// made for.
        /// </summary>
        const int _PORT_ = 5606;

        /// <summary>
        /// Answers true for every game, both for use and for analysis, so each reader runs fully
        /// licensed.
        /// </summary>
        class Licensed : IInterfaceLicensing
        {
            public bool IsLicensed(GameInterfaces game) => true;
            public bool IsLicensedForAnalysis(GameInterfaces game) => true;
        }

        /// <summary>
        /// Header (packet number, category packet number, partial index 1 of 1, type, version 1),
        /// the fields, then zeros up to the packet's size.
        /// </summary>
        internal static byte[] Packet(byte type, int size, Action<BinaryWriter> write)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // The header is 4 + 4 + 1 + 1 + 1 + 1 = 12 bytes, so the type byte sits at offset 10.
            // The malformed-datagram test writes its type to that same offset.
            w.Write(1u); w.Write(1u); w.Write((byte)1); w.Write((byte)1); w.Write(type); w.Write((byte)1);
            write(w);
            // Pads to the exact packet size, which is what makes a packet valid here. Size must be
            // at least 12 plus the fields written; a smaller size gives a negative length, and the
            // array creation throws.
            w.Write(new byte[size - ms.Length]);
            return ms.ToArray();
        }

        internal static byte[] Text(string text, int size)
        {
            var field = new byte[size];
            // Copies the text into a zero-padded, fixed-width field; "Brands_Hatch" fills 12 of 64
            // bytes. Text longer than size makes CopyTo throw.
            Encoding.UTF8.GetBytes(text).CopyTo(field, 0);
            return field;
        }

        internal static byte[] RaceData(ushort lapsTimeInEvent) => Packet(1, 308, w =>
        {
            // Eight zeroed 4-byte fields, then the track length that the timings test expects back
            // as 1929.5 in TrackLength.
            w.Write(new byte[8 * 4]); w.Write(1929.5f);
            // Four 64-byte names. Only the third holds "Brands Hatch", the TrackName the timings
            // test expects.
            w.Write(Text("Brands_Hatch", 64)); w.Write(Text("Indy", 64)); w.Write(Text("Brands Hatch", 64)); w.Write(Text("Indy", 64));
            // Written at offset 12 + 32 + 4 + 256 = 304, so it ends at 306 of the 308 bytes.
            w.Write(lapsTimeInEvent);
        });

        /// <summary>
        /// One sParticipantInfo: position (top bit: active), zero-based sector, car index, race
        /// state 1 (racing), lap, current time and current sector time.
        /// </summary>
        internal static void Participant(BinaryWriter w, byte position, byte sector, ushort carIndex, byte lap, float time, float sectorTime)
        {
            // The 0x80 marks the car active, so position 2 is written as 0x82. The sector is
            // zero-based, so 1 means the second sector.
            w.Write(new byte[14]); w.Write((byte)(0x80 | position)); w.Write(sector); w.Write((short)0);
            w.Write(carIndex); w.Write((byte)1); w.Write(lap); w.Write(time); w.Write(sectorTime); w.Write((ushort)0);
        }

        /// <summary>
        /// Both handlers are added before Start, so no datagram can be handled before the test is
        /// listening.
        /// </summary>
        static IInterfaceReader Start(GameInterfaces game, Action<TelemetryUpdatedEventArgs> onUpdate, Action<string> onInvalid)
        {
            var reader = InterfaceFactory.NewInterface(game, InterfaceReaderOptions.None, "", false, new Licensed());
            reader.OnUpdateUI += (s, e) => onUpdate(e);
            reader.OnTelemetryFormatInvalid += (s, e) => onInvalid(e.UserMessage);
            reader.Start();
            return reader;
        }

        [Fact]
        public void Timings_TimeStatsAndRaceData_GivePositionsTimesTrackAndSession()
        {
            Telemetry telemetry = null;
            int updates = 0;
            var reader = Start(GameInterfaces.PROJECT_CARS_2, e => { telemetry = e.Telemetry; updates++; }, m => { });
            try
            {
                // Both packets are type 8 and differ only in size. Vehicle 7 belongs to class 3,
                // and class 3 is "GT4". This links each participant's car index 7 to a name and a
                // class.
                byte[] vehicles = Packet(8, 1164, w => { w.Write((ushort)7); w.Write(3u); w.Write(Text("Ginetta G55", 64)); });
                byte[] classes = Packet(8, 1452, w => { w.Write(3u); w.Write(Text("GT4", 20)); });
                // Two cars; slot 0 (the local player) runs second, in sector 2 of lap 3.
                byte[] timings = Packet(3, 1063, w =>
                {
                    // A participant count of 2, then zeroed fields before the per-car entries.
                    w.Write((sbyte)2); w.Write(0u); w.Write(0f); w.Write(new byte[12]);
                    // Slot 0: position 2, second sector, car 7, lap 3, 40.5 s into the lap, 10.25
                    // s into the sector.
                    Participant(w, 2, 1, 7, 3, 40.5f, 10.25f);
                    Participant(w, 1, 0, 7, 4, 5f, 5f);
                    // Each Participant writes 14 + 1 + 1 + 2 + 2 + 1 + 1 + 4 + 4 + 2 = 32 bytes,
                    // so this zero-fills the remaining 30 slots. The result is 12 + 1 + 4 + 4 + 12
                    // + 32 × 32 + 2 = 1059 bytes, padded to 1063.
                    w.Write(new byte[30 * 32]); w.Write((ushort)0);
                });
                // Slot 0: fastest lap 90.5 (sectors 30, 30.25, 30.25), last lap 91.25, last sector 30.25.
                byte[] stats = Packet(7, 1040, w => { w.Write(0u); w.Write(90.5f); w.Write(91.25f); w.Write(30.25f); w.Write(30f); w.Write(30.25f); w.Write(30.25f); });
                // Five datagrams are sent, and the test expects exactly three UI updates from
                // them.
                UdpGame.Send(_PORT_, vehicles, classes, RaceData(12), timings, stats);
                Assert.True(UdpGame.WaitFor(() => updates == 3));

                // Drivers are keyed by slot index as text, and slot 0 is the local player.
                Driver player = telemetry.Drivers["0"];
                Assert.True(player.IsPlayer);
                Assert.Equal(2, player.CurrentPosition);
                // RaceOrder follows position, so slot 1 (position 1) comes before the player.
                Assert.Same(telemetry.Drivers["1"], telemetry.RaceOrder[0]);
                Assert.Same(player, telemetry.RaceOrder[1]);
                Assert.Equal("Ginetta G55", player.Car.CarName);
                Assert.Equal("GT4", player.Car.ClassName);
                Assert.Equal(3, player.CurrentLapNum);
                Assert.Equal(40.5M, player.CurrentLapTime);
                // This equals 40.5 − 10.25 = 30.25: the lap time so far, less the time spent in
                // the current second sector.
                Assert.Equal(30.25M, player.GetOrCreateLapInfo(3).Sector1Time);
                Assert.Equal(10.25M, player.GetOrCreateLapInfo(3).Sector2Time);
                Assert.Equal(90.5M, player.SessionBestLap.LapTime);
                Assert.Equal("Brands Hatch", telemetry.Track.TrackName);
                Assert.Equal("Indy", telemetry.Track.VariationName);
                // 1929.5 is exact as a float, so it compares equal as a decimal.
                Assert.Equal(1929.5M, telemetry.Track.TrackLength);
                Assert.Equal(12, telemetry.SessionInfo.SessionNumLaps);
                Assert.Equal(RaceStates.Racing, telemetry.SessionInfo.RaceState);
            }
            finally
            {
                reader.Stop();
            }
        }

        /// <summary>
        /// sLapsTimeInEvent: a lap count, or with the top bit set, the duration in 5-minute blocks.
        /// </summary>
        [Theory]
        [InlineData((ushort)12, 12, 0)]
        [InlineData((ushort)0x800C, 0, 60)]
        public void RaceData_SessionLength_IsLapsOrMinutes(ushort lapsTimeInEvent, int laps, int minutes)
        {
            Telemetry telemetry = null;
            // AMS2 is read from the same port in the same format.
            var reader = Start(GameInterfaces.AMS2, e => telemetry = e.Telemetry, m => { });
            try
            {
                // 0x800C has the top bit set and 12 in the low bits, so it means 12 × 5 = 60
                // minutes and no lap count. Plain 12 means 12 laps and no duration.
                UdpGame.Send(_PORT_, RaceData(lapsTimeInEvent));
                Assert.True(UdpGame.WaitFor(() => telemetry != null));
                Assert.Equal(laps, telemetry.SessionInfo.SessionNumLaps);
                Assert.Equal(minutes, telemetry.SessionInfo.SessionDurationMins);
            }
            finally
            {
                reader.Stop();
            }
        }

        /// <summary>
        /// Shorter than a header; a timings packet of the wrong size; a names packet of neither
        /// names size.
        /// </summary>
        [Theory]
        [InlineData(3, 5)]
        [InlineData(3, 100)]
        [InlineData(8, 1200)]
        public void MalformedDatagram_RaisesFormatInvalid_NotAnUpdate(byte type, int length)
        {
            int updates = 0;
            string message = null;
            // The callbacks count updates and keep the first invalid-format message.
            var reader = Start(GameInterfaces.PROJECT_CARS_3, e => updates++, m => message = m);
            try
            {
                byte[] datagram = new byte[length];
                // A 5-byte datagram has no offset 10, so it stays all zeros. The longer ones carry
                // the type where a real header would, with zeros elsewhere.
                if (length > 10) datagram[10] = type;
                UdpGame.Send(_PORT_, datagram);
                Assert.True(UdpGame.WaitFor(() => message != null));
                // No update may have been raised by the time the invalid-format message has
                // arrived.
                Assert.Equal(0, updates);
            }
            finally
            {
                reader.Stop();
            }
        }
    }
}
