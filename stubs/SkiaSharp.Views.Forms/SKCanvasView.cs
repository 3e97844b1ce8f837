// Stand-in for SkiaSharp.Views.Forms' SKCanvasView (package SkiaSharp.Views.Forms, not served
// here), written from LanteTor's use. It really draws: InvalidateSurface (and a change of the view's
// size) paints on the main thread a raster SKSurface of the view's laid-out size in pixels,
// raises PaintSurface with it and keeps what was drawn in LastImage, which the host saves as PNG.
// Touches come from the host through SendTouch.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        /// <summary>
        /// Whether Touch is raised for touches on the view (default false).
        /// </summary>
        public static readonly BindableProperty EnableTouchEventsProperty =
            BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        private readonly SurfacePainter _painter;

        public SKCanvasView()
        {
            _painter = new SurfacePainter(this, (surface, info) => PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info)));
        }

        /// <summary>
        /// Raised on the main thread with the surface to draw on.
        /// </summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Raised for a touch on the view while EnableTouchEvents is set.
        /// </summary>
        public event EventHandler<SKTouchEventArgs> Touch;

        /// <summary>
        /// Whether Touch is raised for touches on the view.
        /// </summary>
        public bool EnableTouchEvents
        {
            get { return (bool)GetValue(EnableTouchEventsProperty); }
            set { SetValue(EnableTouchEventsProperty, value); }
        }

        /// <summary>
        /// Size of the surface last painted, in pixels (empty before the first paint).
        /// </summary>
        public SKSize CanvasSize
        {
            get { return _painter.CanvasSize; }
        }

        /// <summary>
        /// Host hook: what the last paint drew (null before the first paint); read it on the main
        /// thread, where paints run and replace it.
        /// </summary>
        public SKImage LastImage
        {
            get { return _painter.LastImage; }
        }

        /// <summary>
        /// Asks for the view to be painted again.
        /// </summary>
        public void InvalidateSurface()
        {
            _painter.Invalidate();
        }

        /// <summary>
        /// Host hook: a touch at location (pixels of the canvas, as in LastImage). Raises Touch
        /// when EnableTouchEvents is set and returns whether a handler marked it handled.
        /// </summary>
        public bool SendTouch(SKPoint location)
        {
            if (!EnableTouchEvents)
                return false;

            var args = new SKTouchEventArgs(location);
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
