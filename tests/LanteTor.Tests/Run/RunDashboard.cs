using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanteTor.Services;
using SkiaSharp;
using TelemetryRendering;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using Xunit;

namespace LanteTor.Tests.Run
{
    /// <summary>
    /// The user's own dashboard for the runs, kept by the service through the app's editor helper:
    /// page 1 shows speed, gear and the last lap's time, each beside a box with the value written
    /// as plain text (so the canvas can be checked against the app's own drawing of the value
    /// sent), a track map, and a page background that flashes at the shift point; page 2 the
    /// tuning slip grid. Every box has a background colour of its own to be found by in the PNG.
    /// </summary>
    public static class RunDashboard
    {
        public const int W = 960, H = 640;

        public static readonly SKColor SpeedBox = new SKColor(0, 0, 120), SpeedText = new SKColor(0, 0, 121);
        public static readonly SKColor GearBox = new SKColor(0, 90, 0), GearText = new SKColor(0, 91, 0);
        public static readonly SKColor LapBox = new SKColor(90, 0, 90), LapText = new SKColor(91, 0, 91);
        public static readonly SKColor Flash = new SKColor(255, 0, 0);

        static PageComponent Text(TelemetryValueTypes value, string strText, int x, int y, SKColor background) =>
            new PageComponent(PageComponentTypes.Text, x, y, 280, 110, Anchor.None,
                new TextParams() { ValueType = value, Text = strText, FontSize = 60, BackgroundColor = background, TextColor = SKColors.White });

        /// <summary>
        /// The user's dashboard "Race" for the values the runs send: 250 km/h, seventh gear, a last
        /// lap of 1:32.500. Made once, in the app in the host.
        /// </summary>
        public static readonly Lazy<Guid> Race = new Lazy<Guid>(() => { AppOnHost.Ensure(); return Create("Race", "250", "7", "1:32.500"); });

        /// <summary>
        /// Saves the dashboard (and its pages) for the signed-in user; its ID. speed, gear and lap
        /// are the texts the live boxes are compared with.
        /// </summary>
        public static Guid Create(string strName, string strSpeed, string strGear, string strLap)
        {
            var live = new Page("Live", W, H);
            live.Components.Add(Text(TelemetryValueTypes.Speed, null, -320, -240, SpeedBox));
            live.Components.Add(Text(TelemetryValueTypes.None, strSpeed, -320, -112, SpeedText));
            live.Components.Add(Text(TelemetryValueTypes.Gear, null, 0, -240, GearBox));
            live.Components.Add(Text(TelemetryValueTypes.None, strGear, 0, -112, GearText));
            live.Components.Add(Text(TelemetryValueTypes.LastLapTime, null, 320, -240, LapBox));
            live.Components.Add(Text(TelemetryValueTypes.None, strLap, 320, -112, LapText));
            live.Components.Add(new PageComponent(PageComponentTypes.TrackMap, 0, 130, 400, 260, Anchor.None, new TrackMapParams()));
            live.BackgroundShiftIndicatorParams = new PageBackgroundShiftIndicatorParams()
            {
                Lights = new List<ShiftIndicatorLightParams>() { new ShiftIndicatorLightParams() { Color = Flash, RPMOffset = -500, CanBeep = true } },
            };

            var tuning = new Page("Tuning", W, H);
            tuning.Components.Add(new PageComponent(PageComponentTypes.Tuning_TuningSlipSpreadsheet, 0, 0, 900, 600, Anchor.None));

            var dashboard = new Dashboard() { DashboardName = strName };
            var sync = ServiceFactory.Factory.GetEditorSyncHelper();
            int iSort = 0;
            foreach (var page in new[] { live, tuning })
            {
                Assert.Equal((true, null), sync.Update(new SelectablePage(page, true)).Result);
                dashboard.DashboardPages_Landscape.Add(new DashboardPage() { PageID = page.PageID, SortID = iSort++ });
            }
            Assert.Equal((true, null), sync.Update(new SelectableDashboard(dashboard, true)).Result);
            return dashboard.DashboardID;
        }

