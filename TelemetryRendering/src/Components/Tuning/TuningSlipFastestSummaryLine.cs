/*
 * Draws a two-row tuning summary strip: a lap label cell spans both rows, the top row holds one
 * slip-time cell per corner phase (entry, mid-corner, exit), and the bottom row holds a single
 * combined cell as wide as the three phase cells together. The constructor builds and positions
 * the cells once. Update writes the current lap number, UpdateFastest fills every cell from a
 * fastest-lap slip record, and Reset blanks them. Render draws the component at its own position
 * unless it is hidden.
 */
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;
using TelemetryEngine.Tuning;
using TelemetryRendering.Layouts;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryInterfaces;
using TelemetryEngine;
using TelemetryEngine.Telemetry;

namespace TelemetryRendering.Components.Tuning
{
    public class TuningSlipFastestSummaryLine : ComponentBaseTuning<EmptyParams>, IComponent
    {
        /// <summary>
        /// The first three values are used as indexes into Columns; the combined total goes to
        /// CombinedColumn directly, because Columns holds only three cells.
        /// </summary>
        enum ColumnField
        {
            CornerEntry,
            MidCorner,
            CornerExit,
            Combined
        }



        //Editor Specs------------------------------------------------------
        protected override int DefaultWidth { get { return 1900; } }
        protected override int DefaultHeight { get { return 30; } }
        protected override bool LockAspect { get { return false; } }

        public string Editor_ComponentName { get { return "Tuning Slip Fastest Summary Line"; } }

        private BackgroundEntity _bg;
        public CellEntity<string> LapNumberColumn;
        public CellEntity<string> CombinedColumn;
        public List<CellEntity<string>> Columns = new List<CellEntity<string>>();

        /// <summary>
        /// Worked layout with the 80-pixel base: the lap cell is 52 wide and each phase cell is
        /// 480, so the phases sit at x 52, 532 and 1012. The combined cell starts at 52 and is 1440
        /// wide. The background is first made width wide and two rows tall, then shrunk to 1492.
        /// </summary>
        public TuningSlipFastestSummaryLine(int x, int y, int width, int rowHeight, Anchor anchor)
            : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor))
        {
            var currentX = 0;
            var currentY = 0;

            var headerBGColor = Skins.TimingHeader_BG;
            var headerTextColor = Skins.TimingHeader_Text;
            var font = LayoutEntities.TextEntity.Font_Default;

            Columns.Clear();

            var standardColumnWidth = 80;
            _bg = new BackgroundEntity(currentX, currentY, width, rowHeight * 2, headerBGColor);

            // The lap cell is given twice the row height so it spans both the phase row and the
            // combined row.
            LapNumberColumn = new CellEntity<string>(currentX, currentY, standardColumnWidth - 28, rowHeight * 2, font, 14, AlignmentMethods.Center, SKColors.White, SKColors.White);
            currentX += standardColumnWidth - 28;

            for (var ci = 0; ci < 3; ci++)
            {
                var column = new CellEntity<string>(currentX, currentY, standardColumnWidth * 6, rowHeight, font, 14,
                    AlignmentMethods.Center, SKColors.White, SKColors.White);
                column.Value = "";
                column.ValueFmt = "0.00";

                // Cells 0 and 2 (entry and exit) get a dark fill, so the middle cell stands out
                // between them.
                if (ci % 2 == 0) { column.BackgroundColor = SKColors.DarkSlateGray; }

                Columns.Add(column);
                currentX += (int)column.Width;
            }
            // The combined cell starts at the first phase column's X, one row lower, and its width
            // of 18 × 80 = 1440 equals the three 480-wide phase cells.
            CombinedColumn = new CellEntity<string>(Columns.First().X, currentY + rowHeight, standardColumnWidth * 3 * 6, rowHeight, font, 14,
                AlignmentMethods.Center, SKColors.White, SKColors.White);
            CombinedColumn.Value = "";
            CombinedColumn.ValueFmt = "0.00";

            Elements = new List<ILayoutEntity> { _bg, LapNumberColumn, CombinedColumn };
            Elements.AddRange(Columns);

            // This resizes the background to the cells' total width, 1440 + 52 = 1492, instead of
            // the width passed in.
            _bg.Width = Columns.Sum(e => e.Width) + LapNumberColumn.Width;
        }



        /// <summary>
        /// Clears every cell's text and highlight, including the lap label.
        /// </summary>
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

        /// <summary>
        /// Writes only the lap number; UpdateFastest overwrites this cell with its own label.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            LapNumberColumn.Value = telemetry.Player.CurrentLapNum.ToString();
        }


        public void UpdateFastest(TuningData_Slip fastestSlipValues)
        {
            LapNumberColumn.Value = "ΣFast";

            // Each phase total adds the six per-position slip durations of that phase's record.
            // The combined value is the sum of the three phase totals.
            var cornerEntryMS = fastestSlipValues.CornerEntry.BF_SlipDurationMS + fastestSlipValues.CornerEntry.BR_SlipDurationMS +
                fastestSlipValues.CornerEntry.IF_SlipDurationMS + fastestSlipValues.CornerEntry.IR_SlipDurationMS +
                fastestSlipValues.CornerEntry.OF_SlipDurationMS + fastestSlipValues.CornerEntry.OR_SlipDurationMS;
            var midCornerMS = fastestSlipValues.MidCorner.BF_SlipDurationMS + fastestSlipValues.MidCorner.BR_SlipDurationMS +
                fastestSlipValues.MidCorner.IF_SlipDurationMS + fastestSlipValues.MidCorner.IR_SlipDurationMS +
                fastestSlipValues.MidCorner.OF_SlipDurationMS + fastestSlipValues.MidCorner.OR_SlipDurationMS;
            var cornerExitMS = fastestSlipValues.CornerExit.BF_SlipDurationMS + fastestSlipValues.CornerExit.BR_SlipDurationMS +
                fastestSlipValues.CornerExit.IF_SlipDurationMS + fastestSlipValues.CornerExit.IR_SlipDurationMS +
                fastestSlipValues.CornerExit.OF_SlipDurationMS + fastestSlipValues.CornerExit.OR_SlipDurationMS;
            var combinedMS = cornerEntryMS + midCornerMS + cornerExitMS;

            Columns[(int)ColumnField.CornerEntry].Value = GetDisplayValue(fastestSlipValues.LapTime, cornerEntryMS);
            Columns[(int)ColumnField.MidCorner].Value = GetDisplayValue(fastestSlipValues.LapTime, midCornerMS);
            Columns[(int)ColumnField.CornerExit].Value = GetDisplayValue(fastestSlipValues.LapTime, cornerExitMS);
            CombinedColumn.Value = GetDisplayValue(fastestSlipValues.LapTime, combinedMS);
        }

        /// <summary>
        /// Formats the slip time to two decimals and, when the lap time is non-zero, appends its
        /// share of the lap time. For example, 12.5 and 90 give "12.50 (13.9%)". A zero lap time
        /// gives the bare number, which avoids a decimal divide-by-zero exception.
        /// </summary>
        private string GetDisplayValue(decimal lapTime, decimal slipTime)
        {
            if (lapTime != 0)
                return $"{slipTime:0.00}" + $" ({(slipTime / lapTime * 100):0.0}%)";
            return $"{slipTime:0.00}";
        }





        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) { return; }
            Render(canvas, X, Y);
        }

    }
}
