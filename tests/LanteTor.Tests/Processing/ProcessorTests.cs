/*
 * Runs the F1 23 reader and SelroLixTelemetryProcessor together. Rig attaches the reader to the
 * processor, with a sync interface built on StandInFixture's token helper. Rig.Play sends
 * hand-built datagrams and waits for one UI update per datagram. Posts reads back what the fixture
 * received for one session. A test plays laps, then a Session packet with a new uid to end the
 * session. It then checks which session and analysis-lap posts arrive, including after refused
 * uploads, failing storage or a late sync interface.
 */
using LanteTor.Tests.Interfaces;
using LanteTor.Tests.Service;
using Newtonsoft.Json.Linq;
using SyreBex.BindingModels;
using SyreBex.Sync;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryProcessing;
using TelemetryProcessing.Enums;
using Xunit;
using Status = TelemetryProcessing.ProcessorStatus.ProcessorStatusCode;

namespace LanteTor.Tests.Processing
{
    /// <summary>
    /// The processor joined as the app joins it: the F1 23 reader made by InterfaceFactory, fed the
    /// game's published 2023 UDP format over loopback, uploading to the service stand-in.
    /// </summary>
    [Collection("UDP")]
    public class ProcessorTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// The F1 23 reader is fed on this port.
        /// </summary>
        const int Port = 20777;
        /// <summary>
        /// One car, at position 1.
        /// </summary>
        static readonly byte[] P1 = { 1 };
        private readonly StandInFixture _standIn;

        public ProcessorTests(StandInFixture standIn) { _standIn = standIn; }

        class Licensed : IInterfaceLicensing
        {
            public bool IsLicensed(GameInterfaces game) => true;
            public bool IsLicensedForAnalysis(GameInterfaces game) => true;
        }

        /// <summary>
        /// Tests dispose the Rig through using, which stops the reader and detaches it from the
        /// processor even if an assertion throws.
        /// </summary>
        sealed class Rig : IDisposable
        {
            public readonly IInterfaceReader Reader = InterfaceFactory.NewInterface(GameInterfaces.F1_2023, InterfaceReaderOptions.UDPStream, "Tester", false, new Licensed());
            public readonly SelroLixTelemetryProcessor Processor = new SelroLixTelemetryProcessor("RSDASR", "1.0", "device-1");
            /// <summary>
            /// Status events are added under a lock, and Saw reads them under the same lock.
            /// Handlers and test code may run on different threads.
            /// </summary>
            public readonly List<(Status Status, SyncStatus Sync, int Pending)> Statuses = new List<(Status, SyncStatus, int)>();
            /// <summary>
            /// Incremented with Interlocked by the UI-update handler and read by Play's wait.
            /// </summary>
            int _iUpdates;

            public Rig(ISyncInterface_Telemetry sync, AnalysisSyncMode mode, ILocalTelemetryStorageInterface storage = null)
            {
                // Subscribed before anything is attached, so the earliest statuses are recorded
                // too.
                Processor.OnStatusUpdated += (s, e) => { lock (Statuses) Statuses.Add((e.Status, e.SyncStatus, e.PendingCount)); };
                // With a null sync, no sync interface is attached. With no storage given,
                // NoLocalTelemetryStorageStub is used.
                if (sync != null) Processor.AttachSyncInterface(sync, storage ?? new NoLocalTelemetryStorageStub());
                // Practice and race are both synced, with the same analysis mode, so session type
                // 1 and type 10 behave alike here.
                Processor.AttachTelemetryInterface(Reader, new SyncOptions() { SyncSessionPractice = true, SyncSessionRace = true, AnalysisModePractice = mode, AnalysisModeRace = mode });
                Reader.OnUpdateUI += (s, e) => Interlocked.Increment(ref _iUpdates);
                Reader.Start();
            }

            public void Play(params byte[][] datagrams)
            {
                // The target is fixed before sending, one update per datagram. TwoLaps is 9
                // datagrams, so from 0 updates Play waits for 9.
                int iExpected = _iUpdates + datagrams.Length;
                UdpGame.Send(Port, datagrams);
                Assert.True(UdpGame.WaitFor(() => _iUpdates >= iExpected), $"{_iUpdates} of {iExpected} updates");
            }

            public bool Saw(Func<(Status Status, SyncStatus Sync, int Pending), bool> match) { lock (Statuses) return Statuses.Any(match); }

            public void Dispose()
            {
                // The reader is stopped before the processor detaches from it.
                Reader.Stop();
                Processor.DetachTelemetryInterface();
            }
        }

