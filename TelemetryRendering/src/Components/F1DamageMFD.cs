/*
 * Draws a car damage display: a chassis image scaled to fit the component, tinted part-shaped
 * regions of three overlay images, and four tyre-wear indicators beside it with dotted leader
 * lines. CreateComponentLayout, run by the constructor, works out every position from Width and
 * Height and rebuilds every entity and colour table. TranslateRect depends on _chassis already
 * being built. Update runs at most once per 250 ms. It turns telemetry percentages into tints
 * through four sorted threshold tables and passes the telemetry on to the indicators. Render
 * chooses between the whole overlays and the tinted parts, depending on whether the component is
 * being resized, then draws the elements and the indicators.
 */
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
    /// Takes no settings of its own (EmptyParams). Everything it shows is built in code from the
    /// component's size.
    /// </summary>
    public class F1DamageMFD : ComponentBase<EmptyParams>, IComponent
    {
        #region Layout

        /// <summary>
        /// The base car image, scaled to the largest 520x1300-proportioned box that fits, and shown
        /// in every mode. Its drawn Width and Height are the scale reference for TranslateRect.
        /// </summary>
        private ImageEntity _chassis;

        /// <summary>
        /// These three whole overlay images start hidden, and Render shows them only while the
        /// component is being resized.
        /// </summary>
        private ImageEntity _tiresAndEngine;
        private ImageEntity _bodyWork1;
        private ImageEntity _bodyWork2;

        /// <summary>
        /// Each part entity uses one of the overlay images with a rectangle from TranslateRect and
        /// a starting tint of Lime. Update retints them from telemetry, and Render hides them while
        /// the component is resizing.
        /// </summary>
        private ImageEntity _engine;
        private ImageEntity _gearbox;
        private ImageEntity _frontWingLeft;
        private ImageEntity _frontWingRight;
        private ImageEntity _rearWing;
        private ImageEntity _brakeDiscFL;
        private ImageEntity _brakeDiscFR;
        private ImageEntity _brakeDiscRL;
        private ImageEntity _brakeDiscRR;
        private ImageEntity _tyreFL;
        private ImageEntity _tyreFR;
        private ImageEntity _tyreRL;
        private ImageEntity _tyreRR;
        private ImageEntity _diffuser;
        private ImageEntity _floor;
        private ImageEntity _floor2;
        private ImageEntity _sidepods;

        /// <summary>
        /// These indicators are not in Elements, so Render draws them on its own, after the main
        /// elements.
        /// </summary>
        private Components.ValueIndicator.ValueIndicator _tyreWearFL;
        private Components.ValueIndicator.ValueIndicator _tyreWearFR;
        private Components.ValueIndicator.ValueIndicator _tyreWearRL;
        private Components.ValueIndicator.ValueIndicator _tyreWearRR;

        /// <summary>
        /// Dotted horizontal lines that run from each tyre-wear indicator toward the car image, at
        /// the height of that indicator's centre.
        /// </summary>
        private PathEntity _tyreLineFL;
        private PathEntity _tyreLineFR;
        private PathEntity _tyreLineRL;
        private PathEntity _tyreLineRR;

        /// <summary>
        /// Null means the visibility switch in Render has not yet run for the current set of
        /// entities. This forces the first Render after each layout rebuild to apply it.
        /// </summary>
        private bool? _bLastIsResizing;

        #endregion

        #region Const, ReadOnly, Static

        protected override int DefaultWidth => 500;
        protected override int DefaultHeight => 650;
        protected override bool LockAspect => false;
        public string Editor_ComponentName => Strings.PageComponentTypes_F1_DamageMFD;
        /// <summary>
        /// The minimum size of 52x130 has the same 0.4 width-to-height ratio as the raw image.
        /// </summary>
        public override SKSize? Editor_MinSize { get; } = new SKSize(52, 130);
        public override SKSize? Editor_MaxSize { get; } = new SKSize(1300, 1300);
        /// <summary>
        /// The pixel size of the source artwork. All TranslateRect coordinates are given in this
        /// 520x1300 space.
        /// </summary>
        private SKSize MFD_RawImageSize { get; } = new SKSize(520, 1300);

        #endregion

        #region Fields

        /// <summary>
        /// MinValue makes sure the first Update call is never throttled.
        /// </summary>
        private DateTime _lastUpdateDateTimeUTC = DateTime.MinValue;
        /// <summary>
        /// Each key is a lower bound in percent, and the lookup returns the colour of the highest
        /// key not above the value. These tables are replaced with defaults on every layout
        /// rebuild.
        /// </summary>
        private SortedList<decimal, SKColorEx> _frontWingDamageColorRangeC = new SortedList<decimal, SKColorEx>();
        private SortedList<decimal, SKColorEx> _bodyDamageColorRangeC = new SortedList<decimal, SKColorEx>();
        private SortedList<decimal, SKColorEx> _engineDamageColorRangeC = new SortedList<decimal, SKColorEx>();
        private SortedList<decimal, SKColorEx> _tyreDamageColorRangeC = new SortedList<decimal, SKColorEx>();

        #endregion

        public F1DamageMFD(PageComponent pageComponent) : base(pageComponent)
        {
            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            // Every entity is created again below with default visibility, so Render must apply
            // the resize-mode visibility again.
            _bLastIsResizing = null;

            _frontWingDamageColorRangeC = CreateDefaultFrontWingDamageColorRange();
            _bodyDamageColorRangeC = CreateDefaultBodyDamageColorRange();
            _engineDamageColorRangeC = CreateDefaultEngineDamageColorRange();
            _tyreDamageColorRangeC = CreateDefaultTyreDamageColorRange();

            // 520/1300 = 0.4. The image is fitted into Width by (Height - 16), which leaves a 16
            // px strip for vertical placement.
            var ri_aspSize = MFD_RawImageSize.Width / MFD_RawImageSize.Height;
            var size_wc = Width;
            var size_hfw = Width / ri_aspSize;
            var size_wth = (Height - 16) * ri_aspSize;
            var size_h = Height - 16;

            // If the height that fits the full width stays within the available height, the image
            // is width-limited; otherwise it is height-limited. Example 500x650: 500/0.4 = 1250 >
            // 634, so the image is 253x634 (634*0.4 = 253.6, truncated).
            int ri_w_px = size_hfw <= (Height - 16) ? (int)size_wc : (int)size_wth;
            int ri_h_px = size_hfw <= (Height - 16) ? (int)size_hfw : (int)size_h;

            // The image is centred, then moved up 8 px. At 500x650 this gives x = 123 and y =
            // (650-634)/2 - 8 = 0, so a height-limited image starts at the top and the 16 px strip
            // sits below it.
            var ri_x_px = (int)((Width - ri_w_px) / 2f);
            var ri_y_px = (int)((Height - ri_h_px) / 2f); ri_y_px -= 8;

            // The indicator is square. Its size is a quarter of the image height or 90% of the
            // side margin, whichever is smaller, but never less than 64. At 500x650: min(158, 110)
            // = 110, so iwhsize is 55.
            var availw_px = Math.Max(64, Math.Min((int)(ri_h_px * 0.25), (int)(ri_x_px * 0.9)));
            var iwhsize_px = availw_px / 2;

            var refl_x_px = 0;
            // Left indicators touch the left edge and right ones touch the right edge.
            var refr_x_px = (int)((Width - availw_px));
            // Indicator centres line up with 24% (front) and 87% (rear) of the image height. At
            // 500x650 the tops are 152-55 = 97 and 551-55 = 496.
            var reft_y_px = ri_y_px + (int)(ri_h_px * 0.24) - iwhsize_px;
            var refb_y_px = ri_y_px + (int)(ri_h_px * 0.87) - iwhsize_px;

            // Indicators and lines show only when the side margin is wider than an indicator. A
            // 200x650 component is width-limited with ri_x = 0, so availw is held at 64 and they
            // are hidden.
            bool bShow = ri_x_px > availw_px;

            //// tyre wear front left
            _tyreWearFL = new ValueIndicator.ValueIndicator(CreateTireWearComponent(refl_x_px, reft_y_px, availw_px, availw_px, TelemetryValueTypes.FL_TyreWearPct)) { IsHidden = !bShow };
            //// tyre wear front right
            _tyreWearFR = new ValueIndicator.ValueIndicator(CreateTireWearComponent(refr_x_px, reft_y_px, availw_px, availw_px, TelemetryValueTypes.FR_TyreWearPct)) { IsHidden = !bShow };
            //// tyre wear rear left
            _tyreWearRL = new ValueIndicator.ValueIndicator(CreateTireWearComponent(refl_x_px, refb_y_px, availw_px, availw_px, TelemetryValueTypes.RL_TyreWearPct)) { IsHidden = !bShow };
            //// tyre wear rear right
            _tyreWearRR = new ValueIndicator.ValueIndicator(CreateTireWearComponent(refr_x_px, refb_y_px, availw_px, availw_px, TelemetryValueTypes.RR_TyreWearPct)) { IsHidden = !bShow };

            //// reference lines
            var refl_sz_px = Math.Max(2, (int)(availw_px * 0.1));
            // Dot size is 10% of the indicator width, at least 2, and rounded down to an even
            // number. At 500x650: 11 becomes 10.
            refl_sz_px -= refl_sz_px % 2;
            // The line runs from the indicator to the image edge less half an indicator width,
            // trimmed to a whole number of dots. At 500x650: 123-55 = 68, trimmed to 60.
            var refl_w_px = ri_x_px - iwhsize_px;
            refl_w_px -= refl_w_px % refl_sz_px;
            var refl_hsz_px = refl_sz_px * 3;

            // Each line starts one dot-width away from its indicator's inner edge. Left lines grow
            // rightward and right lines grow leftward (at 500x650: 120 to 180 and 380 to 320).
            var refl_xf_px = refl_x_px + availw_px + refl_sz_px;
            var refl_xb_px = refr_x_px - refl_sz_px;
            // Subtracting half of refl_hsz here and adding it back below gives y = indicator top +
            // iwhsize, the indicator's vertical centre (152 at 500x650).
            var refl_yf_px = reft_y_px + iwhsize_px - refl_hsz_px / 2;
            var refl_yr_px = refb_y_px + iwhsize_px - refl_hsz_px / 2;

            var refl_color = new SKColor(59, 85, 106);
            var refl_yfe_px = refl_yf_px + (refl_hsz_px / 2);
            var refl_yrc_px = refl_yr_px + (refl_hsz_px / 2);

            var refl_effect = new PathEffect(PathEffect.LineEffect.Dots, refl_sz_px);

            _tyreLineFL = new PathEntity((float)refl_xf_px, (float)refl_yfe_px, (float)(refl_xf_px + refl_w_px), (float)refl_yfe_px, refl_color, refl_sz_px, 1.0m, pathEffect: refl_effect) { Visible = bShow };
            _tyreLineFR = new PathEntity((float)refl_xb_px, (float)refl_yfe_px, (float)(refl_xb_px - refl_w_px), (float)refl_yfe_px, refl_color, refl_sz_px, 1.0m, pathEffect: refl_effect) { Visible = bShow };
            _tyreLineRL = new PathEntity((float)refl_xf_px, (float)refl_yrc_px, (float)(refl_xf_px + refl_w_px), (float)refl_yrc_px, refl_color, refl_sz_px, 1.0m, pathEffect: refl_effect) { Visible = bShow };
            _tyreLineRR = new PathEntity((float)refl_xb_px, (float)refl_yrc_px, (float)(refl_xb_px - refl_w_px), (float)refl_yrc_px, refl_color, refl_sz_px, 1.0m, pathEffect: refl_effect) { Visible = bShow };

            // _chassis has to be assigned before any TranslateRect call, because TranslateRect
            // reads its drawn size.
            _chassis = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_chassis.png");
            _tiresAndEngine = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png") { Visible = false };
            _bodyWork1 = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_bodywork.png") { Visible = false };
            _bodyWork2 = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_bodywork2.png") { Visible = false };

            // The rectangles are part outlines in 520x1300 artwork coordinates. At a drawn size of
            // 253x634, the engine rectangle (160,720,200,220) becomes (77,351,97,107).
            _engine = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(160, 720, 200, 220), SKColors.Lime);
            _gearbox = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(160, 940, 200, 240), SKColors.Lime);
            _frontWingLeft = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_bodywork.png", TranslateRect(0, 0, 260, 220), SKColors.Lime);
            _frontWingRight = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_bodywork.png", TranslateRect(260, 0, 260, 220), SKColors.Lime);
            _rearWing = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_bodywork.png", TranslateRect(100, 1180, 320, 120), SKColors.Lime);
            _diffuser = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(170, 1100, 190, 80), SKColors.Lime);
            _floor = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_bodywork.png", TranslateRect(0, 660, 520, 440), SKColors.Lime);
            _floor2 = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_bodywork.png", TranslateRect(0, 470, 520, 180), SKColors.Lime);
            _sidepods = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_bodywork2.png", TranslateRect(0, 660, 520, 440), SKColors.Lime);
            _brakeDiscFL = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(110, 270, 50, 80), SKColors.Lime);
            _brakeDiscFR = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(360, 270, 50, 80), SKColors.Lime);
            _brakeDiscRL = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(110, 1100, 50, 80), SKColors.Lime);
            _brakeDiscRR = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(360, 1100, 50, 80), SKColors.Lime);
            _tyreFL = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(0, 210, 120, 200), SKColors.Lime);
            _tyreFR = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(400, 210, 120, 200), SKColors.Lime);
            _tyreRL = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(0, 1030, 120, 200), SKColors.Lime);
            _tyreRR = new ImageEntity(ri_x_px, ri_y_px, ri_w_px, ri_h_px, "resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(400, 1030, 120, 200), SKColors.Lime);

            // The tyre-wear indicators are left out of this list and drawn separately in Render.
            Elements = new List<ILayoutEntity>()
            {
                _tyreLineFL,
                _tyreLineFR,
                _tyreLineRL,
                _tyreLineRR,

                _chassis,
                _tiresAndEngine,
                _bodyWork1,
                _bodyWork2,
                _engine,
                _gearbox,
                _frontWingLeft,
                _frontWingRight,
                _rearWing,
                _brakeDiscFL,
                _brakeDiscFR,
                _brakeDiscRL,
                _brakeDiscRR,
                _tyreFL,
                _tyreFR,
                _tyreRL,
                _tyreRR,
                _diffuser,
                _sidepods,
                _floor,
                _floor2
            };
        }

        /// <summary>
        /// Builds the settings for a square ValueIndicator at the given box. It shows the current
        /// value of the given tyre-wear channel with no ring. The text turns yellow at 25 or more,
        /// orange at 50, dark orange at 75, and red on a dark red background at 90. The &gt;=
        /// alerts overlap, so a value of 80 meets the first three thresholds.
        /// </summary>
        private PageComponent CreateTireWearComponent(int x, int y, int w, int h, TelemetryValueTypes valueType)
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
        /// Scales an artwork-space rectangle by the ratio of the chassis's drawn size to 520x1300,
        /// truncating each part to a whole number. Width and height are scaled on their own axes,
        /// so a small rounding difference in aspect is kept.
        /// </summary>
        private SKRect TranslateRect(int x, int y, int width, int height)
        {
            var wrr = _chassis.Width / MFD_RawImageSize.Width;
            var hrr = _chassis.Height / MFD_RawImageSize.Height;

            return SKRect.Create((int)(x * wrr), (int)(y * hrr), (int)(width * wrr), (int)(height * hrr));
        }

        /// <summary>
        /// Front wing colours change fastest: the scale reaches full Red at 50%, in 5-point steps.
        /// </summary>
        private SortedList<decimal, SKColorEx> CreateDefaultFrontWingDamageColorRange()
        {
            return new SortedList<decimal, SKColorEx>()
            {
                { 0, SKColors.Lime },
                { 5, SKColors.Yellow },
                { 10, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 50) },
                { 15, SKColors.Orange },
                { 20, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 20) },
                { 25, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 40) },
                { 30, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 60) },
                { 35, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 80) },
                { 40, SKColors.DarkOrange },
                { 45, ColorExtensions.Blend(SKColors.DarkOrange, SKColors.Red, 50) },
                { 50, SKColors.Red },
            };
        }

        /// <summary>
        /// Body parts (diffuser, floor, gearbox, rear wing, sidepods) stay Lime below 10% and reach
        /// Red at 80%.
        /// </summary>
        private SortedList<decimal, SKColorEx> CreateDefaultBodyDamageColorRange()
        {
            return new SortedList<decimal, SKColorEx>()
            {
                { 0, SKColors.Lime },
                { 10, SKColors.YellowGreen },
                { 15, ColorExtensions.Blend(SKColors.YellowGreen, SKColors.Yellow, 50) },
                { 20, SKColors.Yellow },
                { 25, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 25) },
                { 30, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 50) },
                { 35, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 75)},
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

        /// <summary>
        /// Engine colours jump straight from Lime to Yellow at 20%, then blend to Red by 80%.
        /// </summary>
        private SortedList<decimal, SKColorEx> CreateDefaultEngineDamageColorRange()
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

        /// <summary>
        /// The tyre and brake scale runs across the full 0-100 range, with Red only at 100%.
        /// </summary>
        private SortedList<decimal, SKColorEx> CreateDefaultTyreDamageColorRange()
        {
            return new SortedList<decimal, SKColorEx>()
            {
                { 0, SKColors.Lime },
                { 10, SKColors.YellowGreen },
                { 15, ColorExtensions.Blend(SKColors.YellowGreen, SKColors.Yellow, 33) },
                { 20, ColorExtensions.Blend(SKColors.YellowGreen, SKColors.Yellow, 66) },
                { 25, SKColors.Yellow },
                { 30, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 20) },
                { 35, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 40) },
                { 40, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 60) },
                { 45, ColorExtensions.Blend(SKColors.Yellow, SKColors.Orange, 80) },
                { 50, SKColors.Orange },
                { 55, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 20) },
                { 60, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 40) },
                { 65, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 60) },
                { 70, ColorExtensions.Blend(SKColors.Orange, SKColors.DarkOrange, 80) },
                { 75, SKColors.DarkOrange },
                { 80, ColorExtensions.Blend(SKColors.DarkOrange, SKColors.Red, 20) },
                { 85, ColorExtensions.Blend(SKColors.DarkOrange, SKColors.Red, 40) },
                { 90, ColorExtensions.Blend(SKColors.DarkOrange, SKColors.Red, 60) },
                { 95, ColorExtensions.Blend(SKColors.DarkOrange, SKColors.Red, 80) },
                { 100, SKColors.Red },
            };
        }

        /// <summary>
        /// This component has no editable parameters, so the editor gets an empty parameter object.
        /// </summary>
        public override object Editor_CreateDefaultComponentParams()
        {
            return new EmptyParams();
        }

        /// <summary>
        /// Scans the keys from highest to lowest and returns the first one the value reaches.
        /// Example: 12% matches key 10 and gives the yellow-orange blend. Anything of 50 or more
        /// gives Red, and a negative value, which is below key 0, gives null.
        /// </summary>
        private SKColor? GetFrontWingDamageColor(float damagePct)
        {
            for (int i = _frontWingDamageColorRangeC.Count - 1; i >= 0; i--)
                if ((decimal)damagePct >= _frontWingDamageColorRangeC.Keys[i])
                    return _frontWingDamageColorRangeC.Values[i];

            return null;
        }

        /// <summary>
        /// Same descending lookup as the front wing table. Example: 47% matches key 45 and gives
        /// the 25% orange to dark orange blend.
        /// </summary>
        private SKColor? GetBodyDamageColor(float damagePct)
        {
            for (int i = _bodyDamageColorRangeC.Count - 1; i >= 0; i--)
                if ((decimal)damagePct >= _bodyDamageColorRangeC.Keys[i])
                    return _bodyDamageColorRangeC.Values[i];

            return null;
        }

        /// <summary>
        /// Same descending lookup. Example: 19% is still below the Yellow key at 20, so it stays
        /// Lime.
        /// </summary>
        private SKColor? GetEngineDamageColor(float damagePct)
        {
            for (int i = _engineDamageColorRangeC.Count - 1; i >= 0; i--)
                if ((decimal)damagePct >= _engineDamageColorRangeC.Keys[i])
                    return _engineDamageColorRangeC.Values[i];

            return null;
        }

        /// <summary>
        /// Same descending lookup. It is also used for the brake discs, whose values are truncated
        /// before they get here.
        /// </summary>
        private SKColor? GetTyreDamageColor(float damagePct)
        {
            for (int i = _tyreDamageColorRangeC.Count - 1; i >= 0; i--)
                if ((decimal)damagePct >= _tyreDamageColorRangeC.Keys[i])
                    return _tyreDamageColorRangeC.Values[i];

            return null;
        }

        /// <summary>
        /// Returns every part to Lime and clears the chassis tint. It leaves the Update timestamp
        /// alone, so an Update within 250 ms of the last one is still skipped.
        /// </summary>
        public void Reset()
        {
            var def_color = SKColors.Lime;

            _brakeDiscFL.Tint = def_color;
            _brakeDiscFR.Tint = def_color;
            _brakeDiscRL.Tint = def_color;
            _brakeDiscRR.Tint = def_color;
            _chassis.Tint = null;
            _diffuser.Tint = def_color;
            _engine.Tint = def_color;
            _floor.Tint = def_color;
            _floor2.Tint = def_color;
            _frontWingLeft.Tint = def_color;
            _frontWingRight.Tint = def_color;
            _gearbox.Tint = def_color;
            _rearWing.Tint = def_color;
            _sidepods.Tint = def_color;
            _tyreFL.Tint = def_color;
            _tyreFR.Tint = def_color;
            _tyreRL.Tint = def_color;
            _tyreRR.Tint = def_color;

            _tyreWearFL.Reset();
            _tyreWearFR.Reset();
            _tyreWearRL.Reset();
            _tyreWearRR.Reset();
        }



        public void Update(TelemetryEngine.Telemetry.Telemetry telemetry)
        {
            // Calls that come within 250 ms of the last accepted one, in either direction, return
            // without changes. A gap of 250 ms or more is accepted and sets the timestamp.
            if (Math.Abs(DateTime.UtcNow.Subtract(_lastUpdateDateTimeUTC).TotalMilliseconds) < 250)
                return;
            _lastUpdateDateTimeUTC = DateTime.UtcNow;

            // Brake, engine and transmission percentages are truncated to whole numbers before
            // lookup, so 19.9 is looked up as 19. The other channels keep their fractions.
            _brakeDiscFL.Tint = GetTyreDamageColor((int)telemetry.Car.FrontLeft.BrakeDamagePct);
            _brakeDiscFR.Tint = GetTyreDamageColor((int)telemetry.Car.FrontRight.BrakeDamagePct);
            _brakeDiscRL.Tint = GetTyreDamageColor((int)telemetry.Car.RearLeft.BrakeDamagePct);
            _brakeDiscRR.Tint = GetTyreDamageColor((int)telemetry.Car.RearRight.BrakeDamagePct);
            _diffuser.Tint = GetBodyDamageColor(telemetry.Car.F1_DamageDiffuserPct);
            _engine.Tint = GetEngineDamageColor((int)telemetry.Car.DamageEnginePct);
            _floor.Tint = GetBodyDamageColor(telemetry.Car.F1_DamageFloorPct);
            // The two floor regions always share one tint, taken from the floor damage channel.
            _floor2.Tint = _floor.Tint;
            _frontWingLeft.Tint = GetFrontWingDamageColor(telemetry.Car.F1_DamageFrontWingLeftPct);
            _frontWingRight.Tint = GetFrontWingDamageColor(telemetry.Car.F1_DamageFrontWingRightPct);
            // The gearbox uses the body colour scale, not the engine one.
            _gearbox.Tint = GetBodyDamageColor((int)telemetry.Car.DamageTransmissionPct);
            _rearWing.Tint = GetBodyDamageColor(telemetry.Car.F1_DamageRearWingPct);
            _sidepods.Tint = GetBodyDamageColor(telemetry.Car.F1_DamageSidepodPct);
            _tyreFL.Tint = GetTyreDamageColor(telemetry.Car.F1_DamageTyreFLPct);
            _tyreFR.Tint = GetTyreDamageColor(telemetry.Car.F1_DamageTyreFRPct);
            _tyreRL.Tint = GetTyreDamageColor(telemetry.Car.F1_DamageTyreRLPct);
            _tyreRR.Tint = GetTyreDamageColor(telemetry.Car.F1_DamageTyreRRPct);

            // Each indicator reads its own tyre channel from the full telemetry object.
            _tyreWearFL.Update(telemetry);
            _tyreWearFR.Update(telemetry);
            _tyreWearRL.Update(telemetry);
            _tyreWearRR.Update(telemetry);
        }

        /// <summary>
        /// Does nothing while the component is hidden. Otherwise it sets the resize-mode
        /// visibility, then draws the elements and the four indicators.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;

            var isResizing = EditMode == ComponentEditMode.Resizing;
            // Visibility changes only when the resize state differs from the last one applied, or
            // after a layout rebuild has reset the flag to null.
            if (_bLastIsResizing == null || isResizing != (bool)_bLastIsResizing)
            {
                _bLastIsResizing = isResizing;
                // While resizing, the three whole overlays are shown and the tinted part crops are
                // hidden. Otherwise the reverse applies. The chassis is not touched, so it stays
                // visible in both cases.
                _tiresAndEngine.Visible = isResizing;
                _bodyWork1.Visible = isResizing;
                _bodyWork2.Visible = isResizing;
                _brakeDiscFL.Visible = !isResizing;
                _brakeDiscFR.Visible = !isResizing;
                _brakeDiscRL.Visible = !isResizing;
                _brakeDiscRR.Visible = !isResizing;
                _diffuser.Visible = !isResizing;
                _engine.Visible = !isResizing;
                _floor.Visible = !isResizing;
                _floor2.Visible = !isResizing;
                _frontWingLeft.Visible = !isResizing;
                _frontWingRight.Visible = !isResizing;
                _gearbox.Visible = !isResizing;
                _rearWing.Visible = !isResizing;
                _sidepods.Visible = !isResizing;
                _tyreFL.Visible = !isResizing;
                _tyreFR.Visible = !isResizing;
                _tyreRL.Visible = !isResizing;
                _tyreRR.Visible = !isResizing;
            }
            
            // Draws the Elements list at the component's X and Y. Then the indicators are drawn at
            // the same origin, so they end up on top.
            Render(canvas, X, Y);
            _tyreWearFL.Render(canvas, X, Y);
            _tyreWearFR.Render(canvas, X, Y);
            _tyreWearRL.Render(canvas, X, Y);
            _tyreWearRR.Render(canvas, X, Y);
        }
    }
}
