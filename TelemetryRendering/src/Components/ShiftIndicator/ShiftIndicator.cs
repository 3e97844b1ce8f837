/*
 * Draws a row or column of shift lights inside a bordered background, switches each light on or
 * off from telemetry, and reports whether any lit light asks for a beep. Light definitions come
 * from the component parameters. When Update finds a game interface with automatic LED shift
 * lights, they come from the game's own LED colours. When neither supplies any, a default set is
 * generated, sized to the component's aspect ratio. CreateComponentLayout turns these definitions
 * into positioned LightEntity objects held in _lights and Elements; Update only toggles LightOn on
 * those entities, and Render draws Elements.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryRendering.Components.Background;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.ShiftIndicator
{
    public class ShiftIndicator : ComponentBase<ShiftIndicatorParams>, IComponent, IShiftBeepStateProvider
    {
        private BackgroundEntity _background;

        //--- Cached state ----------------------------------------------
        private GameInterfaces? _lastGameInterface;
        private GameCapabilities _lastGameCapabilities;

        /// <summary>
        /// LED colours as resolved from the active game interface (populated by ResolveAutomaticLEDShiftLights).
        /// </summary>
        private List<(SKColor Color, bool CanBeep)> _gameInterfaceLEDColors;
        /// <summary>
        /// True when the lights came from the game, so Update drives light i from bit i of the LED
        /// bit state instead of RPM thresholds.
        /// </summary>
        private bool _bUseShiftIndicatorLEDBitFlags;

        protected override int DefaultWidth { get { return 400; } }
        protected override int DefaultHeight { get { return 40; } }
        protected override bool LockAspect { get { return false; } }
        public override SKSize? Editor_MinSize { get; } = new SKSize(32, 32);
        public override SKSize? Editor_MaxSize { get; }
        public string Editor_ComponentName { get { return Strings.PageComponentTypes_ShiftIndicator; } }
        public bool BeepTriggered { get; private set; }

        /// <summary>
        /// Rebuilt by CreateComponentLayout; list order is on-screen order, and in LED bit mode
        /// index i is the light driven by bit i.
        /// </summary>
        private List<LightInfo> _lights = new List<LightInfo>();

        public ShiftIndicator(PageComponent pageComponent)
            : base(pageComponent)
        {
            ClipToComponentBounds = false;
            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            var shiftIndicatorLightParams = ComponentParams.Lights.ToList();
            var lightStyle = ComponentParams.LightStyle;

            _bUseShiftIndicatorLEDBitFlags = false;

            // Here game colours take precedence even when the parameters define lights.
            if (_gameInterfaceLEDColors != null && _gameInterfaceLEDColors.Count > 0)
            {
                shiftIndicatorLightParams = _gameInterfaceLEDColors.Select(e => new ShiftIndicatorLightParams
                {
                    Color = e.Color,
                    RPMOffset = 0,
                    CanBeep = e.CanBeep
                }).ToList();

                _bUseShiftIndicatorLEDBitFlags = true;
            }

            if (shiftIndicatorLightParams.Count == 0)
            {
                // Default count is the rounded ratio of the longer side to the shorter, so a 400
                // by 40 component gets 10 lights and a square one gets 1; zero is raised to 1.
                var count = Width >= Height ? (int)Math.Round((double)(Width / Height)) : (int)Math.Round((double)(Height / Width));

                if (count <= 0)
                    count = 1;

                for (var i = 0; i < count; i++)
                {
                    // Inserting at the front reverses generation order: for 10 lights the list
                    // starts with i = 9 (green, offset -2200) and ends with i = 0 (red, offset
                    // -400, beeps). Lights therefore fill toward the red end as RPM rises. Indices
                    // 0-1 are red and beep, 2-3 orange, 4-5 yellow, and the rest green, each 200
                    // RPM lower than the one before.
                    shiftIndicatorLightParams.Insert(0, new ShiftIndicatorLightParams()
                    {
                        Color = i <= 1 ? SKColors.Red : i <= 3 ? SKColors.Orange : i <= 5 ? SKColors.Yellow : SKColors.Green,
                        RPMOffset = -400 - (i * 200),
                        CanBeep = i <= 1
                    });
                }
            }

            _background = new BackgroundEntity(0, 0, Width, Height, Scale, ComponentParams.BackgroundColor, ComponentParams.BorderColor, ComponentParams.BorderWidth, ShapeType.Rectangle, 0, 0);

            _lights.Clear();

            // At least 1 here because of the default set; a float so the size divisions keep
            // fractions.
            float lightCount = shiftIndicatorLightParams.Count;

            // Used as the outer margin on every side and as the gap between lights in the size
            // estimate.
            var spacing = 2;

            //Horizontal layout
            if (Width >= Height)
            {
                // Subtracts both outer margins and n+1 gaps; for 400 wide with 10 lights this
                // gives (400 - 4 - 22) / 10 = 37.4, with height 40 - 4 = 36.
                float lightWidth = (Width - (spacing * 2) - (spacing * (lightCount + 1))) / lightCount;
                float lightHeight = Height - (spacing * 2);

                // Circles must be round, so both sides shrink to the smaller one, 36 in that
                // example.
                if (lightStyle == ShiftIndicatorLightStyle.LEDCircle)
                {
                    lightWidth = Math.Min(lightWidth, lightHeight);
                    lightHeight = lightWidth;
                }

                // For circles, the first light sits at the left margin and the last sits flush
                // with the right margin: 400 - 4 - 36 = 360 split over 9 steps gives 40, putting
                // the last circle at 362 to 398. A single circle gets step 0. Other styles step
                // the full inner width divided by the count, 39.6 here.
                var canvasWidth = Width - (2 * spacing) - (lightStyle == ShiftIndicatorLightStyle.LEDCircle ? lightWidth : 0);
                var availableSpacingPerLight = lightStyle == ShiftIndicatorLightStyle.LEDCircle ? (lightCount <= 1 ? 0 : (canvasWidth) / (lightCount - 1)) : (canvasWidth) / lightCount;

                float x = spacing;
                float y = spacing;

                foreach (var light in shiftIndicatorLightParams)
                {
                    _lights.Add(new LightInfo(new LightEntity(x, y, lightWidth, lightHeight, lightStyle, light.Color), light.RPMOffset, light.CanBeep));

                    x += availableSpacingPerLight;
                }
            }
            //Vertical layout
            else
            {
                // Mirrors the horizontal layout with width and height swapped, advancing y instead
                // of x.
                float lightWidth = Width - (spacing * 2);
                float lightHeight = (Height - (spacing * 2) - (spacing * (lightCount + 1))) / lightCount;

                if (lightStyle == ShiftIndicatorLightStyle.LEDCircle)
                {
                    lightWidth = Math.Min(lightWidth, lightHeight);
                    lightHeight = lightWidth;
                }

                var canvasHeight = Height - (2 * spacing) - (lightStyle == ShiftIndicatorLightStyle.LEDCircle ? lightHeight : 0);
                var availableSpacingPerLight = lightStyle == ShiftIndicatorLightStyle.LEDCircle ? (lightCount <= 1 ? 0 : (canvasHeight) / (lightCount - 1)) : (canvasHeight) / lightCount;

                float x = spacing;
                float y = spacing;

                foreach (var light in shiftIndicatorLightParams)
                {
                    _lights.Add(new LightInfo(new LightEntity(x, y, lightWidth, lightHeight, lightStyle, light.Color), light.RPMOffset, light.CanBeep));

                    y += availableSpacingPerLight;
                }
            }

            // Background is the first element, followed by every light in layout order.
            Elements = new List<ILayoutEntity> { _background };
            Elements.AddRange(_lights.Select(e => e.Light));
        }

        public void Reset()
        {
        }

        public void Update(Telemetry telemetry)
        {
            if (telemetry == null)
                return;

            // Detect game interface changes to trigger auto-resolve.
            if (!_lastGameInterface.HasValue || !_lastGameInterface.HasValue || telemetry.GameInterface != _lastGameInterface.Value)
            {
                _lastGameInterface = telemetry.GameInterface;
                _lastGameCapabilities = telemetry.GameCapabilities;
                ResolveAutomaticLEDShiftLights(telemetry.GameInterface, telemetry.GameCapabilities);
            }

            if (_lights == null)
                return;

            // Recomputed every frame: true if any lit light has CanBeep.
            BeepTriggered = false;

            if (_bUseShiftIndicatorLEDBitFlags)
            {
                // Bit i of the LED bit state drives light i, for up to 32 lights.
                for (int i = 0; i < Math.Min(32, _lights.Count); i++)
                {
                    bool on = (telemetry.Car.ShiftIndicatorLEDBitState & (1 << i)) > 0;
                    _lights[i].Light.LightOn = on;

                    if (_lights[i].Light.LightOn && _lights[i].CanBeep)
                        BeepTriggered = true;
                }
            }
            else
            {
                // Falls back to MaxRPM when no redline is reported.
                var shiftIndicatorRPM = telemetry.Car.RedlineRPM > 0 ? telemetry.Car.RedlineRPM : telemetry.Car.MaxRPM;

                for (int i = 0; i < _lights.Count; i++)
                {
                    // Zero RPM or a zero limit turns every light off. Otherwise each light
                    // switches independently once RPM reaches the limit plus its offset; for
                    // example, redline 8000 with offset -400 lights at 7600.
                    if (telemetry.Car.RPM == 0 || shiftIndicatorRPM == 0)
                        _lights[i].Light.LightOn = false;
                    else
                        _lights[i].Light.LightOn = telemetry.Car.RPM >= shiftIndicatorRPM + _lights[i].RPMOffset;

                    if (_lights[i].Light.LightOn && _lights[i].CanBeep)
                        BeepTriggered = true;
                }
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
                return;

            Render(canvas, X, Y);
        }

        /// <summary>
        /// Resolves automatic LED colours from the active game interface and applies them
        /// to the component layout if the interface set HAS_AUTO_LED_SHIFT_LIGHTS.
        /// </summary>
        private void ResolveAutomaticLEDShiftLights(GameInterfaces gameInterface, GameCapabilities gameCapabilities)
        {
            try
            {
                var gameLights = InterfaceReaderBase.GetShiftIndicatorLEDColours(gameInterface);

                // Without game colours or the capability, the game list is cleared and the layout
                // is rebuilt only if it had been in use, which restores the configured or default
                // lights.
                if (gameLights == null || !gameCapabilities.HasFlag(GameCapabilities.HAS_AUTO_LED_SHIFT_LIGHTS))
                {
                    var bChanged = _gameInterfaceLEDColors != null;
                    _gameInterfaceLEDColors = null;
                    if (bChanged) CreateComponentLayout();
                    return;
                }

                // Item1 of each game entry supplies the colour, copied into an SKColor with its
                // alpha, and Beep supplies the beep flag.
                _gameInterfaceLEDColors = gameLights.Select(e => (
                    Color: new SKColor(e.Item1.R, e.Item1.G, e.Item1.B, e.Item1.A),
                    CanBeep: e.Beep)).ToList();

                CreateComponentLayout();
            }
            catch (Exception)
            {
                // Any failure leaves the component without game colours.
                _gameInterfaceLEDColors = null;
            }
        }

        /// <summary>
        /// Pairs a light entity with the RPM offset and beep flag it was built from, so Update can
        /// test thresholds without going back to the parameters.
        /// </summary>
        private class LightInfo
        {
            public LightEntity Light { get; set; }
            public int RPMOffset { get; set; }
            public bool CanBeep { get; set; }

            public LightInfo(LightEntity light, int rpmOffset, bool canBeep)
            {
                Light = light;
                RPMOffset = rpmOffset;
                CanBeep = canBeep;
            }
        }
    }
}
