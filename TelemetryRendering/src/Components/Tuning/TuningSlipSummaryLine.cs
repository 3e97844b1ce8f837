/*
 * Lays out and fills a two-row summary strip of tyre slip time. The first row holds a lap label
 * and three phase cells (corner entry, mid corner, corner exit); the second row holds one combined
 * cell spanning all three. The constructor fixes the geometry once. Reset, SetTextColor, Update
 * and UpdateAverages then only change cell values, highlights and text colour. UpdateAverages sums
 * six slip durations per phase and formats each total, with its share of lap time when a lap time
 * is known.
 */
using System.Collections.Generic;
using TelemetryEngine.Tuning;
using TelemetryEngine.Telemetry;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using SkiaSharp;
using TelemetryEngine.Extensions;
using System.Linq;

namespace TelemetryRendering.Components.Tuning
{
    public class TuningSlipSummaryLine : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private BackgroundEntity _bg;

        /// <summary>
        /// Values 0 to 2 index Columns in the order the constructor adds the cells, so the enum
        /// order must match that loop.
        /// </summary>
        enum ColumnField
        {
            CornerEntry = 0,
            MidCorner,
            CornerExit,
            Combined
        }

        public CellEntity<string> LapNumberColumn;
        public CellEntity<string> CombinedColumn;
        /// <summary>
        /// Holds the three phase cells, filled by the constructor and never resized afterwards.
        /// </summary>
        public List<CellEntity<string>> Columns = new List<CellEntity<string>>();

        protected override int DefaultWidth
        {
            get { return 1900; }
        }

        protected override int DefaultHeight
        {
            get { return 60; }
        }

        protected override bool LockAspect
        {
            get { return false; }
        }

        public string Editor_ComponentName
        {
            get { return "Tuning Slip Summary Line"; }
        }

