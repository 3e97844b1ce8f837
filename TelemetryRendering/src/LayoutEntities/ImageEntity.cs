/*
 * Draws one image file into a rectangle at X, Y plus the render offset, optionally rotated, tinted
 * and flipped. The file extension, checked once in the constructor, selects SVG drawing; other
 * files go to DrawImage, either whole into the destination rectangle or, when SrcRect is set,
 * through the source-rectangle overload. Visible hides the image without changing anything else.
 */
using SkiaSharp;

using System;

namespace TelemetryRendering.LayoutEntities
{
    public class ImageEntity : ILayoutEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 64;
        public float Angle { get; set; }
        public SKColor? Tint { get; set; }

        public bool FlipX { get; set; }
        public bool FlipY { get; set; }

        public SKRect? SrcRect { get; set; } = null;

        public string ImagePath { get; set; } = String.Empty;

        public bool Visible { get; set; } = true;


        private bool _imageExists = false;
        /// <summary>
        /// Set only in the constructor, so assigning ImagePath later does not change whether the
        /// file is drawn as SVG.
        /// </summary>
        private bool _bIsSVG = false;

        public ImageEntity(float x, float y, float width, float height, string imagePath, SKColor? tint = null)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            ImagePath = imagePath;
            Tint = tint;
            _imageExists = true;

            _bIsSVG = imagePath.EndsWith(".svg", StringComparison.InvariantCultureIgnoreCase);
        }

        public ImageEntity(float x, float y, float width, float height, string imagePath, SKRect srcRect, SKColor? tint = null)
            : this(x, y, width, height, imagePath, tint)
        {
            SrcRect = srcRect;
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (!Visible) return;

            float x = X + xOffset, y = Y + yOffset;

            if (!_imageExists) return;

            var destRect = SKRect.Create(x, y, Width, Height);

            // The SVG path ignores SrcRect and the flip flags.
            if (_bIsSVG)
                canvas.DrawSVG(destRect, ImagePath, Angle, Tint);
            else if (SrcRect != null)
            {
                // SKRect is a struct, so offsetting this copy moves it to the draw position
                // without changing SrcRect; the unmoved SrcRect is passed alongside it.
                SKRect src = (SKRect)SrcRect;
                src.Offset(x, y);
                canvas.DrawImage(new SKSize(Width, Height), (SKRect)SrcRect, src, ImagePath, Angle, Tint, FlipX, FlipY);
            }
            else
                canvas.DrawImage(destRect, ImagePath, Angle, Tint, FlipX, FlipY);
        }
    }
}
