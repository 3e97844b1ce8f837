/*
 * Renders one slip-table row for the fastest lap: a "Fast" label, 22 slip duration cells in
 * ColumnField order, and a lap time cell on a shared background. The constructor builds the layout
 * once. UpdateFastest fills every cell from a TuningData_Slip, using an empty one when none is
 * given, and shows each slip duration with its percentage of that lap's time. UpdateLastLap
 * rewrites only the lap time cell, Reset blanks all cells, and Update leaves the row unchanged
 * whatever telemetry it receives.
 */
using System;
using System.Collections.Generic;
using TelemetryEngine.Extensions;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
using SkiaSharp;
using TelemetryEngine.Tuning;

namespace TelemetryRendering.Components.Tuning
{
    public class TuningSlipFastestLine : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private BackgroundEntity _bg;
        /// <summary>
        /// Label cell at the left edge, 52 pixels wide.
        /// </summary>
        public CellEntity<string> LapNumberColumn;
        /// <summary>
        /// Lap time cell at the right end, 90 pixels wide. UpdateFastest and UpdateLastLap both set
        /// it, so whichever runs last is shown.
        /// </summary>
        public CellEntity<string> LapTimeColumn;

        /// <summary>
        /// Member order is the Columns index: entry, mid corner and exit occupy 0..5, 6..11 and
        /// 12..17, and accelerate and brake occupy 18..21. Changing the order moves values into
        /// differently shaded cells, and the member count has to match the 22 cells the constructor
        /// creates.
        /// </summary>
        private enum ColumnField
        {
            CornerEntry_OF,
            CornerEntry_IF,
            CornerEntry_BF,
            CornerEntry_IR,
            CornerEntry_OR,
            CornerEntry_BR,
            MidCorner_OF,
            MidCorner_IF,
            MidCorner_BF,
            MidCorner_IR,
            MidCorner_OR,
            MidCorner_BR,
            CornerExit_OF,
            CornerExit_IF,
            CornerExit_BF,
            CornerExit_IR,
            CornerExit_OR,
            CornerExit_BR,
            Accel_BF,
            Accel_BR,
            Brake_BF,
            Brake_BR,
        }

        protected override int DefaultWidth => 1900;
        protected override int DefaultHeight => 30;
        protected override bool LockAspect => false;

        public string Editor_ComponentName => "Tuning Slip Fastest Line";
        
        /// <summary>
        /// Slip cells addressed through ColumnField; they are created only in the constructor.
        /// </summary>
        public List<CellEntity<string>> Columns = new List<CellEntity<string>>();


        /// <summary>
        /// Builds its own PageComponent of type None from the arguments, so this row does not come
        /// from a page layout and its geometry is whatever the caller passes.
        /// </summary>
        public TuningSlipFastestLine(int x, int y, int width, int rowHeight, Anchor anchor)
            : base(new Layouts.PageComponent(Layouts.PageComponentTypes.None, x, y, width, rowHeight, anchor))
        {
            int _x = 0;
            int _y = 0;


            SKColor bgColor = Skins.TimingHeader_BG;
            SKColor textColor = Skins.TimingHeader_Text;
            string font;

            int colWidth = 80;

            font = TextEntity.Font_Default;

            Columns.Clear();

            // Sized from the width argument at first, then widened at the end of the constructor.
            _bg = new BackgroundEntity(_x, _y, width, rowHeight, bgColor);

            // 80 - 28 gives a 52-pixel label cell, which is where the first slip column begins.
            LapNumberColumn = new CellEntity<string>(_x, _y, colWidth - 28, rowHeight, font, 14, AlignmentMethods.Center, SKColors.White, SKColors.White, 1);
            _x += colWidth - 28;


            // Each slip cell is 80 pixels wide, so cell i begins at x = 52 + 80 × i; after 22
            // cells the lap time cell starts at x = 1812.
            for (int i = 0; i < 22; i++)
            {
                var cell = (new CellEntity<string>(_x, _y, colWidth, rowHeight, font, 12, AlignmentMethods.Center, SKColors.White, SKColors.White, 1));
                cell.Value = "";

                // Integer group i / 6 is 0 for cells 0..5, 1 for 6..11, 2 for 12..17 and 3 for
                // 18..21, and even groups are shaded, darkening corner entry and corner exit. For
                // example, i = 14 is in group 2, so it is shaded. Cells 20 and 21 are darkened
                // separately by i >= 20, while 18 and 19 keep the default colour.
                if (Math.Floor((decimal)i / 6) % 2 == 0 || i >= 20)
                    cell.BackgroundColor = SKColors.DarkSlateGray;

                Columns.Add(cell);
                _x += colWidth;
            }

            LapTimeColumn = new CellEntity<string>(_x, _y, colWidth+10, rowHeight, font, 14, AlignmentMethods.Center, SKColors.White, SKColors.White, 1);


            // Background first, then the label and lap time cells, with the slip cells appended
            // after them.
            this.Elements = new System.Collections.Generic.List<ILayoutEntity>
            {
                _bg,
                LapNumberColumn, LapTimeColumn
            };

            this.Elements.AddRange(Columns);

            // 22 × 80 + 80 + 80 = 1920 pixels wide.
            _bg.Width = (Columns.Count * colWidth) + colWidth + colWidth;

        }