        /// <summary>
        /// Local storage whose first removal of a sent item fails, as a locked database would.
        /// </summary>
        class StorageFailingOnce : ILocalTelemetryStorageInterface
        {
            int _iDequeues;
            /// <summary>
            /// Nothing is ever pending in this storage, so no item is read back from it.
            /// </summary>
            public Task<int> PendingCount(SyncQueueItem.JsonDataType? dataTypeFilter) => Task.FromResult(0);
            public Task<List<SyncQueueItem>> GetPending(int maxResults) => Task.FromResult(new List<SyncQueueItem>());
            public Task<bool> Queue(List<SyncQueueItem> queueItems) => Task.FromResult(true);
            /// <summary>
            /// Only the first call throws, and it throws from the call itself, not through a
            /// faulted Task. Every later call returns true.
            /// </summary>
            public Task<bool> Dequeue(Guid recordID) => Interlocked.Increment(ref _iDequeues) == 1 ? throw new IOException("database is locked") : Task.FromResult(true);
        }

        /// <summary>
        /// Each call builds a fresh sync interface on a new token helper from the fixture.
        /// </summary>
        SyncInterface_Telemetry Sync() => new SyncInterface_Telemetry(_standIn.NewTokenHelper());

        /// <summary>
        /// What the stand-in holds for a session: its session and its analysis laps, in the order
        /// posted. Waits up to `seconds` for `count` of them.
        /// </summary>
        async Task<List<JToken>> Posts(Guid sessionID, int count, int seconds = 5)
        {
            List<JToken> posts = null;
            // Polls every 100 ms, seconds × 10 times; 5 seconds gives 50 polls. Whatever it has is
            // returned even if there are fewer than count, so callers assert the count themselves.
            for (int i = 0; i < seconds * 10; i++)
            {
                // Analysis laps arrive as a JArray body, and the first element stands for the
                // post. Session GUIDs are matched in either casing. With a count of 0, the loop
                // breaks on the first poll.
                posts = (await _standIn.Received()).Select(e => e["body"] is JArray laps ? laps[0] : e["body"])
                    .Where(e => (string)(e["sessionGUID"] ?? e["SessionGUID"]) == sessionID.ToString()).ToList();
                if (posts.Count >= count) break;
                await Task.Delay(100);
            }
            return posts;
        }

        #region F1 23 datagrams

        static byte[] Packet(byte packetId, int size, ulong uid, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // These fields plus the next line make 7 + 22 = 29 header bytes.
            w.Write((ushort)2023); w.Write((byte)23); w.Write((byte)1); w.Write((byte)5); w.Write((byte)1); w.Write(packetId);
            w.Write(uid); w.Write(0f); w.Write(0u); w.Write(0u); w.Write((byte)0); w.Write((byte)255);      // the player is car 0
            body(w);
            var data = ms.ToArray();
            // Zero-pads to the packet's size. A body longer than size would be cut off.
            Array.Resize(ref data, size);
            return data;
        }

        /// <summary>
        /// Type 1 = practice, 10 = race; a 1000 m track, 1630 s left and no session length given.
        /// </summary>
        static byte[] Session(ulong uid, byte type) => Packet(1, 644, uid, w =>
        {
            // Among these fields are the 1000 m track length and, on the next line, the 1630 s
            // time left. The uid passed in is what tells sessions apart: a Session packet with a
            // different uid starts a new one.
            w.Write((byte)0); w.Write((sbyte)30); w.Write((sbyte)20); w.Write((byte)5); w.Write((ushort)1000);
            w.Write(type); w.Write((sbyte)7); w.Write((byte)0); w.Write((ushort)1630); w.Write((ushort)0);
        });

        static byte[] Participants(string[] names) => Packet(4, 1306, 1, w =>
        {
            // The car count comes first, then one entry per name, in the order given.
            w.Write((byte)names.Length);
            foreach (var name in names)
            {
                w.Write(new byte[] { 0, 255, 0, 1, 0, 44, 10 });       // a human, named in the packet
                // A 48-byte name plus 3 trailing bytes, zero-padded. A name over 51 UTF-8 bytes
                // makes CopyTo throw.
                var bytes = new byte[48 + 3];
                Encoding.UTF8.GetBytes(name).CopyTo(bytes, 0);
                w.Write(bytes);
            }
        });

        /// <summary>
        /// Car i at positions[i], all at the same point of the same lap; times in ms, sector
        /// zero-based, pit 1 = pitting, result 2 = active, 3 = finished.
        /// </summary>
        static byte[] LapData(byte[] positions, byte lap, byte sector, float metres, uint currentMs, uint lastMs = 0, ushort s1Ms = 0, ushort s2Ms = 0, byte pit = 0, byte result = 2) => Packet(2, 1131, 1, w =>
        {
            // Each car's entry is 14 + 16 + 11 + 9 = 50 bytes. Car i in the packet gets
            // positions[i].
            foreach (var position in positions)
            {
                w.Write(lastMs); w.Write(currentMs); w.Write(s1Ms); w.Write((byte)0); w.Write(s2Ms); w.Write((byte)0);
                w.Write(0u); w.Write(metres); w.Write(metres); w.Write(0f);
                // The position and the lap, pit and zero-based sector values are written here.
                w.Write(position); w.Write(lap); w.Write(pit); w.Write((byte)0); w.Write(sector); w.Write(new byte[6]);
                w.Write(position); w.Write((byte)4); w.Write(result); w.Write(new byte[6]);
            }
        });

