/*
 * Hosts a Skia-drawn layout inside a content page and feeds it touch input. Initialise attaches
 * one shared touch effect to the container grid, subscribes to the view's paint and size events,
 * builds a RenderLayoutHelper sized from the view and the scaled canvas, and builds a renderer on
 * top of that helper. CanvasScale and DisplayScale are shared fields: the effective canvas size,
 * the paint handler and every resize call read them, and a page-load event from the helper
 * recomputes them from the real design size. Touches pass through press, move and release handlers
 * that use a 16-unit threshold to tell drags from taps. Drags go to the helper's drag methods;
 * taps go to HandleClick and, if it does not handle them, to OnCanvasClicked. Touch and paint
 * events only reach the page after Initialise, because that is where the effect and the handlers
 * are attached.
 */
using System;
using System.ComponentModel;
using LanteTor.Touch;
using Xamarin.Forms;
using LanteTor.Shared.Enums;
using Xamarin.Essentials;
using TelemetryRendering.Layouts;
using SkiaSharp;
using TelemetryRendering;
using LanteTor.Helpers;

namespace LanteTor
{
    // =========================================================================
    // RenderCompatiblePageBase
    // ------------------------
    // Base page for content pages that host the Skia-based layout renderer.
    // Responsible for:
    //   1.  Resolving the canvas scale via UpdateCanvasAndDisplayScale.
    //   2.  Wiring the view's PaintSurface / SizeChanged events to the
    //       RenderLayoutHelper + RenderLayoutSkiaCanvasRenderer.
    //   3.  Routing platform touch events through the renderer's hit-testing.
    // =========================================================================
    [DesignTimeVisible(false)]
    public class RenderCompatiblePageBase: ContentPage
    {
        // =====================================================================
        // Initialise
        // ----------
        // Wire up the renderer for the supplied container/view pair.  Detaches
        // and re-attaches event handlers when called repeatedly so in-place
        // template swaps don't leak.
        // =====================================================================
        public void Initialise(Grid container, ICustomSkiaView view, ShiftAlertOptions shiftAlertOption)
        {
            // Detach the touch effect from the previous container.
            if (_container != null)
            {
                // The same TouchEffect instance is taken off the old container before it is added
                // to the new one, so it stays on the current container only.
                _container.Effects.Remove(_touchEffect);
            }

            _container = container;
            _container.Effects.Add(_touchEffect);
            // Without unsubscribing, the previous view would still call into this page and repaint
            // or resize the renderer that now belongs to the new view.
            if (_view != null)
            {
                _view.PaintSurface -= _view_PaintSurface;
                _view.SizeChanged -= _view_SizeChanged;
            }

            _view = view;
            _view.PaintSurface += _view_PaintSurface;
            _view.SizeChanged += _view_SizeChanged;
            // The view's own size is passed as the design size, so both ratios are 1 and
            // CanvasScale becomes 1 plus CanvasScaleZoomOffset until a page load reports the real
            // design size; with an offset of 0.5, a 400x600 view gives an effective canvas of
            // 600x900.
            UpdateCanvasAndDisplayScale((int)_view.Width, (int)_view.Height);

            // The old helper's handlers are removed before it is replaced, so its page-load,
            // orientation and item events no longer reach this page.
            if (_helper != null)
            {
                _helper.OnPageLoad -= RenderLayoutHelper_OnPageLoad;
                _helper.OnOrientationChanged -= OnOrientationChanged;
                _helper.OnLayoutItemsChanged -= OnLayoutItemsChanged;
            }

            // EffectiveGLViewWidth and EffectiveGLViewHeight read CanvasScale, so this
            // construction has to follow the scale update above. Desktop maps to PC, Phone and
            // Watch map to Phone, and Tablet or any other idiom maps to Tablet.
            _helper = new RenderLayoutHelper(
                (int)_view.Width,
                (int)_view.Height,
                EffectiveGLViewWidth,
                EffectiveGLViewHeight,
                CanvasScale,
                DeviceInfo.Idiom == DeviceIdiom.Desktop ? TelemetryRendering.Layouts.DeviceType.PC :
                    DeviceInfo.Idiom == DeviceIdiom.Phone ? TelemetryRendering.Layouts.DeviceType.Phone :
                    DeviceInfo.Idiom == DeviceIdiom.Tablet ? TelemetryRendering.Layouts.DeviceType.Tablet :
                    DeviceInfo.Idiom == DeviceIdiom.Watch ? TelemetryRendering.Layouts.DeviceType.Phone : TelemetryRendering.Layouts.DeviceType.Tablet);

            _helper.OnPageLoad += RenderLayoutHelper_OnPageLoad;
            _helper.OnAudioPlaybackRequired += RenderLayoutHelper_OnAudioPlaybackRequired;
            _helper.OnOrientationChanged += OnOrientationChanged;
            _helper.OnLayoutItemsChanged += OnLayoutItemsChanged;
            // The first flag is on for All or BackgroundOnly, the second for All or BeepOnly.
            _helper.SetOptions(shiftAlertOption == ShiftAlertOptions.All
                                || shiftAlertOption == ShiftAlertOptions.BackgroundOnly,
                shiftAlertOption == ShiftAlertOptions.All
                                || shiftAlertOption == ShiftAlertOptions.BeepOnly);

            // The previous renderer is disposed before a new one is built for the new helper.
            if (_renderer != null)
            {
                _renderer.Dispose();
            }

            // The renderer gets the same effective canvas size as the helper; later size changes
            // and page loads resize it through Resize.
            _renderer = new RenderLayoutSkiaCanvasRenderer(
                _helper,
                EffectiveGLViewWidth,
                EffectiveGLViewHeight);
        }

