/*
 * Builds a lap-by-lap slip table for one slip source: a header, five lap rows keyed by lap number
 * 1 to 5, and fastest, average and summary lines beneath them, plus a caption naming the source.
 * Update tracks the player's current lap. When the lap changes, it finishes the previous row,
 * re-highlights minimums and refreshes the aggregate lines, and on every call it feeds live
 * telemetry into the current lap's row. Reset clears all lines and the stored lap so the next
 * Update is treated as a lap change. Render draws the header, the lap rows, the fastest pair of
 * lines and the caption.
 */
using SkiaSharp;
using System.Collections.Generic;
using TelemetryEngine.Tuning;
using TelemetryRendering.Layouts;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryInterfaces;
using TelemetryEngine;
using TelemetryEngine.Telemetry;

namespace TelemetryRendering.Components.Tuning
{
    public class TuningSlipGrid : ComponentBaseTuning<EmptyParams>, IComponent
    {
        //Editor Specs------------------------------------------------------
        protected override int DefaultWidth { get { return 1900; } }
        protected override int DefaultHeight { get { return 256; } }
        protected override bool LockAspect { get { return false; } }

        public string Editor_ComponentName { get { return Strings.PageComponentTypes_Tuning_TuningSlipSpreadsheet; } }


        private Dictionary<int, TuningSlipLine> _lines = new Dictionary<int, TuningSlipLine>();
        private TuningSlipHeaderLine _header;
        private TuningSlipAverageLine _avgLine;
        private TuningSlipFastestLine _fastestLine;
        private TuningSlipSummaryLine _summaryLine;
        private TuningSlipFastestSummaryLine _fastestSummaryLine;


        private TuningSlipSources _slipSource;
        private TextEntity _layoutName;


        public TuningSlipGrid(TuningSlipSources slipSource, PageComponent pageComponent) : base(pageComponent)
        {
            var currentX = 0;
            var currentY = pageComponent.Y;

            // Setting a provisional width of 1000 before the children are built means every child
            // line receives a width of 1000. The final size is set at the end of the constructor.
            SetBase_Size(1000, 0);

            var headerHeight = 30;
            _slipSource = slipSource;

            _header = new TuningSlipHeaderLine(currentX, currentY, (int)Width, headerHeight, Anchor);

            var lineHeight = 30;
            // Lap rows start 61 pixels below the top, which leaves room for the header's two
            // 30-pixel rows.
            currentY += (headerHeight * 2) + 1;


            var numLines = 5;
            for (var li = 1; li <= numLines; li++)
            {
                _lines.Add(li, new TuningSlipLine(slipSource, currentX, currentY, (int)Width, lineHeight, Anchor));
                // The lap 1 row is drawn in grey text.
                if (li == 1) { _lines[li].SetTextColor(SKColors.Gray); }
                currentY += lineHeight + 1;
            }
            // The average and fastest lines share the same position, and so do the summary and
            // fastest-summary lines; Render draws only the fastest pair.
            _avgLine = new TuningSlipAverageLine(currentX, currentY + 4, (int)Width, lineHeight, Anchor);
            _fastestLine = new TuningSlipFastestLine(currentX, currentY + 4, (int)Width, lineHeight, Anchor);
            currentY += lineHeight + 4;

            _summaryLine = new TuningSlipSummaryLine(currentX, currentY + 1, (int)Width, lineHeight, Anchor);
            _fastestSummaryLine = new TuningSlipFastestSummaryLine(currentX, currentY + 1, (int)Width, lineHeight, Anchor);
            currentY += lineHeight + 4;

            //_LayoutName
            _layoutName = new TextEntity(currentX + 1500, 230, 500, 100, (float)Scale, TextFontTypes.Default, 40, AlignmentMethods.Right, false);
            _layoutName.Value = slipSource.ToString();

            Elements = new List<ILayoutEntity> { _layoutName };




            var _width = 1900;
            // With a start Y of y, currentY ends at y + 284 (61 + 5 × 31 + 34 + 34), so the height
            // is 284 + 34 = 318.
            var _height = currentY - pageComponent.Y + lineHeight + 4;
            SetBase_Size(_width, _height);
        }


        /// <summary>
        /// This is the lap number seen by the last Update, so the lap-change work runs once per new
        /// lap. A value of 0 forces it to run on the next valid lap.
        /// </summary>
        private int _lastLap = 0;


        public void Reset()
        {
            _lastLap = 0;
            foreach (var line in _lines.Values)
            {
                line.Reset();
            }
            _avgLine.Reset();
            _fastestLine.Reset();
            _summaryLine.Reset();
            _fastestSummaryLine.Reset();
        }


        public void Update(Telemetry telemetry)
        {
            // Nothing happens without a player or before lap 1, which also guards the Player
            // dereferences below.
            if ((telemetry.Player?.CurrentLapNum ?? 0) <= 0) { return; }

            if (_lastLap != telemetry.Player.CurrentLapNum)
            {
                // On entering lap 3, for example, row 2 receives the completed lap's time, rows 1
                // and 2 are re-highlighted, and row 3 then receives live updates. The ContainsKey
                // checks skip laps with no row, such as a completed lap 6.
                if (telemetry.Player.CurrentLapNum > 1 && telemetry.Player.LastLap != null)
                {
                    if (_lines.ContainsKey(telemetry.Player.CurrentLapNum - 1))
                        _lines[telemetry.Player.CurrentLapNum - 1].UpdateLastLap(telemetry.Player.LastLap.LapTime);
                }
                // The loop starts at 0, but key 0 never exists, so only rows 1 up to the previous
                // lap are highlighted.
                for (var li = 0; li < telemetry.Player.CurrentLapNum; li++)
                {
                    if (_lines.ContainsKey(li))
                        _lines[li].HighlightMinimums(telemetry.TuningResults.SlipMinimums.Get(_slipSource));
                }

                _fastestLine.UpdateFastest(telemetry.TuningResults.SlipFastest.Get(_slipSource));
                _avgLine.UpdateAverages(telemetry.TuningResults.SlipAverages.Get(_slipSource));
                _summaryLine.UpdateAverages(telemetry.TuningResults.SlipAverages.Get(_slipSource));
                _fastestSummaryLine.UpdateFastest(telemetry.TuningResults.SlipFastest.Get(_slipSource));

                _lastLap = telemetry.Player.CurrentLapNum;
            }

            // Live telemetry goes to the current lap's row on every call, but only for laps 1 to
            // 5.
            if (_lines.ContainsKey(telemetry.Player.CurrentLapNum))
                _lines[telemetry.Player.CurrentLapNum].Update(telemetry);
        }



        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) { return; }

            _header.Render(canvas);
            foreach (var line in _lines.Values)
            {
                line.Render(canvas);
            }
            _fastestLine.Render(canvas);
            _fastestSummaryLine.Render(canvas);

            // Finally the component's own elements are drawn, which is only the source caption.
            Render(canvas, X, Y);
        }
    }
}
