using SkiaSharp;
using System;

namespace LanteTor
{
    /// <summary>
    /// A Skia view the dashboard renderer paints on: the canvas view or the GL view.
    /// </summary>
    public interface ICustomSkiaView
    {
        /// <summary>
        /// View width
        /// </summary>
        double Width { get; }

        /// <summary>
        /// View height
        /// </summary>
        double Height { get; }

        /// <summary>
        /// Raised when the view is resized
        /// </summary>
        event EventHandler SizeChanged;

        /// <summary>
        /// Raised with the surface to paint on
        /// </summary>
        event EventHandler<SKSurface> PaintSurface;

        /// <summary>
        /// Asks for a repaint
        /// </summary>
        void InvalidateSurface();
    }
}
