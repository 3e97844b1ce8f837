/*
 * Shows the car's yaw, pitch and roll in degrees as three indicators stacked vertically, each a
 * square whose side is one third of the component height. Update copies the three angle values
 * from the car telemetry on every call. Reset sets all three to zero.
 */
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.Tuning
{
    public class YawPitchRoll : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private YawPitchRollEntity _yaw;
        private YawPitchRollEntity _pitch;
        private YawPitchRollEntity _roll;

        protected override int DefaultWidth => 100;
        protected override int DefaultHeight => 250;
        protected override bool LockAspect => true;

        public string Editor_ComponentName => Strings.PageComponentTypes_Tuning_YawPitchRoll;

        public YawPitchRoll(PageComponent pageComponent) : base(pageComponent)
        {
            // At the default height of 250 this is (int)83.33 = 83, so the indicators start at y
            // 0, 83 and 166.
            int sectionHeight = (int)(Height / 3f);

            _yaw = new YawPitchRollEntity(YawPitchRollEntity.IsYawPitchOrRoll.Yaw, 0, 0, sectionHeight, sectionHeight, 20, 1);
            _pitch = new YawPitchRollEntity(YawPitchRollEntity.IsYawPitchOrRoll.Pitch, 0, sectionHeight, sectionHeight, sectionHeight, 20, 1);
            _roll = new YawPitchRollEntity(YawPitchRollEntity.IsYawPitchOrRoll.Roll, 0, (2 * sectionHeight), sectionHeight, sectionHeight, 20, 1);            

            Elements = new List<ILayoutEntity>()
            {
                _yaw, _pitch, _roll
            };
        }

        /// <summary>
        /// Returns all three indicators to 0 degrees.
        /// </summary>
        public void Reset()
        {
            _yaw.Value = 0f;
            _pitch.Value = 0f;
            _roll.Value = 0f;
        }

        /// <summary>
        /// There are no null checks, unlike the tyre grid, so telemetry and telemetry.Car must both
        /// be set before this is called.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            _yaw.Value = telemetry.Car.FM7_YawDegrees;
            _pitch.Value = telemetry.Car.FM7_PitchDegrees;
            _roll.Value = telemetry.Car.FM7_RollDegrees;
        }

        /// <summary>
        /// Draws the three indicators at the component's position unless it is hidden.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;
            Render(canvas, X, Y);
        }
    }
}
