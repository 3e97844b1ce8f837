/*
 * Shows suspension travel for the four wheels as a two-by-two grid of travel entities, with the
 * front pair on top and the rear pair below. Update copies each corner's spring travel and travel
 * ratio from telemetry.Car into the matching entity, and gives all four the same cooldown flag
 * from the tuning results. Reset zeroes those values, and Render draws the grid at the component's
 * position unless the component is hidden.
 */
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
using SkiaSharp;

namespace TelemetryRendering.Components.Tuning
{
    public class SuspensionTravelGrid : ComponentBaseTuning<EmptyParams>, IComponent
    {

        private SuspensionTravelEntity _frontLeft;
        private SuspensionTravelEntity _frontRight;
        private SuspensionTravelEntity _rearLeft;
        private SuspensionTravelEntity _rearRight;

        protected override int DefaultWidth => 250;
        protected override int DefaultHeight => 250;
        protected override bool LockAspect => false;

        public string Editor_ComponentName => Strings.PageComponentTypes_Tuning_SuspensionTravelGrid;

        public SuspensionTravelGrid(Layouts.PageComponent pageComponent) : base(pageComponent)
        {
            // Each quadrant is half the component in each direction by integer division. A 250 by
            // 250 component gives four 125 by 125 cells; an odd size such as 251 still gives
            // 125-pixel cells, leaving the last pixel column uncovered.
            _frontLeft = new SuspensionTravelEntity(0, 0, Width / 2, Height / 2, 20, 1);
            _frontRight = new SuspensionTravelEntity(Width / 2, 0, Width / 2, Height / 2, 20, 1);
            _rearLeft = new SuspensionTravelEntity(0, Height / 2, Width / 2, Height / 2, 20, 1);
            _rearRight = new SuspensionTravelEntity(Width / 2, Height / 2, Width / 2, Height / 2, 20, 1);

            // Entities are listed in reading order: front left, front right, rear left, rear
            // right.
            this.Elements = new System.Collections.Generic.List<ILayoutEntity>
            {
                _frontLeft,
                _frontRight,
                _rearLeft,
                _rearRight
            };
        }

        /// <summary>
        /// Returns every corner to zero travel, zero ratio and no cooldown. The constructor does
        /// not call this, so newly built entities keep whatever defaults their own class gives
        /// them.
        /// </summary>
        public void Reset()
        {
            _frontLeft.SuspensionTravelMeters = 0;
            _frontLeft.SuspensionTravelRatio = 0;
            _frontLeft.OTGCooldownActive = false;

            _frontRight.SuspensionTravelMeters = 0;
            _frontRight.SuspensionTravelRatio = 0;
            _frontRight.OTGCooldownActive = false;

            _rearLeft.SuspensionTravelMeters = 0;
            _rearLeft.SuspensionTravelRatio = 0;
            _rearLeft.OTGCooldownActive = false;

            _rearRight.SuspensionTravelMeters = 0;
            _rearRight.SuspensionTravelRatio = 0;
            _rearRight.OTGCooldownActive = false;
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            _frontLeft.SuspensionTravelMeters = telemetry.Car.FrontLeft.FM7_SpringTravel;
            _frontLeft.SuspensionTravelRatio = telemetry.Car.FrontLeft.FM7_SpringTravelRatio;
            // The cooldown flag is a single value in TuningResults rather than one per wheel, so
            // all four entities always show the same cooldown state.
            _frontLeft.OTGCooldownActive = telemetry.TuningResults.OTGCooldownActive;

            _frontRight.SuspensionTravelMeters = telemetry.Car.FrontRight.FM7_SpringTravel;
            _frontRight.SuspensionTravelRatio = telemetry.Car.FrontRight.FM7_SpringTravelRatio;
            _frontRight.OTGCooldownActive = telemetry.TuningResults.OTGCooldownActive;

            _rearLeft.SuspensionTravelMeters = telemetry.Car.RearLeft.FM7_SpringTravel;
            _rearLeft.SuspensionTravelRatio = telemetry.Car.RearLeft.FM7_SpringTravelRatio;
            _rearLeft.OTGCooldownActive = telemetry.TuningResults.OTGCooldownActive;

            _rearRight.SuspensionTravelMeters = telemetry.Car.RearRight.FM7_SpringTravel;
            _rearRight.SuspensionTravelRatio = telemetry.Car.RearRight.FM7_SpringTravelRatio;
            _rearRight.OTGCooldownActive = telemetry.TuningResults.OTGCooldownActive;
        }

        /// <summary>
        /// Skips drawing while IsHidden is true; otherwise it defers to the base three-argument
        /// Render at X, Y.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden == true)
                return;

            this.Render(canvas, X, Y);
        }
    }
}
