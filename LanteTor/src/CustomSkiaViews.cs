/*
 * Two Xamarin.Forms Skia views, a plain canvas and an OpenGL-backed one, present the same
 * ICustomSkiaView shape so callers can draw on either without knowing which is used. Each
 * constructor subscribes to the base PaintSurface event and re-raises it with only the SKSurface,
 * hiding the differing event-argument types. The interface members forward Height, SizeChanged and
 * InvalidateSurface to the base view.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor
{
    public class CustomSKCanvasView : SKCanvasView, ICustomSkiaView
    {

        /// <summary>
        /// Hides the inherited PaintSurface, so subscribers through this type receive the bare
        /// surface instead of event args.
        /// </summary>
        public event EventHandler<SKSurface> PaintSurface;

        public CustomSKCanvasView() : base()
        {
            base.PaintSurface += CustomSKCanvasView_PaintSurface;
        }

        private void CustomSKCanvasView_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            // With no subscribers the paint pass draws nothing.
            PaintSurface?.Invoke(this, e.Surface);
        }

        #region ICustomSkiaView
        double ICustomSkiaView.Height { get { return Height; } }
        /// <summary>
        /// Handlers are attached to and removed from the inherited SizeChanged event.
        /// </summary>
        event EventHandler ICustomSkiaView.SizeChanged { add { SizeChanged += value; } remove { SizeChanged -= value; } }

        void ICustomSkiaView.InvalidateSurface()
        {
            InvalidateSurface();
        }
        #endregion ICustomSkiaView

    }

    public class CustomSKGLView : SKGLView, ICustomSkiaView
    {
        public event EventHandler<SKSurface> PaintSurface;

        /// <summary>
        /// The parameterless form turns the render loop on, so the GL view keeps repainting.
        /// </summary>
        public CustomSKGLView() : this(true)
        { }

        public CustomSKGLView(bool bHasRenderLoop) : base()
        {
            // Passing false stops continuous redrawing, and repaints then come only from
            // InvalidateSurface.
            HasRenderLoop = bHasRenderLoop;
            base.PaintSurface += CustomSKGLView_PaintSurface;
        }

        private void CustomSKGLView_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintGLSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e.Surface);
        }

        #region ICustomSkiaView
        double ICustomSkiaView.Height { get { return Height; } }
        event EventHandler ICustomSkiaView.SizeChanged { add { SizeChanged += value; } remove { SizeChanged -= value; } }

        void ICustomSkiaView.InvalidateSurface()
        {
            InvalidateSurface();
        }
        #endregion ICustomSkiaView
    }


}
