/*
 * Shows a horizontal strip of driver-aid indicators: text boxes for ABS, ESC, TCS, pit limiter and
 * DRS, an ERS charge bar with an icon and a mode label, and tinted lamp icons for the headlights
 * and the handbrake. CreateComponentLayout builds one entity for each visible entry in the
 * configured aid list, in list order, and keeps each in a field. Update then recolours, refills or
 * tints those same entities from the car telemetry each frame. Reset puts them back to their off
 * look. Fields for aids that were not laid out stay null, so every update step checks for null
 * first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using SelroLix.Shared.Logging;

namespace TelemetryRendering.Components.Driver
{
    /// <summary>
    /// Entity fields are null when their aid is hidden. _ersIcon and _ersMode are only ever created
    /// together with _ers.
    /// </summary>
    public class DriverAids : ComponentBase<DriverAidsParams>, IComponent
    {
        TextEntity _tcs;
        TextEntity _abs;
        TextEntity _esc;
        TextEntity _pit;
        TextEntity _drs;
        BarEntity _ers;
        ImageEntity _ersIcon;
        TextEntity _ersMode;
        ImageEntity _headlightIcon;
        ImageEntity _handbrakeIcon;
        protected override int DefaultWidth => 256;
        protected override int DefaultHeight => 64;
        protected override bool LockAspect => false;
        public string Editor_ComponentName => Strings.PageComponentTypes_DriverAids;
        public override SKSize? Editor_MinSize { get; } = new SKSize(32, 16);
        SKColor _colorOffBG = SKColors.Black;
        SKColor _colorOffText = new SKColor(122, 122, 122);
        SKColor _colorOffBorder = new SKColor(204, 204, 204);
        SKColor _colorOnBG = SKColors.GreenYellow;
        SKColor _colorOnText = SKColors.Green;
        SKColor _colorAvailableBG = SKColors.Black;
        SKColor _colorAvailableText = new SKColor(204, 204, 0);
        /// <summary>
        /// The two lamp tints are not read from the component params, so the params cannot change
        /// them, unlike the colours above.
        /// </summary>
        SKColor _lampOffColor = new SKColor(0x7a, 0x7a, 0x7a);
        SKColor _lampOnColor = new SKColor(250, 240, 50);
        public DriverAids(PageComponent pageComponent) : base(pageComponent) { CreateComponentLayout(); }

        protected override void CreateComponentLayout()
        {
            // An empty list, or one with every aid hidden, is treated the same as a missing list.
            // It is replaced by all eight aid types in this order, so the strip never ends up
            // empty.
            if (ComponentParams.DriverAids == null || !ComponentParams.DriverAids.Any(e => e.Visible))
                ComponentParams.DriverAids = new List<DriverAidParams> { new DriverAidParams(DriverAidType.Headlights), new DriverAidParams(DriverAidType.Handbrake), new DriverAidParams(DriverAidType.ABS), new DriverAidParams(DriverAidType.ESC), new DriverAidParams(DriverAidType.TC), new DriverAidParams(DriverAidType.Pit), new DriverAidParams(DriverAidType.DRS), new DriverAidParams(DriverAidType.ERS) };
            // These configured colours overwrite the field initialisers. The initialisers only
            // matter until this runs.
            _colorOffBG = (SKColor)ComponentParams.InactiveBackgroundColor;
            _colorOffText = (SKColor)ComponentParams.InactiveTextColor;
            _colorOffBorder = (SKColor)ComponentParams.BorderColor;
            _colorOnBG = (SKColor)ComponentParams.ActiveBackgroundColor;
            _colorOnText = (SKColor)ComponentParams.ActiveTextColor;
            _colorAvailableBG = (SKColor)ComponentParams.AvailableBackgroundColor;
            _colorAvailableText = (SKColor)ComponentParams.AvailableTextColor;
            int fontSize = 24;
            // Text size follows the component height. For a height of 64, fontSize is (int)57.6 =
            // 57, text boxes are 171 wide (w = 3 × fontSize) and 64 tall.
            fontSize = (int)(Height * 0.9);
            int x = 0;
            int y = 0;
            int w = fontSize * 3;
            int h = (int)Height;
            Elements = new List<ILayoutEntity>();
            // Elements are placed left to right. Each one moves x past its own reported width plus
            // an 8-pixel gap, so hidden aids leave no hole.
            foreach (var da in ComponentParams.DriverAids)
            {
                if (!da.Visible)
                    continue;
                switch (da.Type)
                {
                    case DriverAidType.ABS:
                        _abs = CreateDriverAid(x, y, w, h, fontSize, "ABS");
                        x += (int)_abs.Width + 8;
                        Elements.Add(_abs);
                        break;
                    case DriverAidType.DRS:
                        _drs = CreateDriverAid(x, y, w, h, fontSize, "DRS");
                        x += (int)_drs.Width + 8;
                        Elements.Add(_drs);
                        break;
                    case DriverAidType.ERS:
                        // The bar shows 0–100 with a "%" unit. At first it uses the off colours
                        // for background, border and text, while the fill uses the active
                        // background colour.
                        _ers = new BarEntity(x, y, w, h, fontSize, AlignmentMethods.Center, 0, 100, ComponentParams.BorderWidth);
                        _ers.BackgroundColor = _colorOffBG;
                        _ers.BarColor = _colorOnBG;
                        _ers.BorderColor = _colorOffBorder;
                        _ers.TextColor = _colorOffText;
                        _ers.IsBold = true;
                        _ers.ValueUOM = "%";
                        x += (int)_ers.Width + 8;
                        Elements.Add(_ers);
                        // The icon is 80% of the smaller side and centred vertically. With w 171
                        // and h 64: side 64, icon (int)51.2 = 51, top offset (64 − 51) / 2 = 6.
                        var ersSize = Math.Min(w, h);
                        int iconSize = (int)(ersSize * 0.8f);
                        var ersY = y + (ersSize - iconSize) / 2;
                        _ersIcon = new ImageEntity(x, ersY, iconSize, iconSize, "resource://TelemetryRendering.Resources.kers.png");
                        x += (int)_ersIcon.Width + 8;
                        Elements.Add(_ersIcon);
                        // The mode label is only 0.7 × fontSize wide (39 for fontSize 57), enough
                        // for a short mode value. It starts empty until telemetry fills it.
                        _ersMode = new TextEntity(x, y, (int)(fontSize * 0.7), h, 1, fontSize: fontSize);
                        _ersMode.IsBold = true;
                        _ersMode.Value = "";
                        x += (int)_ersMode.Width + 8;
                        Elements.Add(_ersMode);
                        break;
                    case DriverAidType.ESC:
                        _esc = CreateDriverAid(x, y, w, h, fontSize, "ESC");
                        x += (int)_esc.Width + 8;
                        Elements.Add(_esc);
                        break;
                    case DriverAidType.Pit:
                        _pit = CreateDriverAid(x, y, w, h, fontSize, "PIT");
                        x += (int)_pit.Width + 8;
                        Elements.Add(_pit);
                        break;
                    case DriverAidType.TC:
                        _tcs = CreateDriverAid(x, y, w, h, fontSize, "TCS");
                        x += (int)_tcs.Width + 8;
                        Elements.Add(_tcs);
                        break;
                    // The headlight and handbrake icons use the same 80%-of-smaller-side sizing
                    // and vertical centring as the ERS icon.
                    case DriverAidType.Headlights:
                        var headlightSize = Math.Min(w, h);
                        int headlightIconSize = (int)(headlightSize * 0.8f);
                        var headlightY = y + (headlightSize - headlightIconSize) / 2;
                        _headlightIcon = new ImageEntity(x, headlightY, headlightIconSize, headlightIconSize, "resource://TelemetryRendering.Resources.headlight.png");
                        x += (int)_headlightIcon.Width + 8;
                        Elements.Add(_headlightIcon);
                        break;
                    case DriverAidType.Handbrake:
                        var handbrakeSize = Math.Min(w, h);
                        int handbrakeIconSize = (int)(handbrakeSize * 0.8f);
                        var handbrakeY = y + (handbrakeSize - handbrakeIconSize) / 2;
                        _handbrakeIcon = new ImageEntity(x, handbrakeY, handbrakeIconSize, handbrakeIconSize, "resource://TelemetryRendering.Resources.handbrake.png");
                        x += (int)_handbrakeIcon.Width + 8;
                        Elements.Add(_handbrakeIcon);
                        break;
                }
            }
        }

        // Set default colors for an off TextEntity driver aid
        TextEntity CreateDriverAid(int x, int y, int w, int h, float fontSize, string text)
        {
            // Every text-box aid starts in the off colours with bold text. Update swaps the
            // colours later, while the label text stays fixed.
            return new TextEntity(x, y, w, h, 1, fontSize: fontSize)
            {
                BackgroundColor = _colorOffBG,
                TextColor = _colorOffText,
                BorderColor = _colorOffBorder,
                BorderWidth = ComponentParams.BorderWidth,
                IsBold = true,
                Value = text
            };
        }

        /// <summary>
        /// Restores every built entity to its off state. Update also calls this when no car
        /// telemetry is present.
        /// </summary>
        public void Reset()
        {
            // Skips aids that were never created because they were hidden.
            void ResetSimpleAid(TextEntity entity)
            {
                if (entity == null)
                    return;
                entity.BorderColor = _colorOffBorder;
                entity.TextColor = _colorOffText;
                entity.BackgroundColor = _colorOffBG;
            }
            ResetSimpleAid(_abs);
            ResetSimpleAid(_esc);
            ResetSimpleAid(_tcs);
            ResetSimpleAid(_pit);
            ResetSimpleAid(_drs);

            // Clearing the ERS bar also hides its icon, zeroes the value and blanks the mode. The
            // null check on _ers covers _ersIcon and _ersMode as well.
            if (_ers != null)
            {
                _ers.TextColor = _colorOffText;
                _ersIcon.Visible = false;
                _ers.Value = 0;
                _ersMode.Value = "";
            }
            if (_headlightIcon != null)
            {
                _headlightIcon.Tint = _lampOffColor;
            }
            if (_handbrakeIcon != null)
            {
                _handbrakeIcon.Tint = _lampOffColor;
            }
        }

        /// <summary>
        /// Applies one telemetry frame to the entities built by CreateComponentLayout. Without car
        /// data the whole strip falls back to Reset.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            // Three states are checked in priority order: engaged uses the active colours,
            // otherwise allowed uses the available colours, otherwise the off colours. An engaged
            // aid gets the active text colour as its border.
            void UpdateSimpleAid(TextEntity entity, DriverAid aid)
            {
                if (entity == null)
                    return;
                // Set the border color to identify if the driver aid is engaged or available to be engaged
                entity.BorderColor = (aid.IsEngaged ? _colorOnText : (aid.IsAllowed ? _colorAvailableText : _colorOffBorder));
                // Set the text color to identify if the driver aid is engaged or available to be engaged
                entity.TextColor = (aid.IsEngaged ? _colorOnText : (aid.IsAllowed ? _colorAvailableText : _colorOffText));
                // Set the background color to identify if the driver aid is engaged or available to be engaged
                entity.BackgroundColor = (aid.IsEngaged ? _colorOnBG : (aid.IsAllowed ? _colorAvailableBG : _colorOffBG));
            }
            if (telemetry?.Car == null)
            {
                Reset();
                return;
            }

            // The ESC box is driven by the car's SC aid data, not by an aid named ESC.
            UpdateSimpleAid(_abs, telemetry.Car.ABS);
            UpdateSimpleAid(_esc, telemetry.Car.SC);
            UpdateSimpleAid(_tcs, telemetry.Car.TC);
            UpdateSimpleAid(_pit, telemetry.Car.PitLimiter);
            UpdateSimpleAid(_drs, telemetry.Car.DRS);

            if (_ers != null)
            {
                // Only the ERS text colour follows the three-state rule. The bar fill keeps the
                // colour set at layout time.
                _ers.TextColor = (telemetry.Car.ERS.IsEngaged ? _colorOnText : (telemetry.Car.ERS.IsAllowed ? _colorAvailableText : _colorOffText));
                // A missing ERS value shows as 0. A fractional value is truncated by the int cast,
                // so 73.9 shows as 73.
                _ers.Value = telemetry.Car.ERS.Value.HasValue ? (int)telemetry.Car.ERS.Value : 0;
                // The icon marks whether the car is fitted with ERS at all, whatever the charge.
                _ersIcon.Visible = telemetry.Car.ERS.IsEquipped;
                // The mode label shows the mode's ToString() text, or nothing when no mode is
                // reported.
                _ersMode.Value = telemetry.Car.ERS.Mode.HasValue ? telemetry.Car.ERS.Mode.ToString() : "";
            }
            if (_headlightIcon != null)
            {
                _headlightIcon.Tint = (telemetry.Car.HeadlightsOn ? _lampOnColor : _lampOffColor);
            }
            if (_handbrakeIcon != null)
            {
                // An engaged handbrake uses a fixed orange-red tint that is not configurable,
                // unlike the headlight's on colour.
                _handbrakeIcon.Tint = (telemetry.Car.Handbrake.IsEngaged ? SKColors.OrangeRed : _lampOffColor);
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // A hidden component draws nothing. Otherwise the entities are drawn offset by the
            // component's position.
            if (IsHidden) return;
            Render(canvas, X, Y);
        }
    }
}
