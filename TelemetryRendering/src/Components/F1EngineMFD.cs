using SkiaSharp;
using System;
using System.Collections.Generic;
using TelemetryRendering.Extensions;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components
{
    /// <summary>
    /// F1-style engine page: the car outline with the engine and gearbox cut from the tyres and
    /// engine sprite sheet and tinted by their wear, and a round wear gauge for each beside the
    /// car (engine on the left, gearbox on the right) joined to its part by a dotted line.
    /// </summary>
    public class F1EngineMFD : ComponentBase<EmptyParams>, IComponent
    {
        #region Layout

        private ImageEntity _chassis;

        private ImageEntity _tiresAndEngine;

        private ImageEntity _engine;
        private ImageEntity _gearbox;

        private Components.ValueIndicator.ValueIndicator _engineWear;
        private Components.ValueIndicator.ValueIndicator _gearboxWear;

        private PathEntity _engineLine;
        private PathEntity _gearboxLine;

        private bool? _bLastIsResizing;

        #endregion

        #region Const, ReadOnly, Static

        protected override int DefaultWidth => 500;
        protected override int DefaultHeight => 650;
        protected override bool LockAspect => false;
        public string Editor_ComponentName => Strings.PageComponentTypes_F1_EngineMFD;
        public override SKSize? Editor_MinSize { get; } = new SKSize(52, 130);
        public override SKSize? Editor_MaxSize { get; } = new SKSize(1300, 1300);
        private SKSize MFD_RawImageSize { get; } = new SKSize(520, 1300);

        #endregion

        #region Fields

        private DateTime _lastUpdateDateTimeUTC = DateTime.MinValue;
        private SortedList<decimal, SKColorEx> _wearColorRangeC = new SortedList<decimal, SKColorEx>();

        #endregion

        public F1EngineMFD(PageComponent pageComponent) : base(pageComponent)
        {
            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            _bLastIsResizing = null;

            _wearColorRangeC = CreateDefaultWearColorRange();

            // Fit the 520x1300 raw car image inside the component, leaving 16 px of height spare,
            // the same way as the damage page: a 500x650 component gets a 253x634 image.
            var ri_aspSize = MFD_RawImageSize.Width / MFD_RawImageSize.Height;
            var size_wc = Width;
            var size_hfw = Width / ri_aspSize;
            var size_wth = (Height - 16) * ri_aspSize;
            var size_h = Height - 16;

            int ri_w_px = size_hfw <= (Height - 16) ? (int)size_wc : (int)size_wth;
            int ri_h_px = size_hfw <= (Height - 16) ? (int)size_hfw : (int)size_h;

            var ri_x_px = (int)((Width - ri_w_px) / 2f);
            var ri_y_px = (int)((Height - ri_h_px) / 2f); ri_y_px -= 8;

            // Gauge side length as on the damage page: the smaller of a quarter of the image height
            // and 90% of the side margin, never below 64 px.
            var availw_px = Math.Max(64, Math.Min((int)(ri_h_px * 0.25), (int)(ri_x_px * 0.9)));
            var iwhsize_px = availw_px / 2;

            var refl_x_px = 0;
            var refr_x_px = (int)((Width - availw_px));
            // Gauge centres sit level with the engine (64% of the image height) and the gearbox
            // (82%), the middles of their crops in the sprite sheet.
            var refe_y_px = ri_y_px + (int)(ri_h_px * 0.64) - iwhsize_px;
            var refg_y_px = ri_y_px + (int)(ri_h_px * 0.82) - iwhsize_px;

            // Gauges and lines are shown only when the side margin is wider than a gauge.
            bool bShow = ri_x_px > availw_px;

            _engineWear = new ValueIndicator.ValueIndicator(CreateWearComponent(refl_x_px, refe_y_px, availw_px, availw_px, TelemetryValueTypes.DamageEnginePct)) { IsHidden = !bShow };
            _gearboxWear = new ValueIndicator.ValueIndicator(CreateWearComponent(refr_x_px, refg_y_px, availw_px, availw_px, TelemetryValueTypes.DamageTransmissionPct)) { IsHidden = !bShow };

            //// reference lines
            var refl_sz_px = Math.Max(2, (int)(availw_px * 0.1));
            refl_sz_px -= refl_sz_px % 2;

            // The engine line runs from one dot past the left gauge to the left edge of the engine
            // crop (x 160 of 520); the gearbox line from one dot inside the right gauge to the
            // right edge of the gearbox crop (x 360). Both are trimmed to whole dots.
            var refl_xe_px = refl_x_px + availw_px + refl_sz_px;
            var refl_xg_px = refr_x_px - refl_sz_px;
            var refl_we_px = ri_x_px + (int)(ri_w_px * 160 / MFD_RawImageSize.Width) - refl_xe_px;
            var refl_wg_px = refl_xg_px - (ri_x_px + (int)(ri_w_px * 360 / MFD_RawImageSize.Width));
            refl_we_px -= refl_we_px % refl_sz_px;
            refl_wg_px -= refl_wg_px % refl_sz_px;

            var refl_ye_px = refe_y_px + iwhsize_px;
            var refl_yg_px = refg_y_px + iwhsize_px;

            var refl_color = new SKColor(59, 85, 106);
            var refl_effect = new PathEffect(PathEffect.LineEffect.Dots, refl_sz_px);

            _engineLine = new PathEntity((float)refl_xe_px, (float)refl_ye_px, (float)(refl_xe_px + refl_we_px), (float)refl_ye_px, refl_color, refl_sz_px, 1.0m, pathEffect: refl_effect) { Visible = bShow };
            _gearboxLine = new PathEntity((float)refl_xg_px, (float)refl_yg_px, (float)(refl_xg_px - refl_wg_px), (float)refl_yg_px, refl_color, refl_sz_px, 1.0m, pathEffect: refl_effect) { Visible = bShow };

            // _chassis must be created before any TranslateRect call, because TranslateRect scales
            // by the chassis size.
            _chassis = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_chassis.png");
            // The whole sprite sheet is shown only while resizing, in place of the two crops.
            _tiresAndEngine = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png") { Visible = false };

            // Crops in raw-image pixels (520x1300 space), the same regions the other F1 pages use.
            _engine = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(160, 720, 200, 220), SKColors.Lime);
            _gearbox = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(160, 940, 200, 240), SKColors.Lime);

            // Guide lines first, under the car; the gauges are not in this list and Render draws
            // them last, on top.
            Elements = new List<ILayoutEntity>()
            {
                _engineLine,
                _gearboxLine,

                _chassis,
                _tiresAndEngine,
                _engine,
                _gearbox
            };
        }

        /// <summary>
        /// Builds the parameters for one square wear gauge at the given position. The text colour
        /// steps up at 25, 50, 75 and 90; at 90 and above a dark red background is added.
        /// </summary>
        private PageComponent CreateWearComponent(int x, int y, int w, int h, TelemetryValueTypes valueType)
        {
            return new PageComponent(PageComponentTypes.ValueIndicator, x, y, w, h, Anchor.None, new ValueIndicatorParams()
            {
                ValueType = valueType,
                ValueSource = TelemetryValueSources.CurrentValue,
                RingType = ValueIndicator.ValueIndicatorRingType.None,
                ValueColor = SKColors.White,
                BackgroundColor = SKColors.Black,
                PercentIndicatorColor = new SKColor((byte)(154), (byte)(255), (byte)(0)),
                InvertValue = false,
                Alerts = new List<TextValueAlertParams>()
                {
                      new TextValueAlertParams() { BackgroundColor = null, TextColor = SKColors.Yellow, CompareMethod = TelemetryValueAlertComparer.GreaterThanOrEqual, Value = 25 },
                      new TextValueAlertParams() { BackgroundColor = null, TextColor = SKColors.Orange, CompareMethod = TelemetryValueAlertComparer.GreaterThanOrEqual, Value = 50 },
                      new TextValueAlertParams() { BackgroundColor = null, TextColor = SKColors.DarkOrange, CompareMethod = TelemetryValueAlertComparer.GreaterThanOrEqual, Value = 75 },
                      new TextValueAlertParams() { BackgroundColor = new SKColor((byte)(102), (byte)(0), (byte)(0)), TextColor = SKColors.Red, CompareMethod = TelemetryValueAlertComparer.GreaterThanOrEqual, Value = 90 },
                },
            });
        }

        /// <summary>
        /// Maps a rectangle from raw-image pixels to the scaled chassis size, truncating each value
        /// to whole pixels.
        /// </summary>
        private SKRect TranslateRect(int x, int y, int width, int height)
        {
            var wrr = _chassis.Width / MFD_RawImageSize.Width;
            var hrr = _chassis.Height / MFD_RawImageSize.Height;

            return SKRect.Create((int)(x * wrr), (int)(y * hrr), (int)(width * wrr), (int)(height * hrr));
        }

        /// <summary>
        /// Keys are wear percentages in ascending order, and each colour applies from its key up
        /// to the next key: lime when new, yellow from 20%, orange from 40%, red from 80%.
        /// </summary>
        private SortedList<decimal, SKColorEx> CreateDefaultWearColorRange()
        {
            return new SortedList<decimal, SKColorEx>()
            {
                { 0, SKColors.Lime },
                { 20, SKColors.Yellow },
                { 25, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 25) },
                { 30, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 50) },
                { 35, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 75) },
                { 40, SKColors.Orange },
                { 45, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 25) },
                { 50, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 50) },
                { 55, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 75) },
                { 60, SKColors.DarkOrange },
                { 65, ColorExtensions.Blend(SKColors.DarkOrange, SKColors.Red, 25) },
                { 70, ColorExtensions.Blend(SKColors.DarkOrange, SKColors.Red, 50) },
                { 75, ColorExtensions.Blend(SKColors.DarkOrange, SKColors.Red, 75) },
                { 80, SKColors.Red },
            };
        }

        public override object Editor_CreateDefaultComponentParams()
        {
            return new EmptyParams();
        }

        /// <summary>
        /// Scans from the highest key down and returns the colour of the first key not greater than
        /// the value. A negative value is below every key and returns null, which leaves the part
        /// untinted.
        /// </summary>
        private SKColor? GetWearColor(float wearPct)
        {
            for (int i = _wearColorRangeC.Count - 1; i >= 0; i--)
                if ((decimal)wearPct >= _wearColorRangeC.Keys[i])
                    return _wearColorRangeC.Values[i];

            return null;
        }

        public void Reset()
        {
            // Both parts return to the unworn colour.
            _engine.Tint = SKColors.Lime;
            _gearbox.Tint = SKColors.Lime;

            _engineWear.Reset();
            _gearboxWear.Reset();
        }

        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // Throttle to at most one refresh every 250 ms, as on the damage page.
            if (Math.Abs(DateTime.UtcNow.Subtract(_lastUpdateDateTimeUTC).TotalMilliseconds) < 250)
                return;
            _lastUpdateDateTimeUTC = DateTime.UtcNow;

            // Wear is truncated to whole percent before the lookup, so 19.9% still shows lime.
            _engine.Tint = GetWearColor((int)telemetry.Car.DamageEnginePct);
            _gearbox.Tint = GetWearColor((int)telemetry.Car.DamageTransmissionPct);

            _engineWear.Update(telemetry);
            _gearboxWear.Update(telemetry);
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;

            // While resizing, the whole sprite sheet replaces the two crops, which were cut at the
            // old size; visibility changes only when the resizing state does.
            var isResizing = EditMode == ComponentEditMode.Resizing;
            if (_bLastIsResizing == null || isResizing != (bool)_bLastIsResizing)
            {
                _bLastIsResizing = isResizing;
                _tiresAndEngine.Visible = isResizing;
                _engine.Visible = !isResizing;
                _gearbox.Visible = !isResizing;
            }

            // The car layers are drawn first and the gauges after, so the gauges sit on top.
            Render(canvas, X, Y);
            _engineWear.Render(canvas, X, Y);
            _gearboxWear.Render(canvas, X, Y);
        }
    }
}