        /// <summary>
        /// Saves what the canvas in view last drew (the host's save) and reads the PNG back.
        /// </summary>
        public static SKBitmap Save()
        {
            string strFolder = Path.Combine(AppOnHost.DataFolder, "png-" + Guid.NewGuid().ToString("N"));
            string strOutput = AppOnHost.Do("save " + strFolder);
            string strFile = Directory.Exists(strFolder) ? Directory.GetFiles(strFolder, "*.png").SingleOrDefault() : null;
            Assert.True(strFile != null, strOutput);
            // LANTETOR_RUN_PNGS names a folder to keep the PNGs in, to look at them.
            string strKeep = Environment.GetEnvironmentVariable("LANTETOR_RUN_PNGS");
            if (!string.IsNullOrEmpty(strKeep))
            {
                Directory.CreateDirectory(strKeep);
                File.Copy(strFile, Path.Combine(strKeep, $"{DateTime.Now:HHmmss.fff}-{new System.Diagnostics.StackTrace().GetFrames().Select(e => e.GetMethod()).First(e => e.DeclaringType.Name.EndsWith("Tests") || e.DeclaringType.DeclaringType?.Name.EndsWith("Tests") == true).Name}.png"));
            }
            return SKBitmap.Decode(strFile);
        }

        /// <summary>
        /// The pixels of the box drawn in colour: the smallest rectangle around them.
        /// </summary>
        public static SKRectI Find(SKBitmap bitmap, SKColor colour)
        {
            int iLeft = int.MaxValue, iTop = int.MaxValue, iRight = -1, iBottom = -1;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (bitmap.GetPixel(x, y) == colour)
                    {
                        iLeft = Math.Min(iLeft, x); iTop = Math.Min(iTop, y);
                        iRight = Math.Max(iRight, x); iBottom = Math.Max(iBottom, y);
                    }
            return iRight < 0 ? SKRectI.Empty : new SKRectI(iLeft, iTop, iRight + 1, iBottom + 1);
        }

        /// <summary>
        /// The light (text) pixels of the box, as offsets from its corner.
        /// </summary>
        public static HashSet<(int, int)> Ink(SKBitmap bitmap, SKRectI box)
        {
            var ink = new HashSet<(int, int)>();
            for (int y = box.Top; y < box.Bottom; y++)
                for (int x = box.Left; x < box.Right; x++)
                {
                    SKColor c = bitmap.GetPixel(x, y);
                    if (c.Red > 160 && c.Green > 160 && c.Blue > 160)
                        ink.Add((x - box.Left, y - box.Top));
                }
            return ink;
        }

        /// <summary>
        /// Whether the live box shows what the text box below it shows: their ink matches, each
        /// pixel within a pixel of the other's (the boxes sit at different fractions of a pixel).
        /// </summary>
        public static bool ShowsTheSame(SKBitmap bitmap, SKColor liveBox, SKColor textBox, out string strWhy)
        {
            SKRectI live = Find(bitmap, liveBox), text = Find(bitmap, textBox);
            HashSet<(int, int)> liveInk = Ink(bitmap, live), textInk = Ink(bitmap, text);
            int Unmatched(HashSet<(int X, int Y)> ink, HashSet<(int, int)> other) =>
                ink.Count(p => !Enumerable.Range(-1, 3).Any(dx => Enumerable.Range(-1, 3).Any(dy => other.Contains((p.X + dx, p.Y + dy)))));
            int iUnmatched = Unmatched(liveInk, textInk) + Unmatched(textInk, liveInk);
            strWhy = $"boxes {live} and {text}, ink {liveInk.Count} and {textInk.Count}, {iUnmatched} pixels unmatched";
            return textInk.Count > 100 && iUnmatched <= textInk.Count / 50;
        }

        /// <summary>
        /// The sessions the service stand-in has been sent.
        /// </summary>
        public static List<Guid> SessionsReceived() =>
            SessionBodiesReceived().Select(e => Guid.Parse((string)(e["sessionGUID"] ?? e["SessionGUID"]))).ToList();

        /// <summary>
        /// The sessions the service stand-in has been sent, as posted, in the order they came.
        /// </summary>
        public static List<Newtonsoft.Json.Linq.JToken> SessionBodiesReceived()
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                var received = Newtonsoft.Json.Linq.JArray.Parse(client.GetStringAsync(AppOnHost.StandInAddress + "/standin/received").Result);
                return received.Where(e => (string)e["route"] == "/api/v2/Telemetry/SaveSession").Select(e => e["body"]).ToList();
            }
        }
    }
}
