using System;
using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components
{
    /// <summary>
    /// Four bars in a 2×2 grid, one per wheel in the car's layout (front on top, left on the
    /// left), each filled to that corner's suspension wear and labelled with its corner name. A
    /// bar turns yellow from 25%, orange from 50% and red from 75%.
    /// </summary>
    public class SuspensionWear : ComponentBase<SuspensionWearParams>, IComponent
    {
        protected override int DefaultWidth => 200;

        protected override int DefaultHeight => 200;

        protected override bool LockAspect => false;

        public string Editor_ComponentName => Strings.PageComponentTypes_SuspensionWear;

        public override SKSize? Editor_MinSize { get; } = new SKSize(64, 64);

        public override SKSize? Editor_MaxSize { get; } = new SKSize(800, 800);

        private BackgroundEntity _background;

        private TextEntity _frontLeftLabel;

        private TextEntity _frontRightLabel;

        private TextEntity _rearLeftLabel;

        private TextEntity _rearRightLabel;

        private BarEntity _frontLeft;

        private BarEntity _frontRight;

        private BarEntity _rearLeft;

        private BarEntity _rearRight;

        public SuspensionWear(PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        /// <summary>
        /// Each quarter holds a label strip of 20% of its height over a bar inset by 10% of the
        /// shorter quarter side. Example at 200 × 200: quarters are 100 × 100, the label is 20
        /// high and the bar 80 × 70.
        /// </summary>
        protected override void CreateComponentLayout()
        {
            _background = new BackgroundEntity(0, 0, Width, Height, Scale, ComponentParams.BackgroundColor, ComponentParams.BorderColor, ComponentParams.BorderWidth, Background.ShapeType.Rectangle);

            int partWidth = (int)(Width / 2.0f);
            int partHeight = (int)(Height / 2.0f);
            int labelHeight = (int)(partHeight * 0.2f);
            int margin = (int)(Math.Min(partWidth, partHeight) * 0.1f);
            int barWidth = partWidth - 2 * margin;
            int barHeight = partHeight - labelHeight - margin;
            float labelFontSize = Math.Max(6, labelHeight - 4);
            float barFontSize = Math.Max(6, (int)(Math.Min(barWidth, barHeight) * 0.3f));

            _frontLeftLabel = CreateLabel(0, 0, partWidth, labelHeight, labelFontSize, "FL");
            _frontRightLabel = CreateLabel(partWidth, 0, partWidth, labelHeight, labelFontSize, "FR");
            _rearLeftLabel = CreateLabel(0, partHeight, partWidth, labelHeight, labelFontSize, "RL");
            _rearRightLabel = CreateLabel(partWidth, partHeight, partWidth, labelHeight, labelFontSize, "RR");

            _frontLeft = CreateBar(margin, labelHeight, barWidth, barHeight, barFontSize);
            _frontRight = CreateBar(partWidth + margin, labelHeight, barWidth, barHeight, barFontSize);
            _rearLeft = CreateBar(margin, partHeight + labelHeight, barWidth, barHeight, barFontSize);
            _rearRight = CreateBar(partWidth + margin, partHeight + labelHeight, barWidth, barHeight, barFontSize);

            this.Elements = new List<ILayoutEntity>()
            {
                _background,
                _frontLeftLabel,
                _frontRightLabel,
                _rearLeftLabel,
                _rearRightLabel,
                _frontLeft,
                _frontRight,
                _rearLeft,
                _rearRight,
            };
        }

        private TextEntity CreateLabel(float x, float y, float width, float height, float fontSize, string text)
        {
            return new TextEntity(x, y, width, height, 1, TextFontTypes.Default, fontSize, AlignmentMethods.Center, false)
            {
                TextColor = Skins.Widget_Text_WhiteSmoke,
                Value = text
            };
        }

        /// <summary>
        /// A 0 to 100 bar whose colour steps up with the wear through its alerts; the last
        /// matching alert wins, so they are listed from the lowest threshold up.
        /// </summary>
        private BarEntity CreateBar(float x, float y, float width, float height, float fontSize)
        {
            var alerts = new List<TextValueAlertParams>()
            {
                new TextValueAlertParams() { TextColor = SKColors.White, BackgroundColor = SKColors.Yellow, CompareMethod = TelemetryValueAlertComparer.GreaterThanOrEqual, Value = 25 },
                new TextValueAlertParams() { TextColor = SKColors.White, BackgroundColor = SKColors.Orange, CompareMethod = TelemetryValueAlertComparer.GreaterThanOrEqual, Value = 50 },
                new TextValueAlertParams() { TextColor = SKColors.White, BackgroundColor = SKColors.Red, CompareMethod = TelemetryValueAlertComparer.GreaterThanOrEqual, Value = 75 },
            };

            return new BarEntity(x, y, width, height, fontSize, AlignmentMethods.Center, 0, 100, 1, alerts)
            {
                IsBold = true,
                BarColor = SKColors.Green,
                TextColor = SKColors.White,
                BorderColor = Skins.DataGrid_Border,
                ValueUOM = "%",
                Value = 0
            };
        }

        public void Reset()
        {
            _frontLeft.Value = 0;
            _frontRight.Value = 0;
            _rearLeft.Value = 0;
            _rearRight.Value = 0;
        }

        /// <summary>
        /// The wear percentages are truncated to whole numbers, so 24.9% still shows green.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            if (telemetry?.Car == null)
            {
                return;
            }

            _frontLeft.Value = (int)telemetry.Car.FrontLeft.SuspensionDamagePct;
            _frontRight.Value = (int)telemetry.Car.FrontRight.SuspensionDamagePct;
            _rearLeft.Value = (int)telemetry.Car.RearLeft.SuspensionDamagePct;
            _rearRight.Value = (int)telemetry.Car.RearRight.SuspensionDamagePct;
        }

        /// <summary>
        /// Draws nothing when hidden. Otherwise it renders the elements at the component's own
        /// offset.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
            {
                return;
            }

            Render(canvas, X, Y);
        }
    }
}
