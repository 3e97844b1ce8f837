/*
 * Shows tyre wear by drawing the image twice: first in full with a dark ghost tint, then with the
 * real tint clipped to the unworn part. Wear removes the image from the top down, so the worn
 * share shows only the ghost layer.
 */
using System;
using System.Linq;
using SkiaSharp;
using TelemetryEngine.Telemetry;

namespace TelemetryRendering.LayoutEntities
{
    public class TyreWearImageEntity : ILayoutEntity
    {
        public float X { get; set; } = 0;
        public float Y { get; set; } = 0;
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 64;
        public float Angle { get; set; } = 0;
        public string ImagePath { get; set; } = string.Empty;
        public SKColor? Tint { get; set; } = null;
        public bool FlipX { get; set; } = false;
        public bool FlipY { get; set; } = false;
        public bool Visible { get; set; } = true;

        public int WearPct { get; set; } = 0;

        private bool _imageExists = false;
        private bool _bIsSVG = false;
        private SKColor _ghostTint = new SKColor(89, 69, 69);

        public TyreWearImageEntity(float x, float y, float width, float height, string imagePath, SKColor? tint = null)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            ImagePath = imagePath;
            Tint = tint;

            _imageExists = true;
            // SVG versus bitmap drawing is chosen by the path's extension, ignoring case.
            _bIsSVG = imagePath.EndsWith(".svg", StringComparison.InvariantCultureIgnoreCase);
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (!Visible) return;
            
            var elemX = X + xOffset;
            var elemY = Y + yOffset;

            if (!_imageExists)
                return;

            SKRect rect = SKRect.Create(elemX, elemY, Width, Height);
            // The ghost layer is always drawn at full size, underneath.
            if (_bIsSVG)
                canvas.DrawSVG(rect, ImagePath, Angle, _ghostTint);
            else
                canvas.DrawImage(rect, ImagePath, Angle, _ghostTint, FlipX, FlipY);

            SKRect? clipRect = null;
            // A wear of 0 or less needs no clip, so the tinted image covers the ghost completely.
            if (WearPct > 0)
            {
                // With a height of 64 and WearPct 25, the clip starts 16 down and is 48 tall.
                // Values above 100 clamp to a zero-height clip.
                var wearValue = Math.Min(100, Math.Max(0, WearPct)) / 100f;
                var wearOffset = (int)(Height * wearValue);
                clipRect = SKRect.Create(elemX, elemY + wearOffset, Width, Height - wearOffset);
                canvas.BeginClippedRegion(clipRect.Value);
            }

            // The finally block ends the clip even if drawing throws, so the clip cannot carry
            // over to later drawing.
            try
            {
                if (_bIsSVG)
                    canvas.DrawSVG(rect, ImagePath, Angle, Tint);
                else
                    canvas.DrawImage(rect, ImagePath, Angle, Tint, FlipX, FlipY);
            }
            finally
            {
                if (clipRect != null)
                {
                    canvas.EndClippedRegion();
                }
            }
            
        }
    }
}
