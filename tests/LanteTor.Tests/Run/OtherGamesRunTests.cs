using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LanteTor.Tests.Interfaces;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.Helpers;
using TelemetryInterfaces.TrackMapping;
using Xunit;
using static LanteTor.Tests.Run.AppOnHost;
using static LanteTor.Tests.Rendering.DefaultsAndSyncTests;
using AC = LanteTor.Tests.Interfaces.ACUDP.ACUDPReaderTests;
using PC2 = LanteTor.Tests.Interfaces.PCARS2.PCARS2ReaderTests;

namespace LanteTor.Tests.Run
{
    /// <summary>
    /// The same run with the other games' readers: F1 22, Assetto Corsa on a console (played by
    /// the test on loopback) and the Project CARS 2 format; each dashboard shows the values sent.
    /// </summary>
    [Collection("UDP")]
    public class OtherGamesRunTests
    {
        static readonly Lazy<Guid> _dashboard = RunDashboard.Race;

        /// <summary>
        /// F1 22: the car at 250 km/h in seventh.
        /// </summary>
        static readonly byte[] CarTelemetry = F122(6, 1347, w => { w.Write((ushort)250); w.Write(0.8f); w.Write(0f); w.Write(0f); w.Write((byte)0); w.Write((sbyte)7); w.Write((ushort)11000); });

