/*
 * Draws three vertical 0–100 bars for clutch, brake and throttle, left to right, over a
 * rectangular background. CreateComponentLayout sizes the gaps and bars from the component's
 * current size. Update copies the car's pedal percentages into the bars, and Reset zeroes them.
 */
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Components.Background;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using DriverInput = TelemetryEngine.Telemetry.DriverInput;
using TelemetryEngine.Telemetry;

namespace TelemetryRendering.Components.Driver
{
    public class TBCGauge : ComponentBase<DriverInputParams>, IComponent
    {
        BackgroundEntity _background;
        BarEntity _barClutch;
        BarEntity _barBrake;
        BarEntity _barThrottle;
        protected override int DefaultWidth => 250;
        protected override int DefaultHeight => 250;
        protected override bool LockAspect => false;
        public string Editor_ComponentName => Strings.PageComponentTypes_TBCGauge;
        public override SKSize? Editor_MaxSize { get; } = null;
        public override SKSize? Editor_MinSize { get; } = new SKSize(100, 100);

        public TBCGauge(PageComponent pageComponent) : base(pageComponent) { CreateComponentLayout(); }

        /// <summary>
        /// The bars start at 100, 50 and 0, which shows a preview until the first Update or Reset.
        /// </summary>
        protected override void CreateComponentLayout()
        {
            _background = new BackgroundEntity(0, 0, Width, Height, Scale, (SKColor)ComponentParams.BackgroundColor, (SKColor)ComponentParams.BorderColor, ComponentParams.BorderWidth, ShapeType.Rectangle);

            // The font scales with the smaller of the two size ratios. At 500×250 the scales are 2
            // and 1, so the font is 24.
            float scalex = Width / DefaultWidth;
            float scaley = Height / DefaultHeight;
            float fontSize = 24.0f * System.Math.Min(scalex, scaley);
            int barcount = 3;
            // The gap is 10% of the smaller side, with one gap before each bar and one after the
            // last. At 500×250: gap 25, bar width (500 − 100) / 3 = 133, bar height 200, and bars
            // start at x = 25, 183 and 341.
            int summand = (int)(System.Math.Min(Width, Height) * 0.1);
            int barwidth = (int)((Width - summand * (barcount + 1)) / barcount);
            int barheight = (int)(Height - summand * 2);
            int x = summand;
            int y = summand;

            _barClutch   = new BarEntity(x, y, barwidth, barheight, fontSize, AlignmentMethods.Bottom, 0, 100, 1);
            x += barwidth + summand;
            _barBrake    = new BarEntity(x, y, barwidth, barheight, fontSize, AlignmentMethods.Bottom, 0, 100, 1);
            x += barwidth + summand;
            _barThrottle = new BarEntity(x, y, barwidth, barheight, fontSize, AlignmentMethods.Bottom, 0, 100, 1);

            _barClutch.Value = 100;
            _barBrake.Value = 50;
            _barThrottle.Value = 0;

            _barClutch.BarColor = SKColors.Yellow;
            _barBrake.BarColor = SKColors.Red;
            _barThrottle.BarColor = SKColors.Green;

            _barClutch.TextColor = SKColors.White;
            _barBrake.TextColor = SKColors.White;
            _barThrottle.TextColor = SKColors.White;

            Elements = new List<ILayoutEntity> { _background, _barClutch, _barBrake, _barThrottle };
        }

        public void Reset()
        {
            _barBrake.Value = 0;
            _barClutch.Value = 0;
            _barThrottle.Value = 0;
        }

        public void Update(Telemetry telemetry)
        {
            // Missing telemetry, or a missing car or pedal value, gives 0. Percentages are
            // truncated to whole numbers.
            _barClutch.Value = (int)(telemetry?.Car?.ClutchPct ?? 0);
            _barBrake.Value = (int)(telemetry?.Car?.BrakePct ?? 0);
            _barThrottle.Value = (int)(telemetry?.Car?.ThrottlePct ?? 0);
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;
            Render(canvas, X, Y);
        }
    }
}
