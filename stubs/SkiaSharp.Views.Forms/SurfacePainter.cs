// Part of the stand-in for the SkiaSharp.Views.Forms package (not served here): the drawing that
// SKCanvasView and SKGLView share. A view's surface is a raster SKSurface of its laid-out size in
// pixels: Width and Height (device-independent units) times Device.Info.ScalingFactor, which the
// host's Forms platform sets to the screen density.
using System;
using System.Threading;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    internal class SurfacePainter
    {
        private readonly View _view;
        private readonly Action<SKSurface, SKImageInfo> _raisePaint;
        private int _iPaintPending;

        public SurfacePainter(View view, Action<SKSurface, SKImageInfo> raisePaint)
        {
            _view = view;
            _raisePaint = raisePaint;
        }

        /// <summary>
        /// Size of the surface last painted, in pixels.
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// What the last paint drew.
        /// </summary>
        public SKImage LastImage { get; private set; }

        /// <summary>
        /// Asks for a paint on the main thread, as a view's invalidation does: requests made
        /// before that paint runs are served by it, and a paint handler that invalidates gets a
        /// later pass, not a nested one.
        /// </summary>
        public void Invalidate()
        {
            if (Interlocked.Exchange(ref _iPaintPending, 1) == 1)
                return;

            Device.BeginInvokeOnMainThread(Paint);
        }

        private void Paint()
        {
            Interlocked.Exchange(ref _iPaintPending, 0);

            double dblScale = Device.Info.ScalingFactor;
            int iWidth = (int)(_view.Width * dblScale);
            int iHeight = (int)(_view.Height * dblScale);
            // A view not yet laid out (or of no size) has nothing to draw on.
            if (iWidth <= 0 || iHeight <= 0)
                return;

            var info = new SKImageInfo(iWidth, iHeight, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (SKSurface surface = SKSurface.Create(info))
            {
                CanvasSize = new SKSize(iWidth, iHeight);
                _raisePaint(surface, info);
                surface.Canvas.Flush();

                SKImage previous = LastImage;
                LastImage = surface.Snapshot();
                previous?.Dispose();
            }
        }
    }
}