        static byte[] FinalClassification(byte[] positions) => Packet(8, 1020, 1, w =>
        {
            w.Write((byte)positions.Length);
            foreach (var position in positions)
            {
                w.Write(new byte[] { position, 2, position, 0, 0, 3 });     // laps, grid, points, stops, finished
                // 6 + 39 = 45 bytes per car.
                w.Write(new byte[39]);
            }
        });

        /// <summary>
        /// Lap 1 in 92.5 s (30.0, 31.0, 31.5), lap 2 in 90.0 s (29.5, 30.5, 30.0) ending in the
        /// pits, and the start of lap 3.
        /// </summary>
        static byte[][] TwoLaps(byte type, byte[] positions, params string[] names) => new[]
        {
            Session(1, type), Participants(names),
            LapData(positions, 1, 0, 100, 10000), LapData(positions, 1, 1, 400, 35000, 0, 30000), LapData(positions, 1, 2, 800, 70000, 0, 30000, 31000),
            LapData(positions, 2, 0, 20, 2000, 92500), LapData(positions, 2, 1, 400, 32000, 92500, 29500), LapData(positions, 2, 2, 800, 62000, 92500, 29500, 30500, 1),
            LapData(positions, 3, 0, 10, 1000, 90000),
        };

        #endregion

        /// <summary>
        /// FastestLapOnly picks lap 2, because 90.0 s beats 92.5 s.
        /// </summary>
        [Theory]
        [InlineData(AnalysisSyncMode.AllLaps, new short[] { 1, 2 })]
        [InlineData(AnalysisSyncMode.FastestLapOnly, new short[] { 2 })]
        [InlineData(AnalysisSyncMode.FastestPerPitStop, new short[] { 1 })]     // lap 2 ends the stint in the pits
        public async Task TwoLapsAndANewSession_SendTheSessionAndTheModesAnalysisLaps(AnalysisSyncMode mode, short[] analysisLaps)
        {
            using (var rig = new Rig(Sync(), mode))
            {
                rig.Play(TwoLaps(1, P1, "Tester"));
                // Read before the next Session packet, which replaces the processor's session.
                Guid id = rig.Processor.Session.SessionGUID;
                // Uid 2 differs from TwoLaps' uid 1, so this ends the first session.
                rig.Play(Session(2, 1));

                // Expects the session post plus one post per analysis lap.
                var posts = await Posts(id, 1 + analysisLaps.Length);
                var session = posts.Single(e => e["lapData"] != null).ToObject<Telemetry_SessionBindingModel>();
                Assert.Equal(28, session.SessionDurationMins);      // 1630 s rounded up to the minute, as for every F1 game
                // The times come from the last-lap values of the next lap's packets: 92500 and
                // 90000 ms.
                Assert.Equal(new[] { 92.5M, 90M }, session.LapData.Select(e => e.LapTime));
                // Sector 3 is what is left of the lap: 92.5 − 30 − 31 = 31.5 and 90 − 29.5 − 30.5
                // = 30.
                Assert.Equal(new[] { 30M, 31M, 31.5M, 29.5M, 30.5M, 30M }, session.LapData.SelectMany(e => new[] { e.Sector1, e.Sector2, e.Sector3 }));
                // Each lap's checksum starts with its computed checksum value, then the session
                // GUID.
                Assert.All(session.LapData, e => Assert.StartsWith($"{e.CalculateChecksum(id).ChecksumValue}-{id}-", e.Checksum));

                var laps = posts.Where(e => e["Lap"] != null).ToList();
                Assert.Equal(analysisLaps, laps.Select(e => (short)e["Lap"]));
                Assert.Equal(analysisLaps.Select(e => e == 1 ? 92.5M : 90M), laps.Select(e => (decimal)e["FinalLapTime"]));
            }
        }

        [Fact]
        public async Task SevenQuietSeconds_SendACopy_AndKeepTheSession()
        {
            // No new Session packet is played, so only the quiet period can trigger an upload.
            using (var rig = new Rig(Sync(), AnalysisSyncMode.None))
            {
                rig.Play(TwoLaps(1, P1, "Tester"));
                Guid id = rig.Processor.Session.SessionGUID;

                // Waits up to 9 s, longer than the seven quiet seconds the test's name gives.
                Assert.Single(await Posts(id, 1, 9));
                Assert.Equal(id, rig.Processor.Session.SessionGUID);
                Assert.True(rig.Processor.Session.Submitted);
            }
        }

