/*
 * Draws a square analog speedometer component through a single AnalogSpeedoEntity that is built
 * when the component is constructed. On each Update the car's speed is converted to the selected
 * speed unit and truncated to a whole number, then passed with the gear text and RPM values to the
 * entity. Reset, and any Update without car data, put the dial back to zero speed, a blank gear
 * and a 0 of 7000 RPM scale. The dial's top value is recomputed on every call from the configured
 * maximum, in the same unit as the speed.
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
    public class AnalogSpeedo : ComponentBase<AnalogSpeedoParams>, IComponent, IDisposable
    {
        #region Member Variables
        /// <summary>
        /// The only layout entity of this component; CreateComponentLayout assigns a new one each
        /// time it runs, and every Update and Reset writes into it.
        /// </summary>
        private AnalogSpeedoEntity _speedo;
        private bool disposedValue;
        #endregion

        #region Constructors
        public AnalogSpeedo(PageComponent pageComponent) : base(pageComponent)
        {
            CreateComponentLayout();
        }
        #endregion

        #region Constant Properties
        /// <summary>
        /// The 512 by 512 default together with LockAspect matches the square shape that
        /// CreateComponentLayout enforces.
        /// </summary>
        protected override int DefaultWidth { get => 512; }
        protected override int DefaultHeight { get => 512; }
        protected override bool LockAspect { get => true; }
        public string Editor_ComponentName { get { return Strings.PageComponentTypes_AnalogSpeedo; } }
        #endregion

        #region Restricted Properties
        public override SKSize? Editor_MinSize => new SKSize(64, 64);
        public override SKSize? Editor_MaxSize => new SKSize(1024, 1024);

        /// <summary>
        /// Takes the configured maximum, or 320 when none is available, converts it to MPH for
        /// imperial units with the fraction truncated by the int cast, then rounds up to a multiple
        /// of 10. For example, 198 becomes 198 + (10 - 8) = 200, while 200 stays 200.
        /// </summary>
        private int MaxDisplaySpeed
        {
            get
            {
                int iMaxDisplaySpeed = ComponentParams?.MaxSpeedKPH ?? 320;

                if (ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial)
                    iMaxDisplaySpeed = (int)iMaxDisplaySpeed.ToMPH();

                // Round max up to the next multiple of 10
                if (iMaxDisplaySpeed % 10 != 0)
                    iMaxDisplaySpeed += (10 - (iMaxDisplaySpeed % 10));

                return iMaxDisplaySpeed;
            }
        }
        #endregion

        #region Life Cycle Implementations
        /// <summary>
        /// The disposedValue flag makes repeated calls do nothing, and the entity is released only
        /// on the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_speedo != null)
                        _speedo?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Finalization is suppressed because cleanup has already run.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Base Overrides
        protected override void CreateComponentLayout()
        {
            float fEdgeDistance = 24;

            // Squares the component by growing the shorter side to the longer one before the
            // entity is built from Width and Height, so 300 by 200 becomes 300 by 300.
            if (Width != Height)
                SetBase_Size(Math.Max(Width, Height), Math.Max(Width, Height));

            // The entity sits at 0,0 inside the component with a 24 unit edge distance; the
            // component's own X and Y are applied when Render runs.
            _speedo = new AnalogSpeedoEntity(0, 0, Width, Height, fEdgeDistance, AlignmentMethods.Center, ComponentParams);
            // Starting state is the same as in Reset and the no-telemetry branch of Update: zero
            // speed, blank gear, 0 RPM of 7000.
            _speedo.Update(0, MaxDisplaySpeed, "", 0, 7000);

            Elements = new List<ILayoutEntity>() { _speedo };
        }
        #endregion

        #region IComponent Implementations
        public void Reset()
        {
            _speedo.Update(0, MaxDisplaySpeed, "", 0, 7000);
        }
        /// <summary>
        /// Updates the speedometer.
        /// </summary>
        /// <param name="telemetry"></param>
        public void Update(Telemetry telemetry)
        {
            if (telemetry?.Car != null)
            {
                // The speed is cast to int before it becomes decimal, so fractions are dropped and
                // 99.9 shows as 99.
                _speedo.Update((decimal)(ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial ? (int)telemetry.Car.SpeedKPH.ToMPH() : (int)telemetry.Car.SpeedKPH),
                                MaxDisplaySpeed,
                                telemetry.Car.Gear.ToGearString(),
                                telemetry.Car.RPM,
                                telemetry.Car.MaxRPM);
            }
            else
                _speedo.Update(0, MaxDisplaySpeed, "", 0, 7000);
        }

        /// <summary>
        /// Renders the rendering surface
        /// </summary>
        /// <param name="canvas"></param>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // A hidden component draws nothing, but Update still keeps its entity current.
            if (IsHidden) return;
            Render(canvas, X, Y);
        }
        #endregion
    }
}