        /// <summary>
        /// F1 22 round a 1000 m circle at Silverstone: a lap data and a motion packet every 5 m,
        /// laps of 1:32.500 and the start of the next, then the car's status and telemetry.
        /// </summary>
        static void PlayF12022Laps(int iLaps)
        {
            var datagrams = new System.Collections.Generic.List<byte[]>
            {
                F122(1, 632, w => { w.Write((byte)0); w.Write((sbyte)30); w.Write((sbyte)20); w.Write((byte)5); w.Write((ushort)1000); w.Write((byte)10); w.Write((sbyte)7); }),
            };
            for (int iLap = 1; iLap <= iLaps + 1; iLap++)
            {
                for (int iMetre = 0; iMetre < (iLap <= iLaps ? 1000 : 50); iMetre += 5)
                {
                    uint lapMs = (uint)(iMetre * 92 + 1);
                    datagrams.Add(F122(2, 972, w =>
                    {
                        w.Write(iLap == 1 ? 0u : 92500u); w.Write(lapMs); w.Write((ushort)0); w.Write((ushort)0); w.Write((float)iMetre); w.Write((float)(iLap * 1000 + iMetre)); w.Write(0f);
                        w.Write(new byte[] { 1, (byte)iLap, 0, 0, 0, 0, 0, 0, 0, 0, 1, 4, 2 });
                    }));
                    double angle = iMetre / 1000.0 * 2 * Math.PI;
                    datagrams.Add(F122(0, 1464, w => { w.Write((float)(160 * Math.Cos(angle))); w.Write(0f); w.Write((float)(160 * Math.Sin(angle))); }));
                }
            }
            datagrams.Add(F122(7, 1058, w => { w.Write(new byte[] { 0, 0, 1, 56, 0 }); w.Write(12.5f); w.Write(110f); w.Write(3f); w.Write((ushort)13000); w.Write((ushort)4000); w.Write(new byte[] { 8, 0, 0, 0, 18, 16 }); }));
            datagrams.Add(CarTelemetry);
            // A few at a time, as a game paces them, so none is lost on the way.
            foreach (var chunk in datagrams.Chunk(10))
            {
                UdpGame.Send(20777, chunk);
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void Run_F12022_DrawsTheValues_RecordsTheTrackMap_AndATapOnTheMapTogglesItsMode()
        {
            Guid dashboardID = _dashboard.Value;
            var mapFile = Utils.ResolveTrackMapReference(GameInterfaces.F1_2022, new Track() { TrackName = "Silverstone" }).AsTrackMapLocalFilePath();
            if (File.Exists(mapFile)) File.Delete(mapFile);
            var dash = BehindTheCheck.Run(GameInterfaces.F1_2022, dashboardID);
            try
            {
                PlayF12022Laps(2);
                Assert.True(UdpGame.WaitFor(() => File.Exists(mapFile)), "the map recorded from the laps is saved");
                // The game goes on sending; the next update shows the map.
                UdpGame.Send(20777, CarTelemetry);
                Do("wait 0.5");
                var canvas = RunDashboard.Save();
                Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.SpeedBox, RunDashboard.SpeedText, out string strSpeed), strSpeed);
                Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.GearBox, RunDashboard.GearText, out string strGear), strGear);
                Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.LapBox, RunDashboard.LapText, out string strLap), strLap);
                Assert.Equal(Pixels(canvas), Pixels(RunDashboard.Save()));

                // The map's mode button, at its bottom right: the map follows the car; the tap is
                // the map's, neither the menu nor another page comes.
                Do("touch 1436 906");
                UdpGame.Send(20777, CarTelemetry);
                Do("wait 0.5");
                Assert.DoesNotContain("layoutMenu", Do("show"));
                var toggled = RunDashboard.Save();
                Assert.NotEqual(Pixels(canvas), Pixels(toggled));
                Assert.True(RunDashboard.ShowsTheSame(toggled, RunDashboard.SpeedBox, RunDashboard.SpeedText, out strSpeed), strSpeed);
            }
            finally
            {
                BehindTheCheck.Close(dash);
                if (File.Exists(mapFile)) File.Delete(mapFile);
            }
        }

        /// <summary>
        /// An Assetto Corsa car update: 250 km/h in seventh (raw gear 8), the lap's time, the last
        /// lap 1:32.500, on the second lap; on the straight at 75 % throttle, or mid-corner (90
        /// degrees of steering, off the pedals) with the rear tyres' slip ratio.
        /// </summary>
        static byte[] ACCarUpdate(int iLapMs, float slipRatio) => AC.Datagram(328, w =>
        {
            w.Write(Encoding.Unicode.GetBytes("a%")); w.Write(328); w.Write(250f); w.Write(new byte[8 + 8 + 12]);
            w.Write(iLapMs); w.Write(92500); w.Write(92500); w.Write(1);
            w.Write(slipRatio == 0 ? 0.75f : 0f); w.Write(0f); w.Write(0f); w.Write(7200f); w.Write(slipRatio == 0 ? 0f : 90f); w.Write(8); w.Write(0f);
            w.Write(new byte[4 * 4 * 3]);                                       // wheel speeds, slip angles
            w.Write(0f); w.Write(0f); w.Write(slipRatio); w.Write(slipRatio);   // slip ratio FL FR RL RR
        });

        [Fact]
        public void Run_AssettoCorsaConsole_HandshakesToTheConsole_DrawsTheValues_AndTheTuningPageFillsFromSlip()
        {
            Guid dashboardID = _dashboard.Value;
            // The console: the game on the address the user enters, at its remote telemetry port.
            using (var console = new UdpClient(new IPEndPoint(IPAddress.Loopback, 9996)))
            {
                console.Client.ReceiveTimeout = 5000;
                var dash = BehindTheCheck.Run(GameInterfaces.ASSETTO_CORSA_UDP, dashboardID, "127.0.0.1");
                IPEndPoint app = null;
                try
                {
                    Assert.Equal(0, AC.ReceiveOperation(console, ref app));     // handshake
                    byte[] response = AC.Datagram(408, w => { w.Write(AC.Name("ks_ferrari")); w.Write(AC.Name("Ann Driver")); w.Write(4242); w.Write(1); w.Write(AC.Name("monza")); });
                    console.Send(response, response.Length, app);
                    Assert.Equal(1, AC.ReceiveOperation(console, ref app));     // car updates
                    Assert.Equal(2, AC.ReceiveOperation(console, ref app));     // lap events

                    byte[] lap = AC.Datagram(212, w => { w.Write(0); w.Write(1); w.Write(AC.Name("Ann Driver")); w.Write(AC.Name("ks_ferrari")); w.Write(92500); });
                    console.Send(lap, lap.Length, app);
                    byte[] car = ACCarUpdate(12000, 0f);
                    console.Send(car, car.Length, app);
                    WaitForScreen(e => !e.Contains("Waiting for telemetry signal"));
                    Do("wait 0.5");
                    var canvas = RunDashboard.Save();
                    Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.SpeedBox, RunDashboard.SpeedText, out string strSpeed), strSpeed);
                    Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.GearBox, RunDashboard.GearText, out string strGear), strGear);
                    Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.LapBox, RunDashboard.LapText, out string strLap), strLap);

                    // The tuning page, then a second mid-corner with the rear wheels sliding.
                    Do("touch 200 600");
                    console.Send(car, car.Length, app);
                    Do("wait 0.5");
                    var before = RunDashboard.Save();
                    Assert.True(RunDashboard.Find(before, RunDashboard.SpeedBox).IsEmpty);
                    for (int iMs = 12100; iMs <= 13000; iMs += 100)
                    {
                        byte[] slip = ACCarUpdate(iMs, 0.3f);
                        console.Send(slip, slip.Length, app);
                        Thread.Sleep(10);
                    }
                    Do("wait 0.5");
                    Assert.NotEqual(Pixels(before), Pixels(RunDashboard.Save()));
                }
                finally
                {
                    BehindTheCheck.Close(dash);
                }
                // Closing stops the reader, which dismisses its subscription.
                Assert.Equal(3, AC.ReceiveOperation(console, ref app));
            }
        }

        [Fact]
        public void Run_ProjectCars2Format_DrawsTheLapTimes()
        {
            Guid dashboardID = _dashboard.Value;
            var dash = BehindTheCheck.Run(GameInterfaces.PROJECT_CARS_2, dashboardID);
            try
            {
                byte[] timings = PC2.Packet(3, 1063, w =>
                {
                    w.Write((sbyte)1); w.Write(0u); w.Write(0f); w.Write(new byte[12]);
                    PC2.Participant(w, 1, 0, 7, 2, 5f, 5f);
                    w.Write(new byte[31 * 32]); w.Write((ushort)0);
                });
                // The player's fastest and last lap: 1:32.500.
                byte[] stats = PC2.Packet(7, 1040, w => { w.Write(0u); w.Write(92.5f); w.Write(92.5f); w.Write(30.25f); w.Write(30f); w.Write(31f); w.Write(31.5f); });
                UdpGame.Send(5606, PC2.RaceData(12), timings, stats);
                WaitForScreen(e => !e.Contains("Waiting for telemetry signal"));
                Do("wait 0.5");
                var canvas = RunDashboard.Save();
                Assert.True(RunDashboard.ShowsTheSame(canvas, RunDashboard.LapBox, RunDashboard.LapText, out string strLap), strLap);
            }
            finally
            {
                BehindTheCheck.Close(dash);
            }
        }

        static string Pixels(SKBitmap bitmap) => Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(bitmap.Bytes));
    }
}
