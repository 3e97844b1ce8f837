/*
 * Draws an RPM bar as either a curved or a straight bar entity, chosen from IndicatorType when the
 * layout is created. The chosen shape also sets the default size this component reports, since
 * DefaultWidth, DefaultHeight and LockAspect read fields that CreateComponentLayout assigns.
 * Before that, the field initializers give 512 by 256. Each Update copies the car's maximum and
 * current RPM into the bar's MaxSpeed and Value. Without car data it falls back to 0 of 7000.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
using TelemetryEngine.Telemetry;

namespace TelemetryRendering.Components.RPMIndicator
{
    public class RPMIndicator : ComponentBase<RPMIndicatorParams>, IComponent, IDisposable
    {
        #region Member Variables
        private bool _bLockAspect = false;
        /// <summary>
        /// Declared as the interface so either bar shape can be held; disposal checks for
        /// IDisposable at runtime.
        /// </summary>
        private IRPMBarEntity _rpmBar;
        private int _defaultWidth = 512, _defaultHeight = 256;
        private bool disposedValue;
        #endregion

        #region Constructors
        public RPMIndicator(PageComponent pageComponent) : base(pageComponent)
        {
            CreateComponentLayout();
        }
        #endregion

        #region Constant Properties
        protected override int DefaultWidth { get => _defaultWidth; }
        protected override int DefaultHeight { get => _defaultHeight; }
        protected override bool LockAspect { get => _bLockAspect; }
        public string Editor_ComponentName { get { return Strings.PageComponentTypes_RPMIndicator; } }
        #endregion

        #region Restricted Properties
        public override System.Nullable<SkiaSharp.SKSize> Editor_MinSize => new SkiaSharp.SKSize(64, 16);
        /// <summary>
        /// Nothing in this class assigns this getter-only property, so it returns null.
        /// </summary>
        public override System.Nullable<SkiaSharp.SKSize> Editor_MaxSize { get; }
        #endregion

        #region Life Cycle Implementations
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The bar is disposed only if the chosen entity type implements IDisposable.
                    if (_rpmBar is IDisposable)
                        ((IDisposable)_rpmBar)?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Base Overrides
        protected override void CreateComponentLayout()
        {
            // Curved bars default to 512 by 256 and straight bars to 512 by 64; aspect stays
            // unlocked in both cases.
            if (ComponentParams.IndicatorType == RPMIndicatorType.Curved)
            {
                _bLockAspect = false;
                _defaultWidth = 512;
                _defaultHeight = 256;
                _rpmBar = new RPMCurvedBarEntity(0, 0, Width, Height, AlignmentMethods.Center, -1, 1);
            }
            else
            {
                _bLockAspect = false;
                _defaultWidth = 512;
                _defaultHeight = 64;
                _rpmBar = new RPMBarEntity(0, 0, Width, Height, AlignmentMethods.Center, -1, 1);
            }

            // An optional configured colour overrides the entity's own colour; when none is
            // configured, the entity's colour is left as it is.
            if (ComponentParams.BarColor != null)
                _rpmBar.BarColor = (SkiaSharp.SKColor)ComponentParams.BarColor;

            // MaxSpeed holds the RPM scale, 7000 until the first Update with car data.
            _rpmBar.MaxSpeed = 7000;
            _rpmBar.Value = 0;

            Elements = new List<ILayoutEntity>() { _rpmBar };
        }
        #endregion

        #region IComponent Implementations
        public void Reset()
        {
            // Only the value is cleared; MaxSpeed keeps the last MaxRPM, so after a car reported
            // 8500 the bar shows 0 of 8500, not 0 of 7000.
            _rpmBar.Value = 0;
        }
        /// <summary>
        /// Updates the RPM indicator.
        /// </summary>
        /// <param name="telemetry"></param>
        public void Update(Telemetry telemetry)
        {
            if (telemetry?.Car != null)
            {
                // Update RPM Bar
                _rpmBar.MaxSpeed = (int)telemetry.Car.MaxRPM;
                // Both RPM figures are cast to int, dropping any fraction.
                _rpmBar.Value = (int)telemetry.Car.RPM;
            }
            else
            {
                // Reset RPM Bar
                _rpmBar.MaxSpeed = 7000;
                // Without car data the bar returns to the 0 of 7000 state set in
                // CreateComponentLayout.
                _rpmBar.Value = 0;
            }
        }

        /// <summary>
        /// Renders the rendering surface
        /// </summary>
        /// <param name="canvas"></param>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // Hidden bars are not drawn; otherwise the base overload draws at the component's X
            // and Y.
            if (IsHidden) return;
            Render(canvas, X, Y);
        }
        #endregion
    }
}
