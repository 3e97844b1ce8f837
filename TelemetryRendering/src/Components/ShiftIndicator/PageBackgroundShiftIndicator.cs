/*
 * Tints a component-sized rectangle with the colour of the one shift light that is currently
 * triggered, and reports whether that light asks for a beep. The light list comes from the
 * component parameters. When Update sees a game interface whose capabilities include automatic LED
 * shift lights, it can come from the game's own LED colours instead. CreateComponentLayout
 * rebuilds the list and the background entity whenever that source changes. Update picks the
 * colour either from the car's LED bit state or by comparing RPM with the redline plus each
 * light's offset, then writes it into the background that Render draws.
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
    public class PageBackgroundShiftIndicator : ComponentBase<PageBackgroundShiftIndicatorParams>, IComponent, IShiftBeepStateProvider
    {
        //--- Cached state ----------------------------------------------
        private GameInterfaces? _lastGameInterface;
        private GameCapabilities _lastGameCapabilities;

        /// <summary>
        /// LED colours as resolved from the active game interface (populated by ResolveAutomaticLEDShiftLights).
        /// </summary>
        private List<(SKColor Color, bool CanBeep)> _gameInterfaceLEDColors;
        /// <summary>
        /// True when _lights came from the game, so Update reads bit i of the LED bit state for
        /// light i instead of testing RPM thresholds.
        /// </summary>
        private bool _bUseShiftIndicatorLEDBitFlags;

        private List<ShiftIndicatorLightParams> _lights;
        private BackgroundEntity _background;

        protected override int DefaultWidth { get { return 128; } }
        protected override int DefaultHeight { get { return 32; } }
        protected override bool LockAspect { get { return false; } }
        /// <summary>
        /// Min and max editor sizes are equal, so the editor holds this component at 128 by 32.
        /// </summary>
        public override SKSize? Editor_MinSize { get; } = new SKSize(128, 32);
        public override SKSize? Editor_MaxSize { get; } = new SKSize(128, 32);
        public string Editor_ComponentName { get { return Strings.PageComponentTypes_PageBackgroundShiftIndicator; } }
        public bool BeepTriggered { get; private set; }

        public PageBackgroundShiftIndicator(PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            _lights = ComponentParams.Lights.ToList();

            // Game colours replace the configured lights only when at least one light is
            // configured; with an empty list nothing is ever picked and the background stays
            // transparent.
            if (_lights.Count > 0)
            {
                _bUseShiftIndicatorLEDBitFlags = false;

                if (_gameInterfaceLEDColors != null && _gameInterfaceLEDColors.Count > 0)
                {
                    _lights = _gameInterfaceLEDColors.Select(e => new ShiftIndicatorLightParams
                    {
                        Color = e.Color,
                        RPMOffset = 0,
                        CanBeep = e.CanBeep
                    }).ToList();

                    _bUseShiftIndicatorLEDBitFlags = true;
                }
            }

            // Sorting by descending offset puts the highest threshold first, so the RPM loop in
            // Update can stop at the first match. Example: redline 8000 with offsets -200 and
            // -600; at 7700 RPM the -200 light (7800) fails and the -600 light (7400) is chosen.
            // Game colours all have offset 0, and LINQ's stable sort keeps their order for the bit
            // mapping.
            _lights = _lights.OrderByDescending(e => e.RPMOffset).ToList();

            // Transparent fill and no border until Update sets the fill colour.
            _background = new BackgroundEntity(0, 0, Width, Height, Scale, SKColors.Transparent, SKColors.Transparent, 0, ShapeType.Rectangle, 0, 0);

            Elements = new List<ILayoutEntity> { _background };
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

            // Cleared each frame so a beep is reported only while a beeping light is the chosen
            // one.
            BeepTriggered = false;

            var innerColor = SKColors.Transparent;

            if (_bUseShiftIndicatorLEDBitFlags)
            {
                // Bit i maps to light i, capped at 32 bits; the loop does not stop at a match, so
                // the highest set bit with a light decides both the colour and the beep flag.
                for (var i = 0; i < Math.Min(32, _lights.Count); i++)
                {
                    if ((telemetry.Car.ShiftIndicatorLEDBitState & (1 << i)) > 0)
                    {
                        innerColor = _lights[i].Color;
                        BeepTriggered = _lights[i].CanBeep;
                    }
                }
            }
            else
            {
                // Falls back to MaxRPM when no redline is reported; if both are zero the loop does
                // not run and the background stays transparent.
                var shiftIndicatorRPM = telemetry.Car.RedlineRPM > 0 ? telemetry.Car.RedlineRPM : telemetry.Car.MaxRPM;

                for (var i = 0; shiftIndicatorRPM > 0 && i < _lights.Count; i++)
                {
                    if (telemetry.Car.RPM >= shiftIndicatorRPM + _lights[i].RPMOffset)
                    {
                        innerColor = _lights[i].Color;
                        BeepTriggered = _lights[i].CanBeep;
                        break;
                    }
                }
            }

            if (_background != null)
            {
                _background.BackgroundColor = innerColor;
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
                // is rebuilt only if it had been in use, which brings the configured lights back.
                if (gameLights == null || !gameCapabilities.HasFlag(GameCapabilities.HAS_AUTO_LED_SHIFT_LIGHTS))
                {
                    var bChanged = _gameInterfaceLEDColors != null;
                    _gameInterfaceLEDColors = null;
                    if (bChanged) CreateComponentLayout();
                    return;
                }

                // The lit colour of each game LED is copied with its alpha, paired with that LED's
                // beep flag.
                _gameInterfaceLEDColors = gameLights.Select(e =>
                {
                    // The lit LED's colour is used as the tint.
                    var c = new SKColor(e.On.R, e.On.G, e.On.B, e.On.A);
                    return (Color: c, CanBeep: e.Beep);
                }).ToList();

                CreateComponentLayout();
            }
            catch (Exception)
            {
                // Any failure leaves the component without game colours.
                _gameInterfaceLEDColors = null;
            }
        }
    }
}
