/*
 * Builds the fixed two-row column header that sits above the lap rows of the slip angle grid. The
 * constructor lays out eighteen entities with offsets measured from a running x position, then
 * gives each cell its caption once. The grid passes its own width, header height and anchor, and
 * places its first data row two header heights down. Update and Reset do nothing, so after
 * construction Render only draws the same labels at the component's position.
 */
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.Tuning.SlipAngle
{
    /// <summary>
    /// Two-row header: Lap and LapTime span both rows, while each corner phase spans four wheel
    /// columns named OF, IF, IR and OR.
    /// </summary>
    public class TuningSlipAngleHeaderLine : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private BackgroundEntity _bg;

        private CellEntity<string> _lap;

        private CellEntity<string> _cornerEntry;
        private CellEntity<string> _cornerEntryOF;
        private CellEntity<string> _cornerEntryIF;
        private CellEntity<string> _cornerEntryIR;
        private CellEntity<string> _cornerEntryOR;

        private CellEntity<string> _midCorner;
        private CellEntity<string> _midCornerOF;
        private CellEntity<string> _midCornerIF;
        private CellEntity<string> _midCornerIR;
        private CellEntity<string> _midCornerOR;

        private CellEntity<string> _cornerExit;
        private CellEntity<string> _cornerExitOF;
        private CellEntity<string> _cornerExitIF;
        private CellEntity<string> _cornerExitIR;
        private CellEntity<string> _cornerExitOR;

        private CellEntity<string> _lapTime;

        /// <summary>
        /// The default height of 30 matches the single header height the grid passes in.
        /// </summary>
        protected override int DefaultWidth => 1900;
        protected override int DefaultHeight => 30;
        protected override bool LockAspect => false;

        public string Editor_ComponentName => "Tuning Slip Angle Header";

        /// <summary>
        /// The base PageComponent gets rowHeight as its height, while the background and the Lap
        /// and LapTime cells are built rowHeight * 2 tall, so the drawn header is twice the
        /// declared height.
        /// </summary>
        public TuningSlipAngleHeaderLine(int x, int y, int width, int rowHeight, Anchor anchor) : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor))
        {
            // cx and cy are offsets from the component's own origin; X and Y are added only when
            // Render draws the elements.
            int cx = 0;
            int cy = 0;
            
            var bgColor = Skins.TimingHeader_BG;
            var textColor = Skins.TimingHeader_Text;
            var textFont = TextEntity.Font_Default;
            // All eighteen cells share one font and one size of 18.
            var fontSize = 18;

            // The width argument is only a starting width; it is overwritten with the column total
            // once all cells exist.
            _bg = new BackgroundEntity(cx, cy, width, rowHeight * 2, bgColor);

            var singleColSize = 80;
            // A phase spans four single columns, so a phase is 320 px wide.
            var phaseColSize = 4 * singleColSize;

            // Every cell, captions and wheel labels alike, uses the same yellow text and white
            // border.
            var cellTextColor = SkiaSharp.SKColors.Yellow;
            var cellBorderColor = SkiaSharp.SKColors.White;
            // These values are passed to the cell in the same argument position that the row cells
            // fill with 1.
            var cellBorderWidth = 2;

            // The lap column is 28 px narrower than a data column, so it is 52 px wide, and every
            // later column shifts left by 28.
            _lap = new CellEntity<string>(cx, cy, singleColSize - 28, rowHeight * 2, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            // cx is advanced only this once, to 52; every later cell adds whole phase and column
            // widths to it rather than moving cx again.
            cx += singleColSize - 28;
            // Each phase cell fills the top row only, and its four wheel cells sit one row lower
            // under it, so for Corner Entry they start at 52, 132, 212 and 292.
            _cornerEntry = new CellEntity<string>(cx, cy, phaseColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _cornerEntryOF = new CellEntity<string>(cx, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _cornerEntryIF = new CellEntity<string>(cx + singleColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _cornerEntryIR = new CellEntity<string>(cx + singleColSize + singleColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _cornerEntryOR = new CellEntity<string>(cx + singleColSize + singleColSize + singleColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            // Mid Corner starts one phase further right, at 52 + 320 = 372, with its wheel cells
            // at 372, 452, 532 and 612.
            _midCorner = new CellEntity<string>(cx + phaseColSize, cy, phaseColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _midCornerOF = new CellEntity<string>(cx + phaseColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _midCornerIF = new CellEntity<string>(cx + phaseColSize + singleColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _midCornerIR = new CellEntity<string>(cx + phaseColSize + singleColSize + singleColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _midCornerOR = new CellEntity<string>(cx + phaseColSize + singleColSize + singleColSize + singleColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            // Corner Exit starts at 692; its OR cell at 932 ends at 1012, exactly where LapTime
            // begins.
            _cornerExit = new CellEntity<string>(cx + phaseColSize + phaseColSize, cy, phaseColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _cornerExitOF = new CellEntity<string>(cx + phaseColSize + phaseColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _cornerExitIF = new CellEntity<string>(cx + phaseColSize + phaseColSize + singleColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _cornerExitIR = new CellEntity<string>(cx + phaseColSize + phaseColSize + singleColSize + singleColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            _cornerExitOR = new CellEntity<string>(cx + phaseColSize + phaseColSize + singleColSize + singleColSize + singleColSize, cy + rowHeight, singleColSize, rowHeight, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);
            // LapTime starts after three phase groups, at 52 + 960 = 1012, and is 90 px wide.
            _lapTime = new CellEntity<string>(cx + phaseColSize + phaseColSize + phaseColSize, cy, singleColSize + 10, rowHeight * 2, textFont, fontSize, AlignmentMethods.Center, cellTextColor, cellBorderColor, cellBorderWidth);

            // Captions are set here once and never changed, since Update does not touch them.
            _lap.Value = "Lap";
            _cornerEntry.Value = "Corner Entry";
            _cornerEntryOF.Value = "OF";
            _cornerEntryIF.Value = "IF";
            _cornerEntryIR.Value = "IR";
            _cornerEntryOR.Value = "OR";
            _midCorner.Value = "Mid Corner";
            _midCornerOF.Value = "OF";
            _midCornerIF.Value = "IF";
            _midCornerIR.Value = "IR";
            _midCornerOR.Value = "OR";
            _cornerExit.Value = "Corner Exit";
            _cornerExitOF.Value = "OF";
            _cornerExitIF.Value = "IF";
            _cornerExitIR.Value = "IR";
            _cornerExitOR.Value = "OR";
            _lapTime.Value = "LapTime";

            // The background is listed first, ahead of all seventeen cells that sit on it.
            Elements = new List<ILayoutEntity>()
            {
                _bg,
                _lap, _cornerEntry, _cornerEntryOF, _cornerEntryIF, _cornerEntryIR, _cornerEntryOR,
                _midCorner, _midCornerOF, _midCornerIF, _midCornerIR, _midCornerOR,
                _cornerExit, _cornerExitOF, _cornerExitIF, _cornerExitIR, _cornerExitOR,
                _lapTime
            };

            // Background width is 3 × 320 + 80 + 80 = 1120, which covers the columns through
            // LapTime at 1102 px.
            _bg.Width = (phaseColSize * 3) + singleColSize + singleColSize;
        }

        /// <summary>
        /// There is nothing to clear, because the header holds only fixed captions.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Telemetry is ignored; the header looks the same on every frame.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // A hidden header draws nothing at all, background included.
            if (IsHidden) return;
            // Draws every element in Elements, offset by this component's X and Y.
            Render(canvas, X, Y);
        }
    }
}
