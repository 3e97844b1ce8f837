/*
 * Draws one lap row of the slip-angle table on a background: a lap-number cell, twelve decimal
 * cells and a lap-time cell. Update reads the slip values group for the current lap from
 * telemetry.TuningResults. It picks the group for the configured slip source and copies the
 * averages into cells by ColumnField index. UpdateLastLap later overwrites only the lap-time cell.
 * Reset blanks the text cells, zeroes the numbers and clears all highlights.
 */
using System;
using System.Collections.Generic;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.Tuning.SlipAngle
{
    public class TuningSlipAngleLine : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private BackgroundEntity _bg;

        private TuningSlipSources _slipSource;

        public CellEntity<string> LapNumberColumn;
        public List<CellEntity<decimal>> Columns = new List<CellEntity<decimal>>();
        public CellEntity<string> LapTimeColumn;

        /// <summary>
        /// Each value is the index of its cell in Columns. The cells are ordered entry, mid-corner
        /// and exit, each with OF, IF, IR, OR, so cells can be assigned in any order as long as
        /// this mapping holds.
        /// </summary>
        private enum ColumnField
        {
            CornerEntry_OF = 0,
            CornerEntry_IF,
            CornerEntry_IR,
            CornerEntry_OR,
            MidCorner_OF,
            MidCorner_IF,
            MidCorner_IR,
            MidCorner_OR,
            CornerExit_OF,
            CornerExit_IF,
            CornerExit_IR,
            CornerExit_OR
        }

        protected override int DefaultWidth => 1900;
        protected override int DefaultHeight => 30;
        protected override bool LockAspect => false;

        public string Editor_ComponentName => "Tuning Slip Angle Line";

        public TuningSlipAngleLine(TuningSlipSources slipSource, int x, int y, int width, int rowHeight, Anchor anchor) : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor))
        {
            int cx = 0;
            int cy = 0;

            _slipSource = slipSource;

            var bgColor = Skins.TimingHeader_BG;
            var textColor = Skins.TimingHeader_Text;
            var textFont = TextEntity.Font_Default;

            Columns.Clear();
            var colWidth = 80;

            _bg = new BackgroundEntity(cx, cy, width, rowHeight, bgColor);

            // The lap-number cell is 80 − 28 = 52 px wide, so decimal cell i starts at x = 52 +
            // 80i.
            LapNumberColumn = new CellEntity<string>(cx, cy, colWidth - 28, rowHeight, textFont, 14, AlignmentMethods.Center, SkiaSharp.SKColors.White, SkiaSharp.SKColors.White, 1);
            cx += colWidth - 28;

            for (int i = 0; i < 12; i++)
            {
                var column = new CellEntity<decimal>(cx, cy, colWidth, rowHeight, textFont, 14, AlignmentMethods.Center, SkiaSharp.SKColors.White, SkiaSharp.SKColors.White, 1);
                column.Value = 0m;
                column.ValueFmt = "0.00";

                // The result is 0 for i 0–3 and 8–11 and 1 for i 4–7, so the entry and exit groups
                // get the dark background and the mid-corner group keeps the default.
                var seg = Math.Floor((decimal)i / 4m) % 2m;

                if (seg == 0 || i >= 4 * 5)
                {
                    column.BackgroundColor = SkiaSharp.SKColors.DarkSlateGray;
                }

                Columns.Add(column);
                cx += colWidth;
            }

            // Placed after the twelfth cell at x = 52 + 960 = 1012, and 90 px wide.
            LapTimeColumn = new CellEntity<string>(cx, cy, colWidth + 10, rowHeight, textFont, 14, AlignmentMethods.Center, SkiaSharp.SKColors.White, SkiaSharp.SKColors.White, 1);

            Elements = new List<ILayoutEntity>()
            {
                _bg,
                LapNumberColumn,
                LapTimeColumn
            };

            // The decimal cells are added after the fixed cells, so they are drawn on top of the
            // background.
            Elements.AddRange(Columns);

            // Widens the background to 12 × 80 + 80 + 80 = 1120 px.
            _bg.Width = (Columns.Count * colWidth) + colWidth + colWidth;
        }

        public void Reset()
        {
            LapNumberColumn.Value = "";
            LapNumberColumn.Highlight = false;
            LapTimeColumn.Value = "";
            LapTimeColumn.Highlight = false;
            Columns.ForEach(e => {    e.Value = 0m;        e.Highlight = false;     });
        }

        public void SetTextColor(SkiaSharp.SKColor textColor)
        {
            LapNumberColumn.TextColor = textColor;
            LapTimeColumn.TextColor = textColor;
            Columns.ForEach(e => { e.TextColor = textColor; });
        }

        public void Update(Telemetry telemetry)
        {
            LapNumberColumn.Value = telemetry.Player.CurrentLapNum.ToString();

            // The lap number selects the per-lap group, and the constructor's slip source selects
            // which data set inside it is shown.
            var groupData = telemetry.TuningResults.SlipValuesGroupForLap(telemetry.Player.CurrentLapNum).Get(_slipSource);

            // A running value for the lap in progress; the grid replaces it with the official time
            // through UpdateLastLap once the lap ends.
            LapTimeColumn.Value = groupData.LapTime.ToLapTimeString(false);

            Columns[(int)ColumnField.CornerEntry_IF].Value = groupData.CornerEntry.IF_SlipAngleAvg;
            Columns[(int)ColumnField.CornerEntry_OF].Value = groupData.CornerEntry.OF_SlipAngleAvg;
            Columns[(int)ColumnField.CornerEntry_IR].Value = groupData.CornerEntry.IR_SlipAngleAvg;
            Columns[(int)ColumnField.CornerEntry_OR].Value = groupData.CornerEntry.OR_SlipAngleAvg;

            Columns[(int)ColumnField.CornerExit_IF].Value = groupData.CornerExit.IF_SlipAngleAvg;
            Columns[(int)ColumnField.CornerExit_OF].Value = groupData.CornerExit.OF_SlipAngleAvg;
            Columns[(int)ColumnField.CornerExit_IR].Value = groupData.CornerExit.IR_SlipAngleAvg;
            Columns[(int)ColumnField.CornerExit_OR].Value = groupData.CornerExit.OR_SlipAngleAvg;

            Columns[(int)ColumnField.MidCorner_IF].Value = groupData.MidCorner.IF_SlipAngleAvg;
            Columns[(int)ColumnField.MidCorner_OF].Value = groupData.MidCorner.OF_SlipAngleAvg;
            Columns[(int)ColumnField.MidCorner_IR].Value = groupData.MidCorner.IR_SlipAngleAvg;
            Columns[(int)ColumnField.MidCorner_OR].Value = groupData.MidCorner.OR_SlipAngleAvg;
        }

        /// <summary>
        /// Overwrites only the time cell, leaving the slip values from the lap's last Update
        /// unchanged.
        /// </summary>
        public void UpdateLastLap(decimal lastLapTime)
        {
            LapTimeColumn.Value = lastLapTime.ToLapTimeString(false);
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;
            Render(canvas, X, Y);
        }
    }
}
