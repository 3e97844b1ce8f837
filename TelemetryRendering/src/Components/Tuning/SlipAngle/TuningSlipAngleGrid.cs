/*
 * Shows per-lap slip-angle averages for one slip source as a table: a header line followed by five
 * rows keyed by lap numbers 1 to 5, plus one text entity. Update sends each telemetry frame to the
 * row for the current lap. When the lap number changes, it also writes the finished lap's time
 * into the previous row, which is no longer updated after that. Render draws the header, then the
 * rows, then the component's own elements. Reset clears every row and the lap tracker so the next
 * lap change is detected again.
 */
using System.Collections.Generic;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.Tuning.SlipAngle
{
        public class TuningSlipAngleGrid : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private TuningSlipAngleHeaderLine _header;
        private Dictionary<int, TuningSlipAngleLine> _lines = new Dictionary<int, TuningSlipAngleLine>();
        private TextEntity _layoutName;

        private TuningSlipSources _slipSource;

        /// <summary>
        /// Lap number seen on the previous Update; 0 means no lap recorded yet.
        /// </summary>
        private int _lastLap = 0;

        protected override int DefaultWidth => 1900;
        protected override int DefaultHeight => 256;
        protected override bool LockAspect => false;

        public string Editor_ComponentName => "Tuning Slip Angle Grid";

        public TuningSlipAngleGrid(TuningSlipSources slipSource, PageComponent pageComponent) : base(pageComponent)
        {

            int renderX = 0;
            int renderY = pageComponent.Y;

            // Provisional size so the header and rows built below can read Width; the real height
            // is only known after the rows are laid out.
            SetBase_Size(1000, 0);

            //+1 for each 1 px line spacing
            int headerHeight = 30;
            int rowHeight = 30;
            int maxRow = 5;

            _slipSource = slipSource;

            _header = new TuningSlipAngleHeaderLine(renderX, renderY, (int)Width, headerHeight, Anchor);

            // Advances past two header heights plus a 1 px gap, so the first row starts 61 px
            // below the component's Y.
            renderY += headerHeight + headerHeight + 1;

            // Rows are keyed by lap number, so the current lap indexes a row directly; laps above
            // 5 have no row and Update ignores them.
            for (int i = 1; i <= maxRow; i++)
            {
                _lines.Add(i, new TuningSlipAngleLine(slipSource, renderX, renderY, (int)Width, rowHeight, Anchor));

                if (i == 1)
                {
                    _lines[i].SetTextColor(SkiaSharp.SKColors.Gray);
                }

                renderY += rowHeight + 1;
            }

            // The only entry in Elements, so it is the one thing drawn by the inherited Render
            // call.
            _layoutName = new TextEntity(1120, 150, 500, 100, (float)Scale, TextFontTypes.Default, 40, AlignmentMethods.Center);
            
            Elements = new List<ILayoutEntity>()
            {
                _layoutName
            };

            var fixedWidth = 1900;
            // Worked through: renderY ends at Y + 61 + 5 × 31 = Y + 216, so the height is 216 + 30
            // + 4 = 250.
            var fixedHeight = renderY - pageComponent.Y + rowHeight + 4;

            SetBase_Size(fixedWidth, fixedHeight); 
            
        }

        public void Reset()
        {
            _lastLap = 0;

            foreach (var entity in _lines.Values)
            {
                entity.Reset();
            }
        }

        public void Update(Telemetry telemetry)
        {
            // Skips frames with no player or a lap number of zero or less, so the Player accesses
            // below are not reached with null.
            if ((telemetry.Player?.CurrentLapNum ?? 0) <= 0) return;

            // Example: when the lap goes from 2 to 3, row 2 gets the official LastLap time in
            // place of its running value, and row 3 then starts updating.
            if (_lastLap != telemetry.Player.CurrentLapNum)
            {
                if (telemetry.Player.CurrentLapNum > 1 && telemetry.Player.LastLap != null)
                {
                    if (_lines.ContainsKey(telemetry.Player.CurrentLapNum - 1))
                    {
                        _lines[telemetry.Player.CurrentLapNum - 1].UpdateLastLap(telemetry.Player.LastLap.LapTime);
                    }
                }

                _lastLap = telemetry.Player.CurrentLapNum;
            }

            if (_lines.ContainsKey(telemetry.Player.CurrentLapNum))
            {
                _lines[telemetry.Player.CurrentLapNum].Update(telemetry);
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // Hidden grids draw neither the header nor the rows.
            if (IsHidden) return;

            _header.Render(canvas);

            foreach (var row in _lines.Values)
            {
                row.Render(canvas);
            }

            Render(canvas, X, Y);
        }
    }
}