        [Fact]
        public async Task FinishedRace_GivesTheResultsInTheReadersOrder()
        {
            // Tester runs 2nd, Rival 3rd and Leader 1st.
            var positions = new byte[] { 2, 3, 1 };
            using (var rig = new Rig(Sync(), AnalysisSyncMode.None))
            {
                rig.Play(TwoLaps(10, positions, "Tester", "Rival", "Leader"));
                Guid id = rig.Processor.Session.SessionGUID;
                // Result 3 marks every car finished before the new session ends the race.
                rig.Play(FinalClassification(positions), LapData(positions, 3, 0, 20, 1500, 90000, result: 3), Session(2, 10));

                var session = (await Posts(id, 1)).Single().ToObject<Telemetry_SessionBindingModel>();
                Assert.True(session.ChequeredFlag);
                // The results are sorted by position, 1 to 3, not by participant order.
                Assert.Equal(new[] { "Leader", "Tester", "Rival" }, session.ResultsData.Select(e => e.DriverName));
                Assert.Equal(new byte[] { 1, 2, 3 }, session.ResultsData.Select(e => e.Position));
                Assert.All(session.ResultsData, e => Assert.Equal("", e.Status));
            }
        }

        [Theory]
        [InlineData(400)]
        [InlineData(503)]
        public async Task SessionRefused_400DropsIt_503SendsItLater(int status)
        {
            // Kept so the same interface can be attached again in the 503 case.
            var sync = Sync();
            using (var rig = new Rig(sync, AnalysisSyncMode.AllLaps))
            {
                rig.Play(TwoLaps(1, P1, "Tester"));
                Guid id = rig.Processor.Session.SessionGUID;
                // Armed before the session ends, so the session upload gets the failure status.
                await _standIn.FailNext(status);
                rig.Play(Session(2, 1));

                if (status == 503)
                {
                    // The upload loop waits a minute after a 503; attaching the sync interface again wakes it.
                    Assert.True(UdpGame.WaitFor(() => rig.Saw(e => e.Sync == SyncStatus.SubmitSession) && rig.Processor.GetStatus().SyncStatus == SyncStatus.Idle));
                    // With a count of 0, this returns after one poll: nothing for the session has
                    // arrived yet.
                    Assert.Empty(await Posts(id, 0));
                    rig.Processor.AttachSyncInterface(sync, null);
                }

                // After a 503, the session and both laps are expected. After a 400, only the two
                // laps are.
                var posts = await Posts(id, status == 503 ? 3 : 2);
                Assert.Equal(status == 503, posts.Any(e => e["lapData"] != null));
                Assert.Equal(new short[] { 1, 2 }, posts.Where(e => e["Lap"] != null).Select(e => (short)e["Lap"]));

                Assert.True(UdpGame.WaitFor(() => rig.Processor.GetStatus().PendingCount == 0));
                // A pending count of 3 is the session plus the two analysis laps queued together.
                Assert.True(rig.Saw(e => e.Status == Status.SessionCompleted) && rig.Saw(e => e.Pending == 3) && rig.Saw(e => e.Sync == SyncStatus.SubmitAnalysisLaps));
            }
        }

        [Fact]
        public async Task StorageFailingOnce_TheNextSessionIsStillSent()
        {
            using (var rig = new Rig(Sync(), AnalysisSyncMode.None, new StorageFailingOnce()))
            {
                rig.Play(TwoLaps(1, P1, "Tester"));
                Guid first = rig.Processor.Session.SessionGUID;
                rig.Play(Session(2, 1));
                // The session is still posted, though the first Dequeue threw.
                Assert.Single(await Posts(first, 1));

                // TwoLaps starts with uid 1, which differs from the last uid 2, so a new session
                // begins.
                rig.Play(TwoLaps(1, P1, "Tester"));
                Guid second = rig.Processor.Session.SessionGUID;
                rig.Play(Session(3, 1));

                Assert.Single(await Posts(second, 1));
            }
        }

        [Fact]
        public async Task SessionQueuedWithoutSyncInterface_IsSentOnceOneIsAttached()
        {
            using (var rig = new Rig(null, AnalysisSyncMode.None))
            {
                rig.Play(TwoLaps(1, P1, "Tester"));
                Guid id = rig.Processor.Session.SessionGUID;
                rig.Play(Session(2, 1));
                // Queueing has to finish before the sync interface is attached. SyncWithServerTask
                // can be null, hence the conditional wait.
                Assert.True(rig.Processor.QueueSessionTask.Wait(5000));
                rig.Processor.SyncWithServerTask?.Wait(5000);

                // Attaching now is expected to upload the session queued earlier.
                rig.Processor.AttachSyncInterface(Sync(), null);

                Assert.Single(await Posts(id, 1));
            }
        }
    }
}
