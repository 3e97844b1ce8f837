/*
 * Holds three slip grids, for chassis, differential and driver sources, built from the same page
 * component, and shows one at a time. Update forwards telemetry to all three, so a grid keeps its
 * data while it is not shown. Render draws only the selected grid, and a click moves the selection
 * to the next source.
 */
using SkiaSharp;
using TelemetryEngine;
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.Tuning
{
    public class TuningSlipTabbedGrid : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private TuningSlipGrid _chassis;
        private TuningSlipGrid _differential;
        private TuningSlipGrid _driver;
        /// <summary>
        /// The selected grid. It starts on chassis and is changed only by NextLayout.
        /// </summary>
        private TuningSlipSources _showing = TuningSlipSources.Chassis;
        private int _lastLap;

        protected override int DefaultWidth
        {
            get { return 250; }
        }

        protected override int DefaultHeight
        {
            get { return 250; }
        }

        protected override bool LockAspect
        {
            get { return false; }
        }

        public string Editor_ComponentName
        {
            get { return "Tuning Slip Tabbed Grid"; }
        }

        public TuningSlipTabbedGrid(PageComponent pageComponent) : base(pageComponent)
        {
            _chassis = new TuningSlipGrid(TuningSlipSources.Chassis, pageComponent);
            _differential = new TuningSlipGrid(TuningSlipSources.Differential, pageComponent);
            _driver = new TuningSlipGrid(TuningSlipSources.Driver, pageComponent);

            // Elements is left empty because the child grids are drawn directly in Render.
            Elements = new System.Collections.Generic.List<ILayoutEntity>();
            // The tab takes the chassis grid's size; the other two grids are assumed to match it.
            SetBase_Size(_chassis.Width, _chassis.Height);
        }

        public void Reset()
        {
            _lastLap = 0;
            _chassis.Reset();
            _differential.Reset();
            _driver.Reset();
        }

        public void Update(Telemetry telemetry)
        {
            // Skips updates when there is no player or the lap number is 0 or below.
            if ((telemetry.Player?.CurrentLapNum ?? 0) <= 0)
            {
                return;
            }

            _chassis.Update(telemetry);
            _differential.Update(telemetry);
            _driver.Update(telemetry);
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;

            if (_showing == TuningSlipSources.Chassis)
            {
                _chassis.Render(canvas);
            }
            else if (_showing == TuningSlipSources.Differential)
            {
                _differential.Render(canvas);
            }
            else if (_showing == TuningSlipSources.Driver)
            {
                _driver.Render(canvas);
            }

            base.Render(canvas, X, Y);
        }

        /// <summary>
        /// Any click inside the component switches the tab, whatever the coordinates, and reports
        /// the click as handled.
        /// </summary>
        public override bool HandleClick(int mouseX, int mouseY)
        {
            NextLayout();
            return true;
        }

        public void NextLayout()
        {
            // Cycles chassis → differential → driver → chassis. Any other value falls back to
            // chassis.
            if (_showing == TuningSlipSources.Chassis) _showing = TuningSlipSources.Differential;
            else if (_showing == TuningSlipSources.Differential) _showing = TuningSlipSources.Driver;
            else _showing = TuningSlipSources.Chassis;
        }
    }
}
