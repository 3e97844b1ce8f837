/*
 * Draws a square analog tachometer through a single AnalogTachoEntity built at construction. It
 * also reports a shift-beep flag to the rest of the program. Each Update passes RPM, maximum RPM,
 * gear text and the speed as text in the selected unit to the entity. BeepTriggered is then copied
 * from the entity's red LED state, so it reflects the most recent Update or is false after Reset.
 * Without car data, and on Reset, the dial shows 0 of 7000 RPM with blank gear and speed text.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TelemetryEngine.Extensions;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
using TelemetryEngine.Telemetry;

namespace TelemetryRendering.Components.RPMIndicator
{
    public class AnalogTacho : ComponentBase<AnalogTachoParams>, IComponent, IShiftBeepStateProvider, IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Created by CreateComponentLayout; Update and Reset write into it, and BeepTriggered is
        /// read from its IlluminateRedLED.
        /// </summary>
        private AnalogTachoEntity _tacho;
        private bool disposedValue;
        #endregion

        #region Constructors
        public AnalogTacho(PageComponent pageComponent) : base(pageComponent)
        {
            CreateComponentLayout();
        }
        #endregion

        #region Constant Properties
        protected override int DefaultWidth { get => 512; }
        protected override int DefaultHeight { get => 512; }
        protected override bool LockAspect { get => true; }
        public string Editor_ComponentName { get { return Strings.PageComponentTypes_AnalogTacho; } }
        #endregion

        #region Restricted Properties
        /// <summary>
        /// The editor can size the component between 64 and 1024 on each side.
        /// </summary>
        public override SKSize? Editor_MinSize => new SKSize(64, 64);
        public override SKSize? Editor_MaxSize => new SKSize(1024, 1024);

        // Used for beeping when shifting
        public bool BeepTriggered { get; private set; } = false;
        #endregion

        #region Life Cycle Implementations
        /// <summary>
        /// Guarded by disposedValue so a second call does nothing; the entity is released only when
        /// disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_tacho != null)
                        _tacho?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Finalization is skipped once cleanup has run.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Base Overrides
        protected override void CreateComponentLayout()
        {
            float fEdgeDistance = 24;

            // Squares the component by growing the shorter side to the longer before the entity
            // reads Width and Height, so 200 by 512 becomes 512 by 512.
            if (Width != Height)
                SetBase_Size(Math.Max(Width, Height), Math.Max(Width, Height));

            // Positioned at 0,0 inside the component with a 24 unit edge distance; the component's
            // X and Y are applied at render time.
            _tacho = new AnalogTachoEntity(0, 0, Width, Height, fEdgeDistance, AlignmentMethods.Center, ComponentParams);
            // Same idle state that Reset and the no-car branch use: 0 of 7000 RPM with empty gear
            // and speed text.
            _tacho.Update(0, 7000, "", "");

            Elements = new List<ILayoutEntity>() { _tacho };
        }
        #endregion

        #region IComponent Implementations
        public void Reset()
        {
            // Clearing the flag here matters because until the next Update nothing else sets it.
            _tacho.Update(0, 7000, "", "");
            // Reset Beep triggered
            BeepTriggered = false;
        }
        /// <summary>
        /// Updates the RPM indicator.
        /// </summary>
        /// <param name="telemetry"></param>
        public void Update(Telemetry telemetry)
        {
            if (telemetry?.Car != null)
            {
                // Speed goes in as the converted value's ToString, so it is not truncated to an
                // integer here as it is in the speedometer. After this call, in either branch,
                // BeepTriggered takes the LED state the entity has just computed.
                _tacho.Update(telemetry.Car.RPM,
                                telemetry.Car.MaxRPM,
                                telemetry.Car.Gear.ToGearString(),
                                ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? telemetry.Car.SpeedKPH.ToMPH().ToString() : telemetry.Car.SpeedKPH.ToKPH().ToString());
            }
            else
                _tacho.Update(0, 7000, "", "");

            // Set Beep triggered
            BeepTriggered = _tacho.IlluminateRedLED;
        }
        /// <summary>
        /// Renders the rendering surface
        /// </summary>
        /// <param name="canvas"></param>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // Hidden components skip drawing only; Update still runs and can set BeepTriggered.
            if (IsHidden) return;

            Render(canvas, X, Y);
        }
        #endregion
    }
}
