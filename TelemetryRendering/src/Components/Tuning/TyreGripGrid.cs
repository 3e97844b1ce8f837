/*
 * Shows three slip measures for each of the four wheels: overall tyre slip, slip ratio and slip
 * angle. The values are held in one tyre-grip entity, with six fixed text labels laid over it,
 * three in the top half and three in the bottom half. Update copies the twelve wheel values from
 * the car telemetry on every call. Reset sets the same twelve values back to zero.
 */
using System.Collections.Generic;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.Tuning
{
    public class TyreGripGrid : ComponentBaseTuning<EmptyParams>, IComponent
    {
        private TyreGripEntity _tyreGrip;
        private TextEntity _textTSF;
        private TextEntity _textRF;
        private TextEntity _textAF;
        private TextEntity _textTSR;
        private TextEntity _textRR;
        private TextEntity _textAR;

        protected override int DefaultWidth => 250;
        protected override int DefaultHeight => 250;
        protected override bool LockAspect => true;

        public string Editor_ComponentName => Strings.PageComponentTypes_Tuning_TyreGripGrid;

        public TyreGripGrid(PageComponent pageComponent) : base(pageComponent)
        {
            // Spacing between labels within each half. At the default height of 250 this is
            // (int)42.5 = 42, putting the top labels at y 5, 47 and 89.
            int sectionHeight = (int)(Height * 0.17);

            _tyreGrip = new TyreGripEntity(0, 0, Width, 24, 1);

            _textTSF = new TextEntity(0, 5, Width, 20, (float)Scale, AlignmentMethods.Left);
            _textRF = new TextEntity(0, 5 + sectionHeight, Width, 20, (float)Scale, AlignmentMethods.Left);
            _textAF = new TextEntity(0, 5 + (2 * sectionHeight), Width, 20, (float)Scale, AlignmentMethods.Left);

            // The bottom half starts at Height / 2; at 250 the labels fall at y 130, 172 and 214.
            _textTSR = new TextEntity(0, (Height / 2) + 5, Width, 20, (float)Scale, AlignmentMethods.Left);
            _textRR = new TextEntity(0, (Height / 2) + 5 + sectionHeight, Width, 20, (float)Scale, AlignmentMethods.Left);
            _textAR = new TextEntity(0, (Height / 2) + 5 + (2 * sectionHeight), Width, 20, (float)Scale, AlignmentMethods.Left);

            _textTSF.Value = "Tyre Slip";
            _textRF.Value = "Ratio";
            _textAF.Value = "Angle";

            _textTSR.Value = "Tyre Slip";
            _textRR.Value = "Ratio";
            _textAR.Value = "Angle";

            // The entity comes first in the list, ahead of the labels.
            Elements = new List<ILayoutEntity>()
            {
                _tyreGrip, _textTSF, _textRF, _textAF, _textTSR, _textRR, _textAR
            };
        }

        /// <summary>
        /// Zeroes all twelve values so no readings from a previous session remain.
        /// </summary>
        public void Reset()
        {
            _tyreGrip.SlipFL = 0f;
            _tyreGrip.SlipFR = 0f;
            _tyreGrip.SlipRL = 0f;
            _tyreGrip.SlipRR = 0f;

            _tyreGrip.SlipRatioFL = 0f;
            _tyreGrip.SlipRatioFR = 0f;
            _tyreGrip.SlipRatioRL = 0f;
            _tyreGrip.SlipRatioRR = 0f;

            _tyreGrip.SlipAngleFL = 0f;
            _tyreGrip.SlipAngleFR = 0f;
            _tyreGrip.SlipAngleRL = 0f;
            _tyreGrip.SlipAngleRR = 0f;
        }

        public void Update(Telemetry telemetry)
        {
            // Every access is null-conditional, so a missing telemetry object, car or wheel shows
            // 0 instead of throwing.
            _tyreGrip.SlipFL = telemetry?.Car?.FrontLeft?.TyreSlip ?? 0f;
            _tyreGrip.SlipFR = telemetry?.Car?.FrontRight?.TyreSlip ?? 0f;
            _tyreGrip.SlipRL = telemetry?.Car?.RearLeft?.TyreSlip ?? 0f;
            _tyreGrip.SlipRR = telemetry?.Car?.RearRight?.TyreSlip ?? 0f;

            _tyreGrip.SlipRatioFL = telemetry?.Car?.FrontLeft?.TyreSlipRatio ?? 0f;
            _tyreGrip.SlipRatioFR = telemetry?.Car?.FrontRight?.TyreSlipRatio ?? 0f;
            _tyreGrip.SlipRatioRL = telemetry?.Car?.RearLeft?.TyreSlipRatio ?? 0f;
            _tyreGrip.SlipRatioRR = telemetry?.Car?.RearRight?.TyreSlipRatio ?? 0f;

            _tyreGrip.SlipAngleFL = telemetry?.Car?.FrontLeft?.TyreSlipAngle ?? 0f;
            _tyreGrip.SlipAngleFR = telemetry?.Car?.FrontRight?.TyreSlipAngle ?? 0f;
            _tyreGrip.SlipAngleRL = telemetry?.Car?.RearLeft?.TyreSlipAngle ?? 0f;
            _tyreGrip.SlipAngleRR = telemetry?.Car?.RearRight?.TyreSlipAngle ?? 0f;
        }

        /// <summary>
        /// Nothing is drawn while hidden; otherwise the entity and labels are drawn at the
        /// component's position.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;
            Render(canvas, X, Y);
        }
    }
}
