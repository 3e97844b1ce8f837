/*
 * Draws the fixed two-row column header for a slip table: group titles on the top row,
 * wheel-position labels under each group, and the lap and lap time cells spanning both rows. Every
 * x position is built from one 80-pixel standard width plus the 52-pixel lap cell, so the cells of
 * the lap and summary lines drawn below can line up under these labels. The constructor creates
 * each cell, gives it its fixed label and puts it in Elements with the background first. Render
 * draws those elements at the component's position unless it is hidden. Reset and Update do
 * nothing, because no label depends on telemetry.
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
    /// <summary>
    /// Two-row column header. The top row names each group: corner entry, mid corner, corner exit,
    /// accelerating, braking. The row below names the wheel positions in each group. The lap and
    /// lap time cells span both rows.
    /// </summary>
    public class TuningSlipHeaderLine : ComponentBaseTuning<EmptyParams>, IComponent
    {
        //Editor Specs------------------------------------------------------
        protected override int DefaultWidth { get { return 1900; } }
        /// <summary>
        /// The default height is one row, but the cells fill two rows of rowHeight each; the slip
        /// grid moves its first lap row down by twice the header height to make room.
        /// </summary>
        protected override int DefaultHeight { get { return 30; } }
        protected override bool LockAspect { get { return false; } }

        public string Editor_ComponentName { get { return "Tuning Slip Header"; } }


        /// <summary>
        /// Sized to two rows in the constructor, then widened to 1920 once every cell is placed.
        /// </summary>
        private BackgroundEntity _bg;
        /// <summary>
        /// Top-left cell spanning both rows, at x 0 and 52 wide.
        /// </summary>
        private CellEntity<string> _lap;

        /// <summary>
        /// Group title on the top row; the six fields after it are the wheel cells under it on the
        /// second row, 80 wide each.
        /// </summary>
        private CellEntity<string> _cornerEntry;
        private CellEntity<string> _cornerEntryOF;
        private CellEntity<string> _cornerEntryIF;
        private CellEntity<string> _cornerEntryBF;
        private CellEntity<string> _cornerEntryIR;
        private CellEntity<string> _cornerEntryOR;
        private CellEntity<string> _cornerEntryBR;


        /// <summary>
        /// Same layout as corner entry, shifted one group (480) to the right.
        /// </summary>
        private CellEntity<string> _midCorner;
        private CellEntity<string> _midCornerOF;
        private CellEntity<string> _midCornerIF;
        private CellEntity<string> _midCornerBF;
        private CellEntity<string> _midCornerIR;
        private CellEntity<string> _midCornerOR;
        private CellEntity<string> _midCornerBR;


        /// <summary>
        /// Same layout again, shifted two groups (960) to the right.
        /// </summary>
        private CellEntity<string> _cornerExit;
        private CellEntity<string> _cornerExitOF;
        private CellEntity<string> _cornerExitIF;
        private CellEntity<string> _cornerExitBF;
        private CellEntity<string> _cornerExitIR;
        private CellEntity<string> _cornerExitOR;
        private CellEntity<string> _cornerExitBR;


        /// <summary>
        /// Two-wheel group, drawn to the right of the accelerating group.
        /// </summary>
        private CellEntity<string> _braking;
        private CellEntity<string> _brakingBF;
        private CellEntity<string> _brakingBR;

        /// <summary>
        /// Two-wheel group, drawn straight after the three phase groups.
        /// </summary>
        private CellEntity<string> _accel;
        private CellEntity<string> _accelBF;
        private CellEntity<string> _accelBR;

        /// <summary>
        /// Lap time cell spanning both rows, 10 wider than a standard column (90), at the right end
        /// of the header.
        /// </summary>
        private CellEntity<string> _lapTime;

        public TuningSlipHeaderLine(int x, int y, int width, int rowHeight, Anchor anchor)
            : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor))
        {
            // Positions are relative to the component's own origin; Render passes X and Y when
            // drawing Elements.
            var currentX = 0;
            var currentY = 0;

            var headerBGColor = Skins.TimingHeader_BG;
            var headerTextColor = Skins.TimingHeader_Text;
            var font = LayoutEntities.TextEntity.Font_Default;

            var headerFontSize = 18;

            // Starts at the width passed in; that width is replaced at the end of the constructor,
            // so the background does not follow the width argument.
            _bg = new BackgroundEntity(currentX, currentY, width, rowHeight * 2, headerBGColor);

            // Every x below is derived from this width; the fastest summary line also uses 80, so
            // changing it here means changing it there too, or the columns drift apart.
            var standardColumnWidth = 80;
            // A corner-phase group spans six standard columns (480), one per wheel position.
            var combinedOF_IF_BF__IR_OR_BR_Width = standardColumnWidth * 6;
            // Accelerating and braking groups span two standard columns (160), front and rear.
            var combinedBF_BR_Width = standardColumnWidth * 2;

            // All cells share yellow text, a white border and a 2-pixel border width.
            var headerTextCol = SKColors.Yellow;
            var mainCellBorderCol = SKColors.White;
            var headerCellBorderWidth = 2;

            // The lap cell is 28 narrower than a standard column (52); the other lines use this
            // same width so their columns line up.
            _lap = new CellEntity<string>(currentX, currentY, standardColumnWidth - 28, rowHeight * 2, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            // From here currentX stays at 52; each later x is this base plus whole groups and
            // columns, not a running total.
            currentX += standardColumnWidth - 28;

            //Corner Entry
            _cornerEntry = new CellEntity<string>(currentX, currentY, combinedOF_IF_BF__IR_OR_BR_Width, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            // Each wheel cell sits on the second row, one standard width to the right of the one
            // before it, in the order OF, IF, BF, IR, OR, BR.
            _cornerEntryOF = new CellEntity<string>(currentX, currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            // Wheel cells step 80 apart: IF at 132, BF 212, IR 292, OR 372, BR 452, so the group
            // ends at 532 where mid corner begins.
            _cornerEntryIF = new CellEntity<string>(currentX + standardColumnWidth, currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _cornerEntryBF = new CellEntity<string>(currentX + (standardColumnWidth * 2), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _cornerEntryIR = new CellEntity<string>(currentX + (standardColumnWidth * 3), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _cornerEntryOR = new CellEntity<string>(currentX + (standardColumnWidth * 4), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _cornerEntryBR = new CellEntity<string>(currentX + (standardColumnWidth * 5), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            

            //Mid Corner
            _midCorner = new CellEntity<string>(currentX + combinedOF_IF_BF__IR_OR_BR_Width, currentY, combinedOF_IF_BF__IR_OR_BR_Width, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            // Mid corner starts one group in: 52 + 480 = 532, with its wheel cells from 532 to
            // 932.
            _midCornerOF = new CellEntity<string>(currentX + combinedOF_IF_BF__IR_OR_BR_Width, currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _midCornerIF = new CellEntity<string>(currentX + combinedOF_IF_BF__IR_OR_BR_Width + standardColumnWidth, currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _midCornerBF = new CellEntity<string>(currentX + combinedOF_IF_BF__IR_OR_BR_Width + (standardColumnWidth * 2), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _midCornerIR = new CellEntity<string>(currentX + combinedOF_IF_BF__IR_OR_BR_Width + (standardColumnWidth * 3), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _midCornerOR = new CellEntity<string>(currentX + combinedOF_IF_BF__IR_OR_BR_Width + (standardColumnWidth * 4), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _midCornerBR = new CellEntity<string>(currentX + combinedOF_IF_BF__IR_OR_BR_Width + (standardColumnWidth * 5), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);

            //Corner Exit
            _cornerExit = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 2), currentY, combinedOF_IF_BF__IR_OR_BR_Width, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            // Corner exit starts two groups in: 52 + 960 = 1012, ending at 1492.
            _cornerExitOF = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 2), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _cornerExitIF = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 2) + standardColumnWidth, currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _cornerExitBF = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 2) + (standardColumnWidth * 2), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _cornerExitIR = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 2) + (standardColumnWidth * 3), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _cornerExitOR = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 2) + (standardColumnWidth * 4), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _cornerExitBR = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 2) + (standardColumnWidth * 5), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);

            //Accelerating
            _accel = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 3), currentY, combinedBF_BR_Width, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            // Accelerating starts after all three phase groups: 52 + 1440 = 1492, its BR cell at
            // 1572.
            _accelBF = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 3), currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _accelBR = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 3) + standardColumnWidth, currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);

            //Decelerating
            _braking = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 3) + combinedBF_BR_Width, currentY, combinedBF_BR_Width, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            // Braking follows the accelerating group: 1492 + 160 = 1652, its BR cell at 1732; left
            // to right the header reads accelerating, then braking.
            _brakingBF = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 3) + combinedBF_BR_Width, currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);
            _brakingBR = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 3) + combinedBF_BR_Width + standardColumnWidth, currentY + rowHeight, standardColumnWidth, rowHeight, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);

            //LapTime
            _lapTime = new CellEntity<string>(currentX + (combinedOF_IF_BF__IR_OR_BR_Width * 3) + (combinedBF_BR_Width * 2), currentY, standardColumnWidth + 10, rowHeight * 2, font, headerFontSize, AlignmentMethods.Center, headerTextCol, mainCellBorderCol, headerCellBorderWidth);


            // Labels are set once here; nothing in this component changes them afterwards.
            _lap.Value = "Lap";

            _cornerEntry.Value = "Corner Entry";
            _cornerEntryOF.Value = "OF";
            _cornerEntryIF.Value = "IF";
            _cornerEntryBF.Value = "BF";
            _cornerEntryIR.Value = "IR";
            _cornerEntryOR.Value = "OR";
            _cornerEntryBR.Value = "BR";

            _midCorner.Value = "Mid Corner";
            _midCornerOF.Value = "OF";
            _midCornerIF.Value = "IF";
            _midCornerBF.Value = "BF";
            _midCornerIR.Value = "IR";
            _midCornerOR.Value = "OR";
            _midCornerBR.Value = "BR";

            _cornerExit.Value = "Corner Exit";
            _cornerExitOF.Value = "OF";
            _cornerExitIF.Value = "IF";
            _cornerExitBF.Value = "BF";
            _cornerExitIR.Value = "IR";
            _cornerExitOR.Value = "OR";
            _cornerExitBR.Value = "BR";

            _braking.Value = "Braking";
            _brakingBF.Value = "BF";
            _brakingBR.Value = "BR";

            _accel.Value = "Accelerating";
            _accelBF.Value = "BF";
            _accelBR.Value = "BR";

            // The lap time label is a single word, which fits the 90-wide cell better than two
            // words would.
            _lapTime.Value = "LapTime";


            // List order is draw order: the background comes first so every cell draws over it,
            // and each group title is listed before its wheel cells.
            Elements = new List<ILayoutEntity>
            {
                _bg,
                _lap,
                _cornerEntry,
                _cornerEntryOF,
                _cornerEntryIF,
                _cornerEntryBF,
                _cornerEntryIR,
                _cornerEntryOR,
                _cornerEntryBR,
                _midCorner,
                _midCornerOF,
                _midCornerIF,
                _midCornerBF,
                _midCornerIR,
                _midCornerOR,
                _midCornerBR,
                _cornerExit,
                _cornerExitOF,
                _cornerExitIF,
                _cornerExitBF,
                _cornerExitIR,
                _cornerExitOR,
                _cornerExitBR,
                _accel,
                _accelBF,
                _accelBR,
                _braking,
                _brakingBF,
                _brakingBR,
                _lapTime,
            };

            // The background width adds two standard widths (160) for the lap and lap time cells;
            // it comes to 1920, wider than the 52 + 90 those two cells take.
            _bg.Width = combinedOF_IF_BF__IR_OR_BR_Width * 3 + combinedBF_BR_Width * 2 + standardColumnWidth + standardColumnWidth;   
       }


        /// <summary>
        /// The header's text is fixed, so there is nothing to reset or update per lap.
        /// </summary>
        public void Reset()
        {
            
        }




        /// <summary>
        /// Does nothing, since no label depends on telemetry; the grid calls Update only on its lap
        /// lines, not on the header.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            
        }



        /// <summary>
        /// The grid calls this first, before its lap rows and fastest lines, so the header sits
        /// beneath anything drawn later that overlaps it.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // A hidden header draws nothing, not even its background.
            if (IsHidden) { return; }
            // Draws every entry in Elements offset by this component's X and Y.
            Render(canvas, X, Y);
        }
    }
}