        /// <summary>
        /// Empties every cell's text and removes highlighting; shading and background stay.
        /// </summary>
        public void Reset()
        {
            LapNumberColumn.Value = "";
            LapNumberColumn.Highlight = false;

            LapTimeColumn.Value = "";
            LapTimeColumn.Highlight = false;

            Columns.ForEach(e => {
                e.Value = "";
                e.Highlight = false;
            });
        }

        /// <summary>
        /// Recolours the text in all cells at once; backgrounds keep their colours.
        /// </summary>
        public void SetTextColor(SKColor textColor)
        {
            LapNumberColumn.TextColor = textColor;
            LapTimeColumn.TextColor = textColor;
            Columns.ForEach(e => e.TextColor = textColor);
        }

        public void UpdateLastLap(decimal lastLapTime)
        {
            LapTimeColumn.Value = lastLapTime.ToLapTimeString(false);

        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            
        }

        /// <summary>
        /// The label is set before the null check, so "Fast" shows even when no lap data is
        /// supplied.
        /// </summary>
        public void UpdateFastest(TuningData_Slip fastestLapValues)
        {
            LapNumberColumn.Value = $"Fast";

            // A null argument is replaced by a newly constructed TuningData_Slip, so
            // fastestLapValues itself is never null below. Only the local reference changes; the
            // caller's variable is untouched.
            if (fastestLapValues == null)
                fastestLapValues = new TuningData_Slip();

            LapTimeColumn.Value = fastestLapValues.LapTime.ToLapTimeString(false);

            // Every cell uses the same LapTime, so all percentages are shares of the fastest lap's
            // time.
            Columns[(int)ColumnField.Accel_BF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.Acceleration.BF_SlipDurationMS);
            Columns[(int)ColumnField.Accel_BR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.Acceleration.BR_SlipDurationMS);
            Columns[(int)ColumnField.Brake_BF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.Braking.BF_SlipDurationMS);
            Columns[(int)ColumnField.Brake_BR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.Braking.BR_SlipDurationMS);

            Columns[(int)ColumnField.CornerEntry_IF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerEntry.IF_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_OF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerEntry.OF_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_BF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerEntry.BF_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_IR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerEntry.IR_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_OR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerEntry.OR_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_BR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerEntry.BR_SlipDurationMS);

            Columns[(int)ColumnField.CornerExit_IF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerExit.IF_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_OF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerExit.OF_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_BF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerExit.BF_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_IR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerExit.IR_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_OR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerExit.OR_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_BR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.CornerExit.BR_SlipDurationMS);

            Columns[(int)ColumnField.MidCorner_IF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.MidCorner.IF_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_OF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.MidCorner.OF_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_BF].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.MidCorner.BF_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_IR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.MidCorner.IR_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_OR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.MidCorner.OR_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_BR].Value = GetDisplayValue(fastestLapValues.LapTime, fastestLapValues.MidCorner.BR_SlipDurationMS);

        }

        /// <summary>
        /// With a zero lap time it returns only the slip value, for example "0.00", so there is no
        /// decimal division by zero. Otherwise it appends a one-decimal percentage: slip 9 over lap
        /// time 120 gives "9.00 (7.5%)".
        /// </summary>
        private string GetDisplayValue(decimal lapTime, decimal slipTime)
        {
            if (lapTime == 0) return slipTime.ToString("0.00");
            else return $"{slipTime.ToString("0.00")} ({((slipTime / lapTime) * 100).ToString("0.0")}%)";
        }

        /// <summary>
        /// Hidden rows are skipped; visible ones go to the base three-argument Render at X, Y.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden == true)
                return;

            this.Render(canvas, X, Y);
        }
    }
}
