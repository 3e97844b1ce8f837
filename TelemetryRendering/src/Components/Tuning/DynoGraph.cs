/*
 * Shows a tuning dyno result as a two-series graph, with peak horsepower and peak torque labels
 * underneath. The constructor lays out the graph and both labels once. Update copies the tuning
 * curves, their peaks and the peak RPMs from the telemetry into them. Reset returns them to empty
 * series and bare labels, and Render draws them at the component's position unless it is hidden.
 */
using System;
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components.Tuning
{
    public class DynoGraph : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private GraphEntity _graph;
        private TextEntity _hpText;
        private TextEntity _torqueText;

        protected override int DefaultWidth { get => 250; }
        protected override int DefaultHeight { get => 250; }

        protected override bool LockAspect { get => false; }

        public string Editor_ComponentName { get => TelemetryRendering.Strings.PageComponentTypes_Tuning_DynoGraph; }

        public DynoGraph(PageComponent pageComponent) : base(pageComponent)
        {
            // The graph takes all but the bottom 30 units. At the default 250x250 it is 220 high,
            // and the two labels sit at y 225, each 120 wide, starting at x 5 and x 130.
            _graph = new GraphEntity(0f, 0f, Width, Height - 30f, 1);
            _hpText = new TextEntity(5f, Height - 25f, (Width / 2f) - 5f, 20f, (float)Scale, AlignmentMethods.Center, false);
            _torqueText = new TextEntity(Width / 2f + 5f, Height - 25f, (Width / 2f)- 5f, 20f, (float)Scale, AlignmentMethods.Center, false);
            _hpText.Value = "HP:";
            _torqueText.Value = "Torque:";
            Elements = new List<ILayoutEntity> { _graph,_hpText, _torqueText };
        }

        public void Reset()
        {
            // Nulling both series and zeroing their maxima leaves the graph with nothing to plot
            // until the next Update.
            _graph.Series1 = null;
            _graph.Series1MaxValue = 0;
            _graph.Series2 = null;
            _graph.Series2MaxValue = 0;
            _hpText.Value = "HP:";
            _torqueText.Value = "Torque:";
        }

        public void Update(Telemetry telemetry)
        {
            // There is one graph argument per RPM step from zero up to MaxRPM inclusive, e.g.
            // MaxRPM 8000 with a 250 step gives 33.
            _graph.ArgumentMaxValue = (telemetry.TuningResults.MaxRPM / telemetry.TuningResults.DynoRPMInterval) + 1;
            _graph.Series1 = telemetry.TuningResults.DynoHP;
            _graph.Series1MaxValue = telemetry.TuningResults.PeakHorsePower;
            _graph.Series2 = telemetry.TuningResults.DynoTorqueNM;
            _graph.Series2MaxValue = telemetry.TuningResults.PeakTorqueNM;
            // Peaks are rounded to one decimal, so 412.37 at 6500 shows as "HP: 412.4 @ 6500".
            _hpText.Value = "HP: " + Math.Round(telemetry.TuningResults.PeakHorsePower, 1).ToString() + " @ " + telemetry.TuningResults.PeakHorsePowerRPM.ToString();
            _torqueText.Value = "Torque:" + Math.Round(telemetry.TuningResults.PeakTorqueNM, 1).ToString() + " @ "+ telemetry.TuningResults.PeakTorqueRPM.ToString();
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
                return;

            Render(canvas, X, Y);
        }
    }
}
