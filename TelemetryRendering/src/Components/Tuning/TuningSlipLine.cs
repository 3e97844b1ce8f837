/*
 * Builds and fills one horizontal row of the slip table for a single slip source. The constructor
 * lays out a background, a lap number cell, 22 decimal slip cells and a lap time cell from left to
 * right, and collects them in Elements. Render then hands the row to base.Render at X and Y.
 * Update reads the current lap's slip values for _slipSource and writes each one into the cell at
 * its ColumnField index, and UpdateLastLap can later replace just the lap time. HighlightMinimums
 * compares the values already in the cells, so it is only meaningful after Update or UpdateLastLap
 * has filled them; Reset returns every cell to its starting value.
 */
using System.Collections.Generic;
using TelemetryEngine.Extensions;
using TelemetryEngine.Tuning;
using TelemetryEngine.Telemetry;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using SkiaSharp;
using System;

namespace TelemetryRendering.Components.Tuning
{
    /// <summary>
    /// One row of the slip table for a single slip source: lap number, 22 slip-duration cells and
    /// the lap time.
    /// </summary>
    public class TuningSlipLine : ComponentBaseTuning<EmptyParams>, IComponent
    {
        /// <summary>
        /// Built at the requested width, then widened to 1920 at the end of the constructor, so the
        /// width argument does not decide its final size.
        /// </summary>
        private BackgroundEntity _bg;
        /// <summary>
        /// Set once in the constructor and never changed, so each row shows one source for its
        /// whole life.
        /// </summary>
        private TuningSlipSources _slipSource;

        /// <summary>
        /// Each value is used directly as an index into Columns, so the order fixes the on-screen
        /// column order. There are three phases of six wheels (0-17), then Accel (18-19) and Brake
        /// (20-21). The constructor loop count of 22 must match.
        /// </summary>
        enum ColumnField
        {
            CornerEntry_OF = 0,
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
            Brake_BR
        }

        /// <summary>
        /// The lap number and lap time cells hold text, so callers write already formatted strings
        /// into them, while the slip cells hold decimals.
        /// </summary>
        public CellEntity<string> LapNumberColumn;
        public CellEntity<string> LapTimeColumn;
        /// <summary>
        /// The constructor clears this list and then adds exactly 22 cells, so every ColumnField
        /// cast used as an index falls inside it.
        /// </summary>
        public List<CellEntity<decimal>> Columns = new List<CellEntity<decimal>>();

        protected override int DefaultWidth
        {
            get { return 1900; }
        }

        protected override int DefaultHeight
        {
            get { return 30; }
        }

        protected override bool LockAspect
        {
            get { return false; }
        }

        public string Editor_ComponentName
        {
            get { return "Tuning Slip Line"; }
        }

