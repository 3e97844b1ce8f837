/*
 * Builds eleven left-aligned text rows of oscillation figures on a gray background, all read from
 * the telemetry's tuning results. The constructor stacks the rows 25 pixels apart and then calls
 * Reset, so each row shows only its label before any telemetry arrives. Update rewrites the row
 * text from telemetry.TuningResults on every call and keeps no state of its own between calls.
 * Render draws the entities registered in Elements at the component's position unless the
 * component is hidden.
 */
using System;
using TelemetryEngine.Extensions;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
using SkiaSharp;

namespace TelemetryRendering.Components.Tuning
{
    public class OscillationStats : ComponentBaseTuning<EmptyParams>, IComponent
    {
        /// <summary>
        /// Full-size gray backdrop, listed first in Elements ahead of the text rows.
        /// </summary>
        private BackgroundEntity _bg;
        /// <summary>
        /// Each text row is 20 pixels tall, as wide as the component, starts at x = 5 and takes the
        /// component's Scale as a float.
        /// </summary>
        private TextEntity _oscTotalElapsedSec;
        private TextEntity _oscTotalDistanceM;
        private TextEntity _oscCount;
        private TextEntity _oscPerSec;
        private TextEntity _oscPerMin;
        private TextEntity _oscPerM;
        private TextEntity _oscPerKM;
        private TextEntity _oscPer100Samples;
        private TextEntity _oscPer50PeakMaxAvg;
        private TextEntity _oscPer50PeakMinAvg;
        private TextEntity _oscPer50LastPeak;

        protected override int DefaultWidth => 250;
        protected override int DefaultHeight => 250;
        protected override bool LockAspect => true;

        public string Editor_ComponentName => Strings.PageComponentTypes_Tuning_OscillationStats;

        public OscillationStats(Layouts.PageComponent pageComponent) : base(pageComponent)
        {
            _bg = new BackgroundEntity(0, 0, Width, Height, SKColors.Gray);

            // Running top offset: each row is 20 tall plus a 5-pixel gap, so rows land at y = 5,
            // 30, 55 and so on up to y = 255 for the eleventh.
            int _y = 5;
            _oscTotalElapsedSec = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            _oscTotalDistanceM = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            _oscCount = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            _oscPerSec = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            _oscPerMin = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            _oscPerM = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            _oscPerKM = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            _oscPer100Samples = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            // Construction order, not field order, sets the stacking: the last-peak row is built
            // before the min-average row, so it sits at y = 230 and min average at y = 255.
            _oscPer50PeakMaxAvg = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            _oscPer50LastPeak = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            _oscPer50PeakMinAvg = new TextEntity(5, _y, Width, 20, (float)Scale, AlignmentMethods.Left);
            _y += 25;

            // The four rows derived from the per-100 figures get light yellow text, while the
            // totals and rates above keep the default colour.
            _oscPer100Samples.TextColor = SKColors.LightYellow;
            _oscPer50PeakMaxAvg.TextColor = SKColors.LightYellow;
            _oscPer50PeakMinAvg.TextColor = SKColors.LightYellow;
            _oscPer50LastPeak.TextColor = SKColors.LightYellow;
            

            

            // Reset has to run after every text entity exists, because it writes to all eleven.
            Reset();

            this.Elements = new System.Collections.Generic.List<ILayoutEntity>
            {
                _bg,
                _oscTotalElapsedSec,
                _oscTotalDistanceM,
                _oscCount,
                _oscPerSec,
                _oscPerMin,
                _oscPerM,
                _oscPerKM,
                _oscPer100Samples,
                _oscPer50PeakMaxAvg,
                _oscPer50LastPeak

            };
        }

        /// <summary>
        /// Puts each row back to its bare label with no number, for example "Count:", which clears
        /// figures left by earlier Update calls.
        /// </summary>
        public void Reset()
        {


            _oscTotalElapsedSec.Value = $"ElapsedSec:";
            _oscTotalDistanceM.Value = $"DistanceM:";
            _oscCount.Value = $"Count:";
            _oscPerSec.Value = $"Per/Sec:";
            _oscPerMin.Value = $"Per/Min:";
            _oscPerM.Value = $"Per/Meter:";
            _oscPerKM.Value = $"Per/KM:";
            _oscPer100Samples.Value = $"Per/100 Segments:";
            _oscPer50PeakMaxAvg.Value = $"Per/50 Max Avg:";
            _oscPer50PeakMinAvg.Value = $"Per/50 Min Avg:";
            _oscPer50LastPeak.Value = $"Per/50 Last Peak:";


        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {

            // The (int) casts truncate toward zero, so 12.9 elapsed seconds shows as "ElapsedSec:
            // 12".
            _oscTotalElapsedSec.Value = $"ElapsedSec: {(int)telemetry.TuningResults.OscillationsTotalElapsedSec}";
            _oscTotalDistanceM.Value = $"DistanceM: {(int)telemetry.TuningResults.OscillationsTotalDistanceM}";
            _oscCount.Value = $"Count: {telemetry.TuningResults.OscillationsCount}";
            // Math.Round to 3 places uses banker's rounding by default; for example, 0.12345 per
            // second shows as 0.123, and the next row multiplies by 60 first, giving 7.407.
            _oscPerSec.Value = $"Per/Sec: {Math.Round(telemetry.TuningResults.OscillationsPerSec, 3)}";
            _oscPerMin.Value = $"Per/Min: {Math.Round(telemetry.TuningResults.OscillationsPerSec * 60, 3)}";
            _oscPerM.Value = $"Per/Meter: {Math.Round(telemetry.TuningResults.OscillationsPerMeter, 3)}";
            // Takes the per-meter figure times 1600, then rounds to 3 places; for example, 0.002
            // per meter shows as 3.2.
            _oscPerKM.Value = $"Per/Mile: {Math.Round(telemetry.TuningResults.OscillationsPerMeter * 1600, 3)}";
            _oscPer100Samples.Value = $"Per/50 Segments: {Math.Round(telemetry.TuningResults.OscillationsPer100Samples, 3)}";
            _oscPer50PeakMaxAvg.Value = $"Per/50 Max Avg: {Math.Round(telemetry.TuningResults.OscillationsPer100AvgMax, 3)}";
            _oscPer50PeakMinAvg.Value = $"Per/50 Min Avg: {Math.Round(telemetry.TuningResults.OscillationsPer100AvgMin, 3)}";
            // The last-peak count is written as is, with no rounding.
            _oscPer50LastPeak.Value = $"Per/50 Last Peak: {telemetry.TuningResults.OscillationsPer100LastPeakCount}";
        }

        /// <summary>
        /// Draws nothing while IsHidden is true; otherwise it hands off to the base three-argument
        /// Render with the component's own X and Y.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden == true)
                return;

            this.Render(canvas, X, Y);
        }
    }
}
