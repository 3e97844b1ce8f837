// Stand-in for SkiaSharp.Views.Forms' event argument types (package SkiaSharp.Views.Forms, not
// served here), with the members LanteTor's handlers read and set.
using System;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        /// <summary>
        /// Arguments for a paint of surface, whose size and format info describes.
        /// </summary>
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        /// <summary>
        /// The surface to draw on.
        /// </summary>
        public SKSurface Surface { get; }

        /// <summary>
        /// Size (pixels) and format of the surface.
        /// </summary>
        public SKImageInfo Info { get; }
    }

    public class SKPaintGLSurfaceEventArgs : EventArgs
    {
        /// <summary>
        /// Arguments for a paint of surface.
        /// </summary>
        public SKPaintGLSurfaceEventArgs(SKSurface surface)
        {
            Surface = surface;
        }

        /// <summary>
        /// The surface to draw on.
        /// </summary>
        public SKSurface Surface { get; }
    }

    public class SKTouchEventArgs : EventArgs
    {
        /// <summary>
        /// Arguments for a touch at location (pixels of the canvas).
        /// </summary>
        public SKTouchEventArgs(SKPoint location)
        {
            Location = location;
        }

        /// <summary>
        /// Where the touch is, in pixels of the canvas.
        /// </summary>
        public SKPoint Location { get; }

        /// <summary>
        /// Set by a handler that used the touch.
        /// </summary>
        public bool Handled { get; set; }
    }
}