        /// <summary>
        /// Item changes only mark the view as dirty; the drawing itself happens in
        /// _view_PaintSurface.
        /// </summary>
        private void OnLayoutItemsChanged(object sender, EventArgs e)
        {
            _view.InvalidateSurface();
        }

        private void RenderLayoutHelper_OnAudioPlaybackRequired(object sender, EventArgs e)
        {
			App.Audio?.Play(AudioHelper.Sound.Beep);
        }

        /// <summary>
        /// Derived pages can override this; the base version only asks for a repaint.
        /// </summary>
        protected virtual void OnOrientationChanged(object sender, EventArgs e)
        {
            _view.InvalidateSurface();
        }

        // =====================================================================
        // UpdateCanvasAndDisplayScale
        // ---------------------------
        //   CanvasScale  = max(designWidth / viewWidth, designHeight / viewHeight)
        //                  plus CanvasScaleZoomOffset.
        //   DisplayScale = displayDensity / CanvasScale
        //                  used as the canvas scale in PaintSurface.
        // =====================================================================
        private void UpdateCanvasAndDisplayScale(int designWidth, int designHeight)
        {
            DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;
            float density = (float)displayInfo.Density;

            // The larger ratio wins so the design fits in both directions: with a 1920x1080 design
            // on a 960x720 view, wScale is 2 and hScale is 1.5, so CanvasScale is 2; with density
            // 3, DisplayScale becomes 1.5.
            float wScale = designWidth / (float)_view.Width;
            float hScale = designHeight / (float)_view.Height;
            CanvasScale = System.Math.Max(wScale, hScale) + CanvasScaleZoomOffset;

            DisplayScale = density / CanvasScale;
        }

        /// <summary>
        /// The effective size is the view size in design units, for example 960 * 2 = 1920 wide.
        /// </summary>
        private int EffectiveGLViewWidth => (int)(_view.Width * CanvasScale);
        private int EffectiveGLViewHeight => (int)(_view.Height * CanvasScale);

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void _view_PaintSurface(object sender, SKSurface surface)
        {
            // Scaling by DisplayScale maps design units to device pixels: 1920 design units * 1.5
            // = 2880 pixels, which equals 960 view units * density 3.
            _renderer.PaintSurface(surface.Canvas, DisplayScale);
        }

        private void _view_SizeChanged(object sender, EventArgs e)
        {
            // SizeChanged is subscribed in Initialise before the renderer is built, so the handler
            // returns early while there is no renderer.
            if (_renderer == null)
            {
                return;
            }

            _renderer.Resize((int)_view.Width, (int)_view.Height, EffectiveGLViewWidth, EffectiveGLViewHeight, CanvasScale);
        }

        private void RenderLayoutHelper_OnPageLoad(object sender, OnPageLoadedEventArgs e)
        {
            // The loaded page supplies the real design size, so both scales are recomputed first
            // and the renderer is then resized to the new effective canvas.
            UpdateCanvasAndDisplayScale(e.DesignWidth, e.DesignHeight);
            _renderer.Resize((int)_view.Width, (int)_view.Height, EffectiveGLViewWidth, EffectiveGLViewHeight, CanvasScale);
        }

        private void HandleMouseDown(object sender, TouchActionEventArgs e)
        {
            // The press point is the origin for every drag delta and for the tap-distance check at
            // release.
            _lastMouseDownX = (int)e.Location.X;
            _lastMouseDownY = (int)e.Location.Y;
            _bMouseDown = true;
            _bDragging = false;
        }

        private void HandleMouseMove(object sender, TouchActionEventArgs e)
        {
            // Moves with no press before them are ignored.
            if (!_bMouseDown)
            {
                return;
            }

            // A move that reports no contact is treated as a release, so the drag still finishes
            // or the tap is still handled.
            if (!e.IsInContact)
            {
                HandleMouseUp(sender, e);
                return;
            }

            // Deltas are always measured from the press point, not from the previous move.
            int xDifference = (int)e.Location.X - _lastMouseDownX;
            int yDifference = (int)e.Location.Y - _lastMouseDownY;

            if (!_bDragging)
            {
                // A drag starts only when either axis moves 16 or more: a move of (10, 12) is
                // ignored, while (16, 0) starts a drag.
                const int minDist = 16;

                if (System.Math.Abs(xDifference) < minDist &&
                    System.Math.Abs(yDifference) < minDist)
                {
                    return;
                }

                // When the press landed on the editor bar, a single click is delivered at the
                // press point before dragging begins.
                if (_helper.IsEditorBarClicked(_lastMouseDownX, _lastMouseDownY))
                {
                    _helper.HandleClick(_lastMouseDownX, _lastMouseDownY, false);
                }

                _bDragging = true;
            }

            // The helper gets the press origin and the total delta on every move, and the surface
            // is repainted only when the helper reports a change.
            bool bNeedsRenderUpdate = _helper.HandleDragging(_lastMouseDownX, _lastMouseDownY, xDifference, yDifference);
            if (bNeedsRenderUpdate)
            {
                _view.InvalidateSurface();
            }
        }