        public TuningSlipSummaryLine(int x, int y, int width, int rowHeight, Anchor anchor) : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor))
        {
            int currentX = 0;
            int currentY = 0;

            // The background uses the timing-header colour, while every cell is created with white
            // text and fill arguments.
            SKColor cellColor = Skins.TimingHeader_BG;
            SKColor textColor = Skins.TimingHeader_Text;
            string fontName = TextEntity.Font_Default;

            int minCellWidth = 80;

            Columns.Clear();

            // The width passed in is provisional; the last constructor line replaces it with the
            // summed cell widths.
            _bg = new BackgroundEntity(currentX, currentY, width, rowHeight * 2, cellColor);
            // The lap cell is 52 wide (80 - 28) and two rows tall, so the phase cells start at x =
            // 52.
            LapNumberColumn = new CellEntity<string>(currentX, currentY, minCellWidth - 28, rowHeight * 2, fontName, 14.0f, AlignmentMethods.Center, SKColors.White, SKColors.White);
            currentX += (minCellWidth - 28);
            for (int col = 0; col < 3; col++)
            {
                // Each phase cell is 480 wide (80 * 6), giving x = 52, 532 and 1012 across the top
                // row.
                CellEntity<string> cell = new CellEntity<string>(currentX, currentY, minCellWidth * 6, rowHeight, fontName, 14.0f, AlignmentMethods.Center, SKColors.White, SKColors.White);
                cell.Value = "";
                cell.ValueFmt = "0.00";

                // Columns 0 and 2 get a dark background and column 1 keeps its default, so
                // neighbouring cells alternate.
                if (col % 2 == 0)
                {
                    cell.BackgroundColor = SKColors.DarkSlateGray;
                }

                Columns.Add(cell);
                currentX += (int)cell.Width;
            }

            // 1440 = 80 * 18 = 3 * 480, so the combined cell sits under the three phase cells at
            // the first column's x, one row down.
            CombinedColumn = new CellEntity<string>(Columns.First().X, currentY + rowHeight, minCellWidth * 18, rowHeight, fontName, 14.0f, AlignmentMethods.Center, SKColors.White, SKColors.White);
            CombinedColumn.Value = "";
            CombinedColumn.ValueFmt = "0.00";

            Elements = new List<ILayoutEntity>
            {
                _bg,
                LapNumberColumn,
                CombinedColumn
            };

            Elements.AddRange(Columns);

            // With the sizes above, the background becomes 1440 + 52 = 1492 wide, matching the
            // drawn cells rather than the width argument.
            _bg.Width = Columns.Sum(e => e.Width) + LapNumberColumn.Width;
        }

        public void Reset()
        {
            LapNumberColumn.Value = "";
            LapNumberColumn.Highlight = false;
            CombinedColumn.Value = "";
            CombinedColumn.Highlight = false;
            Columns.ForEach(e => { e.Value = ""; e.Highlight = false; });
        }

        public void SetTextColor(SKColor textColor)
        {
            LapNumberColumn.TextColor = textColor;
            CombinedColumn.TextColor = textColor;
            Columns.ForEach(e => e.TextColor = textColor);
        }

        public void Update(Telemetry telemetry)
        {
            LapNumberColumn.Value = telemetry.Player.CurrentLapNum.ToString();
        }

        public void UpdateAverages(TuningData_Slip avgSlipValues)
        {
            // Puts a summary label in the lap cell in place of a lap number.
            LapNumberColumn.Value = "Σ" + "Avg";
            // Each phase total adds the six per-position slip durations of that phase. allTotal is
            // the sum of the three phase totals.
            decimal entryTotal = avgSlipValues.CornerEntry.BF_SlipDurationMS + avgSlipValues.CornerEntry.BR_SlipDurationMS + avgSlipValues.CornerEntry.IF_SlipDurationMS + avgSlipValues.CornerEntry.IR_SlipDurationMS + avgSlipValues.CornerEntry.OF_SlipDurationMS + avgSlipValues.CornerEntry.OR_SlipDurationMS;
            decimal midTotal = avgSlipValues.MidCorner.BF_SlipDurationMS + avgSlipValues.MidCorner.BR_SlipDurationMS + avgSlipValues.MidCorner.IF_SlipDurationMS + avgSlipValues.MidCorner.IR_SlipDurationMS + avgSlipValues.MidCorner.OF_SlipDurationMS + avgSlipValues.MidCorner.OR_SlipDurationMS;
            decimal exitTotal = avgSlipValues.CornerExit.BF_SlipDurationMS + avgSlipValues.CornerExit.BR_SlipDurationMS + avgSlipValues.CornerExit.IF_SlipDurationMS + avgSlipValues.CornerExit.IR_SlipDurationMS + avgSlipValues.CornerExit.OF_SlipDurationMS + avgSlipValues.CornerExit.OR_SlipDurationMS;
            decimal allTotal = entryTotal + midTotal + exitTotal;

            Columns[(int)ColumnField.CornerEntry].Value  = GetDisplayValue(avgSlipValues.LapTime, entryTotal);
            Columns[(int)ColumnField.MidCorner].Value    = GetDisplayValue(avgSlipValues.LapTime, midTotal);
            Columns[(int)ColumnField.CornerExit].Value   = GetDisplayValue(avgSlipValues.LapTime, exitTotal);
            CombinedColumn.Value   = GetDisplayValue(avgSlipValues.LapTime, allTotal);
        }

        /// <summary>
        /// Example: slipTime 1234.5 and lapTime 90000 give 1234.5 / 90000 * 100 ≈ 1.37, shown as
        /// "1234.50 (1.4%)". A zero lap time skips the division and shows only "1234.50".
        /// </summary>
        private string GetDisplayValue(decimal lapTime, decimal slipTime)
        {
            if (lapTime == 0)
            {
                return (slipTime).ToString("0.00");
            }
            else
            {
                return slipTime.ToString("0.00") + " (" + (slipTime / lapTime * 100).ToString("0.0") + "%)";
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // A hidden strip draws nothing; otherwise drawing is passed to the base with the
            // component position.
            if (IsHidden) return;
            base.Render(canvas, X, Y);
        }
    }
}
