// Stand-in for SkiaSharp.Views.Forms' SKGLView (package SkiaSharp.Views.Forms, not served here),
// written from LanteTor's use. There is no GL on this machine, so it draws like SKCanvasView: on
// InvalidateSurface (and a change of the view's size) it paints on the main thread a raster
// SKSurface of the view's laid-out size in pixels, raises PaintSurface with it and keeps what was
// drawn in LastImage, which the host saves as PNG. HasRenderLoop is kept: on a phone the loop
// paints at every display refresh, and this machine's display is the host, so the host calls
// InvalidateSurface on a view with HasRenderLoop set before it saves it or a finger touches it.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKGLView : View
    {
        /// <summary>
        /// Whether the view paints at every display refresh (default false).
        /// </summary>
        public static readonly BindableProperty HasRenderLoopProperty =
            BindableProperty.Create(nameof(HasRenderLoop), typeof(bool), typeof(SKGLView), false);

        private readonly SurfacePainter _painter;

        public SKGLView()
        {
            _painter = new SurfacePainter(this, (surface, info) => PaintSurface?.Invoke(this, new SKPaintGLSurfaceEventArgs(surface)));
        }

        /// <summary>
        /// Raised on the main thread with the surface to draw on.
        /// </summary>
        public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Whether the view paints at every display refresh.
        /// </summary>
        public bool HasRenderLoop
        {
            get { return (bool)GetValue(HasRenderLoopProperty); }
            set { SetValue(HasRenderLoopProperty, value); }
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

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