        /// <summary>
        /// The position, size and anchor go only to the base PageComponent, and every child is
        /// placed from 0,0, so child coordinates are offsets within the row.
        /// </summary>
        public TuningSlipLine(TuningSlipSources slipSource, int x, int y, int width, int rowHeight, Anchor anchor) : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor))
        {

            int currentX = 0;
            int currentY = 0;

            _slipSource = slipSource;

            // This is the background colour for the whole row; shaded slip cells cover it with
            // DarkSlateGray in their own cells.
            SKColor _cellColor = Skins.TimingHeader_BG;
            SKColor _textColor = Skins.TimingHeader_Text;
            string _fontName = TextEntity.Font_Default;

            // Base width unit for the row: slip cells are 80 wide, the lap number cell is 52 and
            // the lap time cell is 90.
            int minCellWidth = 80;

            // The list is still empty here, since only the field initializer has run, so clearing
            // it keeps the count at 22.
            Columns.Clear();

            _bg = new BackgroundEntity(currentX, currentY, width, rowHeight, _cellColor);
            // The lap number cell is 28 narrower than a slip cell, giving 52.
            LapNumberColumn = new CellEntity<string>(currentX, currentY, minCellWidth - 28, rowHeight, _fontName, 14.0f, AlignmentMethods.Center, SKColors.White, SKColors.White);
            currentX += (minCellWidth - 28);
            // Builds one cell per ColumnField value, left to right, each 80 wide.
            for (int col = 0; col < 22; col++)
            {
                CellEntity<decimal> cell = new CellEntity<decimal>(currentX, currentY, minCellWidth, rowHeight, _fontName, 14.0f, AlignmentMethods.Center, SKColors.White, SKColors.White);
                // Each cell starts at 0 with the format string "0.00", the same value Reset
                // restores.
                cell.Value = 0;
                cell.ValueFmt = "0.00";

                // Shades alternate groups of six. For example, col 13 gives floor(13/6) = 2, which
                // is even, so it is shaded. Cols 0-5 and 12-17 are shaded, 6-11 and 18-19 are not,
                // and 20-21 are shaded through the second test.
                if (Math.Floor((decimal)col / 6) % 2 == 0 || col >= 20)
                {
                    cell.BackgroundColor = SKColors.DarkSlateGray;
                }

                Columns.Add(cell);
                currentX += minCellWidth;
            }

            // Starts after the 22 slip cells, at x = 52 + 22 * 80 = 1812, and is 90 wide.
            LapTimeColumn = new CellEntity<string>(currentX, currentY, minCellWidth + 10, rowHeight, _fontName, 14.0f, AlignmentMethods.Center, SKColors.White, SKColors.White);

            // The background is listed first, ahead of the cells placed over it.
            Elements = new List<ILayoutEntity>
            {
                _bg,
                LapNumberColumn,
                LapTimeColumn
            };

            // The slip cells are appended after the three other entries, so their positions in
            // Elements are three higher than their indices in Columns.
            Elements.AddRange(Columns);

            // Gives 22 * 80 + 80 + 80 = 1920.
            _bg.Width = (Columns.Count * minCellWidth) + (minCellWidth) + (minCellWidth);
        }

        /// <summary>
        /// Clears text cells to empty strings and slip cells to 0, and removes every highlight.
        /// Background colours set in the constructor are left as they are.
        /// </summary>
        public void Reset()
        {
            LapNumberColumn.Value = "";
            LapNumberColumn.Highlight = false;
            LapTimeColumn.Value = "";
            LapTimeColumn.Highlight = false;
            Columns.ForEach(e => { e.Value = 0; e.Highlight = false; });
        }

        /// <summary>
        /// Changes only the text colour; background colours and highlight flags are left untouched.
        /// </summary>
        public void SetTextColor(SKColor textColor)
        {
            LapNumberColumn.TextColor = textColor;
            LapTimeColumn.TextColor = textColor;
            Columns.ForEach(e => e.TextColor = textColor);
        }


        /// <summary>
        /// Reads the current lap's values for this row's slip source.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            // Player is dereferenced with no null check, so this must only be called once a player
            // and a lap number exist.
            LapNumberColumn.Value = telemetry.Player.CurrentLapNum.ToString();
            // Looks up the slip group for the current lap number first, then takes the entry for
            // this row's source from that group.
            var _avgSlip = telemetry.TuningResults.SlipValuesGroupForLap(telemetry.Player.CurrentLapNum).Get(_slipSource);

            // Shows the lap time from the current lap's group. UpdateLastLap can overwrite it
            // later with a finished lap's time.
            LapTimeColumn.Value = _avgSlip.LapTime.ToLapTimeString(false);
            // Each line copies one phase and wheel value into the cell whose index is the matching
            // ColumnField, so only the enum values matter and the order of these lines does not.
            Columns[(int)ColumnField.Accel_BF].Value = _avgSlip.Acceleration.BF_SlipDurationMS;
            Columns[(int)ColumnField.Accel_BR].Value = _avgSlip.Acceleration.BR_SlipDurationMS;
            Columns[(int)ColumnField.Brake_BF].Value = _avgSlip.Braking.BF_SlipDurationMS;
            Columns[(int)ColumnField.Brake_BR].Value = _avgSlip.Braking.BR_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_IF].Value = _avgSlip.CornerEntry.IF_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_OF].Value = _avgSlip.CornerEntry.OF_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_BF].Value = _avgSlip.CornerEntry.BF_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_IR].Value = _avgSlip.CornerEntry.IR_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_OR].Value = _avgSlip.CornerEntry.OR_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_BR].Value = _avgSlip.CornerEntry.BR_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_IF].Value = _avgSlip.CornerExit.IF_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_OF].Value = _avgSlip.CornerExit.OF_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_BF].Value = _avgSlip.CornerExit.BF_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_IR].Value = _avgSlip.CornerExit.IR_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_OR].Value = _avgSlip.CornerExit.OR_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_BR].Value = _avgSlip.CornerExit.BR_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_IF].Value = _avgSlip.MidCorner.IF_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_OF].Value = _avgSlip.MidCorner.OF_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_BF].Value = _avgSlip.MidCorner.BF_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_IR].Value = _avgSlip.MidCorner.IR_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_OR].Value = _avgSlip.MidCorner.OR_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_BR].Value = _avgSlip.MidCorner.BR_SlipDurationMS;
        }

        /// <summary>
        /// Replaces only the lap time text; the slip cells keep whatever the last Update wrote.
        /// </summary>
        public void UpdateLastLap(decimal lastLapTime)
        {
            LapTimeColumn.Value = lastLapTime.ToLapTimeString(false);
        }

        /// <summary>
        /// Marks cells that equal the per-field minimums. Values are compared exactly, so every row
        /// holding a tied minimum is highlighted.
        /// </summary>
        public void HighlightMinimums(TuningData_Slip minimums)
        {
            // Lap time is compared as formatted text, so times that look the same on screen count
            // as equal.
            LapTimeColumn.Highlight = LapTimeColumn.Value == minimums.LapTime.ToLapTimeString(false); 
            // Each slip cell is compared as an exact decimal, not as its formatted text. For
            // example, 12.004 and 12.001 both display as 12.00, but they do not count as equal
            // here.
            Columns[(int)ColumnField.CornerEntry_IF].Highlight = Columns[(int)ColumnField.CornerEntry_IF].Value == minimums.CornerEntry.IF_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_OF].Highlight = Columns[(int)ColumnField.CornerEntry_OF].Value == minimums.CornerEntry.OF_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_BF].Highlight = Columns[(int)ColumnField.CornerEntry_BF].Value == minimums.CornerEntry.BF_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_IR].Highlight = Columns[(int)ColumnField.CornerEntry_IR].Value == minimums.CornerEntry.IR_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_OR].Highlight = Columns[(int)ColumnField.CornerEntry_OR].Value == minimums.CornerEntry.OR_SlipDurationMS;
            Columns[(int)ColumnField.CornerEntry_BR].Highlight = Columns[(int)ColumnField.CornerEntry_BR].Value == minimums.CornerEntry.BR_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_IF].Highlight = Columns[(int)ColumnField.CornerExit_IF].Value == minimums.CornerExit.IF_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_OF].Highlight = Columns[(int)ColumnField.CornerExit_OF].Value == minimums.CornerExit.OF_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_BF].Highlight = Columns[(int)ColumnField.CornerExit_BF].Value == minimums.CornerExit.BF_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_IR].Highlight = Columns[(int)ColumnField.CornerExit_IR].Value == minimums.CornerExit.IR_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_OR].Highlight = Columns[(int)ColumnField.CornerExit_OR].Value == minimums.CornerExit.OR_SlipDurationMS;
            Columns[(int)ColumnField.CornerExit_BR].Highlight = Columns[(int)ColumnField.CornerExit_BR].Value == minimums.CornerExit.BR_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_IF].Highlight = Columns[(int)ColumnField.MidCorner_IF].Value == minimums.MidCorner.IF_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_OF].Highlight = Columns[(int)ColumnField.MidCorner_OF].Value == minimums.MidCorner.OF_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_BF].Highlight = Columns[(int)ColumnField.MidCorner_BF].Value == minimums.MidCorner.BF_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_IR].Highlight = Columns[(int)ColumnField.MidCorner_IR].Value == minimums.MidCorner.IR_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_OR].Highlight = Columns[(int)ColumnField.MidCorner_OR].Value == minimums.MidCorner.OR_SlipDurationMS;
            Columns[(int)ColumnField.MidCorner_BR].Highlight = Columns[(int)ColumnField.MidCorner_BR].Value == minimums.MidCorner.BR_SlipDurationMS;

            // The Accel and Brake pairs are not compared with the minimums. The larger of the two
            // is highlighted, and neither is highlighted when they are equal.
            if (Columns[(int)ColumnField.Accel_BF].Value > Columns[(int)ColumnField.Accel_BR].Value)
            {
                Columns[(int)ColumnField.Accel_BF].Highlight = true;
                Columns[(int)ColumnField.Accel_BR].Highlight = false;
            }
            else if (Columns[(int)ColumnField.Accel_BF].Value < Columns[(int)ColumnField.Accel_BR].Value)
            {
                Columns[(int)ColumnField.Accel_BF].Highlight = false;
                Columns[(int)ColumnField.Accel_BR].Highlight = true;
            }
            else
            {
                Columns[(int)ColumnField.Accel_BF].Highlight = false;
                Columns[(int)ColumnField.Accel_BR].Highlight = false;
            }

            if (Columns[(int)ColumnField.Brake_BF].Value > Columns[(int)ColumnField.Brake_BR].Value)
            {
                Columns[(int)ColumnField.Brake_BF].Highlight = true;
                Columns[(int)ColumnField.Brake_BR].Highlight = false;
            }
            else if(Columns[(int)ColumnField.Brake_BF].Value < Columns[(int)ColumnField.Brake_BR].Value)
            {
                Columns[(int)ColumnField.Brake_BF].Highlight = false;
                Columns[(int)ColumnField.Brake_BR].Highlight = true;
            }
            else
            {
                Columns[(int)ColumnField.Brake_BF].Highlight = false;
                Columns[(int)ColumnField.Brake_BR].Highlight = false;
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // A hidden row draws nothing, including its background.
            if (IsHidden) return;
            // The children are drawn by the base renderer with this row's own X and Y passed in as
            // the offset.
            base.Render(canvas, X, Y);
        }
    }
}
