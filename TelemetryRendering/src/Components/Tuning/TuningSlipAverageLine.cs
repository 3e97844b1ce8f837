/*
 * Renders one row of a slip table: averaged slip durations for each corner phase and wheel, plus
 * an "Avg" label and a lap time. The constructor lays out a narrow label cell, 22 slip cells whose
 * order matches the ColumnField enum, and a lap time cell, all on one background. UpdateAverages
 * fills the row from a TuningData_Slip, and GetDisplayValue adds each slip value's share of the
 * lap time. UpdateLastLap can overwrite just the lap time cell, while Reset and SetTextColor act
 * on every cell. Update ignores live telemetry, so the row changes only through these calls.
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
    public class TuningSlipAverageLine : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private BackgroundEntity _bg;
        /// <summary>
        /// Left-most cell, 52 pixels wide, holding the row label.
        /// </summary>
        public CellEntity<string> LapNumberColumn;
        /// <summary>
        /// Right-most cell, 90 pixels wide, after the 22 slip columns. UpdateAverages and
        /// UpdateLastLap both write to it, so the later call wins.
        /// </summary>
        public CellEntity<string> LapTimeColumn;

        /// <summary>
        /// Each member's position is the index of its cell in Columns. Indexes 0 to 17 are corner
        /// entry, mid corner and corner exit in groups of six, and 18 to 21 are accelerate and
        /// brake. Reordering members moves values into different cells, and the member count must
        /// stay equal to the 22 cells the constructor builds.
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

        public string Editor_ComponentName => "Tuning Slip Avg Line";
        
        /// <summary>
        /// Slip cells indexed by ColumnField; they are created only in the constructor.
        /// </summary>
        public List<CellEntity<string>> Columns = new List<CellEntity<string>>();

        /// <summary>
        /// The base receives a PageComponent of type None built from these arguments rather than
        /// one taken from a page layout, so position, width and row height come straight from the
        /// caller.
        /// </summary>
        public TuningSlipAverageLine(int x, int y, int width, int rowHeight, Anchor anchor)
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

            // Starts at the caller's width, then is resized at the end of the constructor once the
            // column count is known.
            _bg = new BackgroundEntity(_x, _y, width, rowHeight, bgColor);

            // The label cell is 28 pixels narrower than a slip column: 80 - 28 = 52, so the first
            // slip column starts at x = 52.
            LapNumberColumn = new CellEntity<string>(_x, _y, colWidth - 28, rowHeight, font, 14, AlignmentMethods.Center, SKColors.White, SKColors.White, 1);
            _x += colWidth - 28;


            // Slip columns follow at 80-pixel steps, so column i starts at x = 52 + 80 × i, and
            // the lap time cell lands at 52 + 22 × 80 = 1812.
            for (int i = 0; i < 22; i++)
            {
                var cell = (new CellEntity<string>(_x, _y, colWidth, rowHeight, font, 12, AlignmentMethods.Center, SKColors.White, SKColors.White, 1));
                cell.Value = "";

                // Flooring i / 6 gives group 0 for cells 0..5, 1 for 6..11, 2 for 12..17 and 3 for
                // 18..21. Even groups are shaded, so corner entry and corner exit are dark and mid
                // corner is not. Cells 18 and 19 stay plain, and cells 20 and 21 are darkened by
                // the i >= 20 test.
                if (Math.Floor((decimal)i / 6) % 2 == 0 || i >= 20)
                    cell.BackgroundColor = SKColors.DarkSlateGray;

                Columns.Add(cell);
                _x += colWidth;
            }

            LapTimeColumn = new CellEntity<string>(_x, _y, colWidth+10, rowHeight, font, 14, AlignmentMethods.Center, SKColors.White, SKColors.White, 1);


            // The background comes first, followed by the label and lap time cells; the 22 slip
            // cells are appended after them.
            this.Elements = new System.Collections.Generic.List<ILayoutEntity>
            {
                _bg,
                LapNumberColumn, LapTimeColumn
            };

            this.Elements.AddRange(Columns);

            // With 22 columns this gives 22 × 80 + 80 + 80 = 1920 pixels.
            _bg.Width = (Columns.Count * colWidth) + colWidth + colWidth;

        }

        /// <summary>
        /// Blanks every cell and clears its highlight; background and shading colours are left as
        /// they are.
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
        /// Applies one text colour to the label, the lap time and all slip cells; background
        /// colours are not touched.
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
        /// avgSlipValues must be non-null, because it and its Acceleration, Braking, CornerEntry,
        /// CornerExit and MidCorner parts are dereferenced directly. Every slip cell is measured
        /// against the same LapTime, so each percentage is a share of that lap.
        /// </summary>
        public void UpdateAverages(TuningData_Slip avgSlipValues)
        {
            LapNumberColumn.Value = $"Avg";
            LapTimeColumn.Value = avgSlipValues.LapTime.ToLapTimeString(false);

            Columns[(int)ColumnField.Accel_BF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.Acceleration.BF_SlipDurationMS);
            Columns[(int)ColumnField.Accel_BR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.Acceleration.BR_SlipDurationMS);
            Columns[(int)ColumnField.Brake_BF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.Braking.BF_SlipDurationMS);
            Columns[(int)ColumnField.Brake_BR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.Braking.BR_SlipDurationMS);

            Columns[(int)ColumnField.CornerEntry_IF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerEntry.IF_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_OF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerEntry.OF_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_BF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerEntry.BF_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_IR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerEntry.IR_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_OR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerEntry.OR_SlipDurationMS);
            Columns[(int)ColumnField.CornerEntry_BR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerEntry.BR_SlipDurationMS);

            Columns[(int)ColumnField.CornerExit_IF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerExit.IF_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_OF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerExit.OF_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_BF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerExit.BF_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_IR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerExit.IR_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_OR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerExit.OR_SlipDurationMS);
            Columns[(int)ColumnField.CornerExit_BR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.CornerExit.BR_SlipDurationMS);

            Columns[(int)ColumnField.MidCorner_IF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.MidCorner.IF_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_OF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.MidCorner.OF_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_BF].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.MidCorner.BF_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_IR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.MidCorner.IR_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_OR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.MidCorner.OR_SlipDurationMS);
            Columns[(int)ColumnField.MidCorner_BR].Value = GetDisplayValue(avgSlipValues.LapTime, avgSlipValues.MidCorner.BR_SlipDurationMS);

        }

        /// <summary>
        /// With a zero lap time it returns only the slip value, such as "4.50", which also avoids
        /// the DivideByZeroException that decimal division throws. Otherwise it appends a
        /// percentage: slip 4.5 over lap time 90 gives "4.50 (5.0%)". Both numbers use the current
        /// culture's decimal separator.
        /// </summary>
        private string GetDisplayValue(decimal lapTime, decimal slipTime)
        {
            if (lapTime == 0) return slipTime.ToString("0.00");
            else return $"{slipTime.ToString("0.00")} ({((slipTime / lapTime) * 100).ToString("0.0")}%)";
        }

        /// <summary>
        /// Nothing is drawn while IsHidden is true; otherwise the base three-argument Render runs
        /// at X, Y.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden == true)
                return;

            this.Render(canvas, X, Y);
        }
    }
}
