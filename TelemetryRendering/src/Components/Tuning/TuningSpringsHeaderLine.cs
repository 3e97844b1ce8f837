/*
 * Builds a fixed, two-row column header for a tuning springs table out of text cells, and all of
 * its labels are set once in the constructor. The top row holds group titles: corner entry, mid
 * corner, corner exit, accelerating, braking, hard accel, hard braking and travel limits. The
 * second row holds the per-wheel or per-axle sub-labels under each title. The Lap, Range and
 * LapTime cells span both rows. All cells are positioned from a local origin of 0,0, and Render
 * hands that layout the component's X and Y. Update and Reset do nothing, because no cell depends
 * on telemetry.
 */
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.Tuning
{
    public class TuningSpringsHeaderLine : ComponentBaseTuning<EmptyParams>, IComponent
    {
        /// <summary>
        /// Shared backdrop behind every cell. Its width is replaced at the end of the constructor
        /// with the total width of the cells.
        /// </summary>
        private BackgroundEntity _bg;
        /// <summary>
        /// Group cells come in pairs of levels: a title cell one row high on top, and sub-label
        /// cells one row high directly under it, each wTimes wide.
        /// </summary>
        private CellEntity<string> _lap;
        private CellEntity<string> _minMax;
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
        private CellEntity<string> _braking;
        private CellEntity<string> _brakingBF;
        private CellEntity<string> _brakingBR;
        private CellEntity<string> _accel;
        private CellEntity<string> _accelBF;
        private CellEntity<string> _accelBR;
        private CellEntity<string> _hardAccel;
        private CellEntity<string> _hardAccelBF;
        private CellEntity<string> _hardAccelBR;
        private CellEntity<string> _hardBraking;
        private CellEntity<string> _hardBrakingBF;
        private CellEntity<string> _hardBrakingBR;
        private CellEntity<string> _limit;
        private CellEntity<string> _limitFL;
        private CellEntity<string> _limitFR;
        private CellEntity<string> _limitRL;
        private CellEntity<string> _limitRR;
        private CellEntity<string> _lapTime;

        /// <summary>
        /// Traced with the widths below, the cell layout ends at x = 1890, within this 1900
        /// default.
        /// </summary>
        protected override int DefaultWidth => 1900;
        protected override int DefaultHeight => 30;
        protected override bool LockAspect => false;
        public string Editor_ComponentName => "Tuning Springs Header";

        /// <summary>
        /// The PageComponent receives rowHeight as its height, although the background and the
        /// full-height cells span 2 * rowHeight.
        /// </summary>
        public TuningSpringsHeaderLine(int x, int y, int width, int rowHeight, Anchor anchor)
            : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor))
        {
            // Local cursor. Every position below is relative to the component origin, not to the
            // page.
            var xx = 0;
            var yy = 0;

            var bgColor = Skins.TimingHeader_BG;

            var txtColor = Skins.TimingHeader_Text;

            var fontName = TextEntity.Font_Default;
            var fontSizeMain = 18f;

            // Created with the constructor's width, which is overwritten at the end once the true
            // span of the cells is known.
            _bg = new BackgroundEntity(xx, yy, width, rowHeight * 2, bgColor);

            // Base unit is 70 px. A four-column group is 280 px and a two-column group is 140 px,
            // so two two-column groups fill exactly one four-column slot.
            var wTimes = 70;
            var wCorner = wTimes * 4;
            var wBrake = wTimes * 2;

            // Every cell shares the same yellow text, white border and stroke of 2, so changing
            // these here restyles the whole header.
            var objectColor = SkiaSharp.SKColors.Yellow;
            var borderColor = SkiaSharp.SKColors.White;
            var strokeWidth = 2;

            // The Lap cell is 16 px narrower than the unit and spans both rows. The cursor then
            // advances to 54.
            _lap = new CellEntity<string>(xx, yy, wTimes - 16, rowHeight * 2, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            xx += wTimes - 16;

            // The cursor moves from 54 to 124. All later groups are placed as offsets from this
            // 124 rather than by advancing xx further.
            _minMax = new CellEntity<string>(xx, yy, wTimes, rowHeight * 2, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            xx += wTimes;

            // The Corner Entry title spans 124 to 404 on the top row.
            _cornerEntry = new CellEntity<string>(xx, yy, wCorner, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            // The four sub-cells sit one row down at offsets 0, 70, 140 and 210 from the title's
            // left edge, so together they fill its 280 px exactly.
            _cornerEntryOF = new CellEntity<string>(xx, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _cornerEntryIF = new CellEntity<string>(xx + wTimes, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _cornerEntryIR = new CellEntity<string>(xx + (2 * wTimes), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _cornerEntryOR = new CellEntity<string>(xx + (3 * wTimes), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);

            // Mid Corner starts one group later, at 124 + 280 = 404.
            _midCorner = new CellEntity<string>(xx + wCorner, yy, wCorner, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _midCornerOF = new CellEntity<string>(xx + wCorner, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _midCornerIF = new CellEntity<string>(xx + wCorner + wTimes, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _midCornerIR = new CellEntity<string>(xx + wCorner + (2 * wTimes), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _midCornerOR = new CellEntity<string>(xx + wCorner + (3 * wTimes), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);

            // Corner Exit starts at 124 + 560 = 684 and ends at 964.
            _cornerExit = new CellEntity<string>(xx + (2 * wCorner), yy, wCorner, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _cornerExitOF = new CellEntity<string>(xx + (2 * wCorner), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _cornerExitIF = new CellEntity<string>(xx + (2 * wCorner) + wTimes, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _cornerExitIR = new CellEntity<string>(xx + (2 * wCorner) + (2 * wTimes), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _cornerExitOR = new CellEntity<string>(xx + (2 * wCorner) + (3 * wTimes), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);


            // Accelerating occupies the left half of the fourth 280 px slot, at 964, and Braking
            // takes the right half at 1104. This is the reverse of the order in which the fields
            // are declared.
            _accel = new CellEntity<string>(xx + (3 * wCorner), yy, wBrake, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _accelBF = new CellEntity<string>(xx + (3 * wCorner), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _accelBR = new CellEntity<string>(xx + (3 * wCorner) + wTimes, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);

            _braking = new CellEntity<string>(xx + (3 * wCorner) + wBrake, yy, wBrake, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _brakingBF = new CellEntity<string>(xx + (3 * wCorner) + wBrake, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _brakingBR = new CellEntity<string>(xx + (3 * wCorner) + wBrake + wTimes, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);


            // Hard Accel and Hard Braking split the fifth slot the same way, at 1244 and 1384.
            _hardAccel = new CellEntity<string>(xx + (4 * wCorner), yy, wBrake, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _hardAccelBF = new CellEntity<string>(xx + (4 * wCorner), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _hardAccelBR = new CellEntity<string>(xx + (4 * wCorner) + wTimes, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);

            _hardBraking = new CellEntity<string>(xx + (4 * wCorner) + wBrake, yy, wBrake, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _hardBrakingBF = new CellEntity<string>(xx + (4 * wCorner) + wBrake, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _hardBrakingBR = new CellEntity<string>(xx + (4 * wCorner) + wBrake + wTimes, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);

            // Travel Limits fills the sixth slot, 1524 to 1804, with one sub-cell per wheel: FL,
            // FR, RL, RR.
            _limit = new CellEntity<string>(xx + (5 * wCorner), yy, wCorner, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _limitFL = new CellEntity<string>(xx + (5 * wCorner), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _limitFR = new CellEntity<string>(xx + (5 * wCorner) + wTimes, yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _limitRL = new CellEntity<string>(xx + (5 * wCorner) + (2 * wTimes), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);
            _limitRR = new CellEntity<string>(xx + (5 * wCorner) + (3 * wTimes), yy + rowHeight, wTimes, rowHeight, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);


            // LapTime starts at 124 + 1680 = 1804 and spans both rows. Its width of 86 gives back
            // the 16 px taken from the Lap cell.
            _lapTime = new CellEntity<string>(xx + (6 * wCorner), yy, wTimes + 16, rowHeight * 2, fontName, fontSizeMain, AlignmentMethods.Center, objectColor, borderColor, strokeWidth);


            // Labels are fixed text. Update never rewrites them, so the header looks the same
            // every frame.
            _lap.Value = "Lap";
            _minMax.Value = "Range";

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

            _braking.Value = "Braking";
            _brakingBF.Value = "BF";
            _brakingBR.Value = "BR";

            _accel.Value = "Accelerating";
            _accelBF.Value = "BF";
            _accelBR.Value = "BR";

            _hardAccel.Value = "Hard Accel";
            _hardAccelBF.Value = "BF";
            _hardAccelBR.Value = "BR";

            _hardBraking.Value = "Hard Braking";
            _hardBrakingBF.Value = "BF";
            _hardBrakingBR.Value = "BR";

            _limit.Value = "Travel Limits";
            _limitFL.Value = "FL";
            _limitFR.Value = "FR";
            _limitRL.Value = "RL";
            _limitRR.Value = "RR";

            _lapTime.Value = "LapTime";


            // Lists every entity created above, with the background first.
            Elements = new List<ILayoutEntity>
            {
                _bg,

                _lap,
                _minMax,
                _cornerEntry,
                _cornerEntryOF,
                _cornerEntryIF,
                _cornerEntryIR,
                _cornerEntryOR,
                _midCorner,
                _midCornerOF,
                _midCornerIF,
                _midCornerIR,
                _midCornerOR,
                _cornerExit,
                _cornerExitOF,
                _cornerExitIF,
                _cornerExitIR,
                _cornerExitOR,
                _accel,
                _accelBF,
                _accelBR,
                _braking,
                _brakingBF,
                _brakingBR,
                _hardAccel,
                _hardAccelBF,
                _hardAccelBR,
                _hardBraking,
                _hardBrakingBF,
                _hardBrakingBR,
                _limit,
                _limitFL,
                _limitFR,
                _limitRL,
                _limitRR,
                _lapTime

            };

            // The sum is 5 * 280 for the three corner groups and the two paired slots, plus 2 *
            // 140 for the limits slot, plus 3 * 70 for Lap (54), Range (70) and LapTime (86),
            // whose 16 px changes cancel out. That gives 1890, matching the right edge of LapTime.
            _bg.Width = wCorner * 5 + (2 * wBrake) + (wTimes) + (wTimes) + (wTimes);
        }

        /// <summary>
        /// The header keeps no per-lap state, so there is nothing to clear.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Telemetry is ignored because every label was set at construction.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // A hidden header draws nothing.
            if (IsHidden) return;

            // Draws the entity list at the component's page position. This is needed because every
            // entity was laid out from a local origin of 0,0.
            Render(canvas, X, Y);
        }
    }
}