        private void HandleMouseUp(object sender, TouchActionEventArgs e)
        {
            // The deltas are taken before the state is reset, because a finished drag needs its
            // final offset.
            int xDifference = (int)e.Location.X - _lastMouseDownX;
            int yDifference = (int)e.Location.Y - _lastMouseDownY;

            _bMouseDown = false;
            // A drag ends here with its final offset and produces no click.
            if (_bDragging)
            {
                _helper.HandleDraggingFinished(xDifference, yDifference);
                _bDragging = false;
                return;
            }

            if (_helper == null || _view == null)
            {
                return;
            }

            bool bDoubleClick = false;

            // A pending double-click flag is used by this release and then cleared.
            if (_bTriggerDblClick)
            {
                _bTriggerDblClick = false;
                bDoubleClick = true;
            }

            // A release more than 16 units from the press on either axis, with no drag, produces
            // no click; a release 20 units away is dropped.
            const int minDist = 16;
            if (System.Math.Abs(xDifference) > minDist || System.Math.Abs(yDifference) > minDist)
            {
                return;
            }

            // The helper gets the click first; true means it handled the click and the view needs
            // a repaint, and otherwise the page handles it.
            if (_helper.HandleClick((int)e.Location.X, (int)e.Location.Y, bDoubleClick))
            {
                _view.InvalidateSurface();
            }
            else
            {
                OnCanvasClicked((int)e.Location.X, (int)e.Location.Y, bDoubleClick);
            }
        }

        protected virtual void OnCanvasClicked(int clickX, int clickY, bool bDoubleClick)
        {
            // With a view 800 high the strip is 120, so a click at y 700 (above 680) toggles the
            // menu, and a click at y 500 raises OnPageClicked.
            if (clickY > _view.Height - MenuClickAreaHeight)
            {
                OnShowMenuToggle?.Invoke(this, new ShowMenuToggleEventArgs(true));
            }
            else
            {
                OnPageClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        // =====================================================================
        // MenuClickAreaHeight
        // -------------------
        // Bottom-of-screen "tap to show menu" strip: 15 percent of the view
        // height, at least 64.
        // =====================================================================
        protected double MenuClickAreaHeight
        {
            get
            {
                // With no view or no height yet, the 64 floor is returned; a view 300 high also
                // gets 64, because 45 is below the floor.
                if (_view == null || _view.Height <= 0)
                {
                    return 64;
                }

                return System.Math.Max(64, _view.Height * 0.15);
            }
        }

        public event EventHandler<ShowMenuToggleEventArgs> OnShowMenuToggle;
        public event EventHandler<EventArgs> OnPageClicked;

        // =====================================================================
        // OnTouchEffectAction
        // -------------------
        // Routes platform-layer touch events to the page's renderer hit-testing.
        // =====================================================================
        private void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            // Any other touch action type is ignored.
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    HandleMouseDown(this, args);
                    break;
                case TouchActionType.Released:
                    HandleMouseUp(this, args);
                    break;
                case TouchActionType.Moved:
                    HandleMouseMove(this, args);
                    break;
            }
        }

        private int _lastMouseDownX;
        private int _lastMouseDownY;
        private bool _bTriggerDblClick;
        private bool _bMouseDown = false;
        private bool _bDragging = false;

        /// <summary>
        /// These are protected so that derived pages can reach the helper and the renderer.
        /// </summary>
        protected RenderLayoutHelper _helper;
        protected RenderLayoutSkiaCanvasRenderer _renderer;
        private Grid _container;
        private ICustomSkiaView _view;
        private TouchEffect _touchEffect;
        /// <summary>
        /// Both scales start at 1 and are replaced each time UpdateCanvasAndDisplayScale runs.
        /// </summary>
        private float DisplayScale = 1.0f;
        private float CanvasScale = 1.0f;

        public RenderCompatiblePageBase()
        {
            // One effect is created per page; Initialise moves it between containers, and its
            // TouchAction event is the only way touch input reaches this page.
            _touchEffect = new TouchEffect()
            {
                Capture = false
            };

            _touchEffect.TouchAction += OnTouchEffectAction;
        }

        protected bool UseDensityScaling { get; set; } = true;

        // =====================================================================
        // CanvasScaleZoomOffset
        // ---------------------
        // Added to the resolved CanvasScale.  Defaults to 0 (no effect).
        // Must be set BEFORE calling Initialise.
        // =====================================================================
        protected float CanvasScaleZoomOffset { get; set; } = 0;
    }
}
