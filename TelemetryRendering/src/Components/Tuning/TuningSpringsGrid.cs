/*
 * Builds a spring-data spreadsheet for one spring source. It has a title, a header, five rows
 * keyed by lap number 1 to 5, an average row and a fastest row, stacked downward from the page
 * component's y. Update acts once per lap change. It records the finished lap's time, highlights
 * extents on completed lap rows, and refreshes the fastest and average rows. On every call it also
 * updates the current lap's row. Reset clears the remembered lap, so the next Update repeats the
 * lap-change work.
 */
using System.Collections.Generic;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using SkiaSharp;
using TelemetryEngine;
using TelemetryEngine.Tuning;

namespace TelemetryRendering.Components.Tuning
{
    public class TuningSpringsGrid : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private TuningSpringsHeaderLine _header;
        /// <summary>
        /// Keys are lap numbers 1 to 5; laps beyond 5 have no row and are not shown.
        /// </summary>
        private Dictionary<int, TuningSpringsLine> _lines = new Dictionary<int, TuningSpringsLine>();
        private TuningSpringsLine _avgLine;
        private TuningSpringsLine _fastestLine;
        private TextEntity _layoutName;
        /// <summary>
        /// Selects between the no-rumble and all-data results for extents, fastest and averages.
        /// </summary>
        private TuningSpringSources _springSource;
        private int _lastLap;

        protected override int DefaultWidth
        {
            get { return 1900; }
        }

        protected override int DefaultHeight
        {
            get { return 1500; }
        }

        protected override bool LockAspect
        {
            get { return false; }
        }

        public string Editor_ComponentName
        {
            get { return Strings.PageComponentTypes_Tuning_TuningSpringsSpreadsheet; }
        }

        public TuningSpringsGrid(TuningSpringSources springSource, PageComponent pageComponent) : base(pageComponent)
        {
            int currentX = 0;
            int currentY = pageComponent.Y;

            int rowWidth = 1000;
            int headerHeight = 30;

            // The title is placed at the top right and its text is the spring source's enum name.
            _layoutName = new TextEntity(currentX + 1500, 0, 500, 40, (float)base.Scale, TextFontTypes.Default, 40, AlignmentMethods.Right);
            _layoutName.Value = springSource.ToString();
            currentY = currentY + (int)(_layoutName.Height);

            _springSource = springSource;

            _header = new TuningSpringsHeaderLine(currentX, currentY, rowWidth, headerHeight, base.Anchor);
            int rowHeight = 30;
            // Each header and lap row advances by two row heights plus one pixel, here 30 * 2 + 1
            // = 61.
            currentY = currentY + (headerHeight * 2) + 1;

            int maxIndex = 5;
            for (int index = 1; index <= maxIndex; index++)
            {
                _lines.Add(index, new TuningSpringsLine(springSource, currentX, currentY, rowWidth, rowHeight, base.Anchor));
                // Row 1 is drawn in gray text while later rows keep their default colour.
                if (index == 1) _lines[index].SetTextColor(SKColors.Gray);
                currentY = currentY + (rowHeight * 2) + 1;
            }

            // The average row sits below the lap rows, and the fastest row sits below it.
            _avgLine = new TuningSpringsLine(springSource, currentX, currentY + 4, rowWidth, rowHeight, base.Anchor);
            // The average and fastest rows are shifted down 4 pixels to separate them from the lap
            // rows.
            currentY = currentY + (rowHeight * 2) + 1;
            _fastestLine = new TuningSpringsLine(springSource, currentX, currentY + 4, rowWidth, rowHeight, base.Anchor);
            currentY = currentY + (rowHeight * 2) + 1;

            // Only the title goes through the base elements; the header and rows are drawn
            // explicitly in Render.
            Elements = new List<ILayoutEntity>
            {
                _layoutName
            };

            int width = 1900;
            // With a 40-high title: header at y + 40, lap rows from y + 101 in steps of 61,
            // average at y + 410, fastest at y + 471, final currentY y + 528, so height = 528 + 6
            // = 534.
            int height = currentY - pageComponent.Y + 6;

            SetBase_Size(width, height);
        }

        public void Reset()
        {
            _lastLap = 0;

            foreach (int key in _lines.Keys)
            {
                _lines[key].Reset();
            }

            _avgLine.Reset();
            _fastestLine.Reset();
        }

        public void Update(Telemetry telemetry)
        {
            if ((telemetry.Player?.CurrentLapNum ?? 0) <= 0)
            {
                return;
            }

            // Runs this block once per lap number change; _lastLap is stored at the end to
            // suppress repeats.
            if (_lastLap != telemetry.Player.CurrentLapNum)
            {
                // The row for the lap just finished gets its lap time, if that lap has a row (laps
                // 1 to 5) and a last lap is present.
                if (telemetry.Player.CurrentLapNum > 1 && telemetry.Player.LastLap != null)
                {
                    if (_lines.ContainsKey(telemetry.Player.CurrentLapNum - 1))
                    {
                        _lines[telemetry.Player.CurrentLapNum - 1].UpdateLastLap(telemetry.Player.LastLap.LapTime);
                    }
                }

                // Index 0 has no row, so this highlights extents on rows 1 to CurrentLapNum - 1,
                // that is, the completed laps.
                for (int index = 0; index < telemetry.Player.CurrentLapNum; index++)
                {
                    if (_lines.ContainsKey(index))
                    {
                        _lines[index].HighlightExtents(_springSource == TuningSpringSources.NoRumble ? telemetry.TuningResults.Springs.SpringExtents.NoRumble : telemetry.TuningResults.Springs.SpringExtents.All);
                    }
                }

                _fastestLine.UpdateFastest(_springSource == TuningSpringSources.NoRumble ? telemetry.TuningResults.Springs.SpringFastest.NoRumble : telemetry.TuningResults.Springs.SpringFastest.All);
                _avgLine.UpdateAverages(_springSource == TuningSpringSources.NoRumble ? telemetry.TuningResults.Springs.SpringAverages.NoRumble : telemetry.TuningResults.Springs.SpringAverages.All);

                _lastLap = telemetry.Player.CurrentLapNum;
            }

            // The row for the lap in progress is refreshed on every call, not only on lap changes.
            if (_lines.ContainsKey(telemetry.Player.CurrentLapNum))
            {
                _lines[telemetry.Player.CurrentLapNum].Update(telemetry);
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;

            // Draws the header, the lap rows, the average row and the fastest row in that order.
            _header.Render(canvas);

            foreach (int key in _lines.Keys)
            {
                _lines[key].Render(canvas);
            }

            _avgLine.Render(canvas);
            _fastestLine.Render(canvas);

            base.Render(canvas, X, Y);
        }
    }
}
