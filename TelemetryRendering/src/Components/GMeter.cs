/*
 * Draws a G-force meter on a bordered background and records the largest lateral and longitudinal
 * forces seen. The layout builds a background, a square meter centred in the component, and a
 * hidden "Zone:" label, and puts all of them in the element list. Each Update sends lap number and
 * lateral and longitudinal G to the meter and then reads the meter's values back to raise the
 * stored peaks. Reset clears the meter, the peaks and the label text, so it must run between
 * sessions for the peaks to start again from zero.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components
{
    public class GMeter : ComponentBase<GMeterParams>, IComponent
    {
        protected override int DefaultWidth => 250;
        protected override int DefaultHeight => 250;
        protected override bool LockAspect => false;
        public string Editor_ComponentName => Strings.PageComponentTypes_GMeter;
        public override SKSize? Editor_MaxSize { get; } = null;
        public override SKSize? Editor_MinSize { get; } = new SKSize(128, 128);

        BackgroundEntity _background;
        GMeterEntity _gmeter;
        TextEntity _text;
        /// <summary>
        /// Peak absolute lateral G, rounded to two decimals; it only rises until Reset.
        /// </summary>
        private double _maxLat;
        private double _maxLong;

        public GMeter(PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            _background = new BackgroundEntity(0,
                0,
                Width,
                Height,
                Scale,
                ComponentParams.BackgroundColor,
                ComponentParams.BorderColor,
                ComponentParams.BorderWidth,
                Background.ShapeType.Rectangle,
                0,
                0);

            // The meter is kept square and centred; for example, a 300×250 component gives
            // dimension 250, x 25 and y 0.
            int dimension = (int)Math.Min(Width, Height);
            int x = (int)((Width - dimension) / 2);
            int y = (int)((Height - dimension) / 2);

            _gmeter = new GMeterEntity(x, y, dimension, dimension, -5, 5);

            // The label is a 20-unit-high strip 25 units above the bottom edge with a 5-unit inset
            // on each side; it starts hidden.
            _text = new TextEntity(5, Height - 25, Width - 10, 20, (float)Scale, AlignmentMethods.Center, false);
            _text.IsHidden = true;
            _text.Value = "Zone:";

            Elements = new List<ILayoutEntity>()
            {
                _background, _gmeter, _text
            };
        }

        public void Reset()
        {
            _gmeter.Reset();
            _maxLat = 0;
            _maxLong = 0;

            _text.Value = "Zone:";
        }

        public void Update(Telemetry telemetry)
        {
            // The frame is skipped entirely when player or car data is missing, so neither the
            // meter nor the peaks change.
            if ((telemetry.Player is null) || (telemetry.Car is null))
                return;
            _gmeter.Update(telemetry.Player.CurrentLapNum, telemetry.Car.GForceLat, telemetry.Car.GForceLong);
            // The peak is taken from the meter's value after its update rather than from the raw
            // telemetry; for example, -1.236 becomes 1.24, which replaces a peak of 0.
            if (Math.Round(Math.Abs(_gmeter.GForceLat), 2) > _maxLat)
                _maxLat = Math.Round(Math.Abs(_gmeter.GForceLat), 2);
            if (Math.Round(Math.Abs(_gmeter.GForceLong), 2) > _maxLong)
                _maxLong = Math.Round(Math.Abs(_gmeter.GForceLong), 2);
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if(IsHidden)
                return;
            Render(canvas, X, Y);
        }
    }
}
