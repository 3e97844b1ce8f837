/*
 * Wraps one slip-angle grid, created with the Unspecified source at the same page position, and
 * takes its size from that grid. Reset, Update and Render are passed straight to the grid. Any
 * click is reported as handled and calls NextLayout, which sets _showing to Unspecified; the grid
 * keeps the source it was built with.
 */
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.Tuning.SlipAngle
{
    public class TuningSlipAngleTabbedGrid : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private TuningSlipAngleGrid _chassis;

        private TuningSlipSources _showing;

        private int _lastLap = 0;

        protected override int DefaultWidth => 250;
        protected override int DefaultHeight => 250;
        protected override bool LockAspect => false;

        public string Editor_ComponentName => "Tuning Slip Angle Tabbed Grid";

        public TuningSlipAngleTabbedGrid(PageComponent pageComponent) : base(pageComponent)
        {
            _chassis = new TuningSlipAngleGrid(TuningSlipSources.Unspecified, pageComponent);

            Elements = new List<LayoutEntities.ILayoutEntity>();

            // Copies the grid's computed size, 1900 × 250 with the layout constants the grid uses.
            SetBase_Size(_chassis.Width, _chassis.Height);
        }

        public void Reset()
        {
            _lastLap = 0;

            _chassis.Reset();
        }

        public void Update(Telemetry telemetry)
        {
            // Uses the same guard as the grid, so invalid frames return here before reaching it.
            if ((telemetry.Player?.CurrentLapNum ?? 0) <= 0) return;

            _chassis.Update(telemetry);
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;

            _chassis.Render(canvas);

            Render(canvas, X, Y);
        }

        /// <summary>
        /// Calls NextLayout and returns true whatever the coordinates are.
        /// </summary>
        public override bool HandleClick(int mouseX, int mouseY)
        {
            NextLayout();
            return true;
        }

        public void NextLayout()
        {
            _showing = TuningSlipSources.Unspecified;
        }
    }
}
