using System;
using SkiaSharp;
using TelemetryRendering.Components.Background;


namespace TelemetryRendering.LayoutEntities
{
    /// <summary>
    /// A background entity consisting of a filled rectangle with an optional border. Can be rotated about its center through Z angle.
    /// </summary>
    public class BackgroundEntity : ILayoutEntity
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="BackgroundEntity"/> class.
        /// </summary>
        /// <param name="x">The zero based horizontal position of the left edge in pixels.</param>
        /// <param name="y">The zero based vertical position of the top edge in pixels.</param>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        /// <param name="backgroundColor">The background color for the filled area.</param>
        public BackgroundEntity(float x, float y, float width, float height, SKColor backgroundColor)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            BackgroundColor = backgroundColor;
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="BackgroundEntity"/> class.
        /// </summary>
        /// <param name="x">The zero based horizontal position of the left edge in pixels.</param>
        /// <param name="y">The zero based vertical position of the top edge in pixels.</param>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        /// <param name="scale">The scale used for setting/displaying the scaled border width</param>
        /// <param name="backgroundColor">The background color for the filled area.</param>
        /// <param name="borderColor">The color for the border line.</param>
        /// <param name="borderWidth">The width of the border line in points. A value less than 1 disables display of the border.</param>
        /// <param name="shape">The type of shape to render. <see cref="ShapeType"/></param>
        /// <param name="angle">The Z axis rotation angle in degrees.</param>
        /// <param name="chamfer">the amount in pixels to cut off each corner of the rectangle</param>
        public BackgroundEntity(float x, float y, float width, float height, decimal scale, SKColor backgroundColor, SKColor borderColor, int borderWidth, ShapeType shape = ShapeType.Rectangle, float angle = 0, int chamfer = 0) : this(x, y, width, height, backgroundColor)
        {
            // Applied after the chained constructor has set position, size and fill color.
            BorderColor = borderColor;
            BorderWidth = borderWidth;
            Scale = scale;
            Shape = shape;
            Angle = angle;
            Chamfer = chamfer;
        }

        /// <summary>
        /// Gets or sets A value indicating whether the entity will be rendered. Defaults to visible.
        /// </summary>
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Gets or sets the zero based horizontal position of the left edge in pixels.
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// Gets or sets the zero based vertical position of the top edge in pixels.<br/>
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// Gets or sets the width in pixels.
        /// </summary>
        public float Width { get; set; } = 64;

        /// <summary>
        /// Gets or sets the height in pixels.
        /// </summary>
        public float Height { get; set; } = 16;

        /// <summary>
        /// Gets or sets the background color for the filled area.
        /// </summary>
        public SKColor BackgroundColor { get; set; } = SKColors.Black.WithAlpha(0x00);

        /// <summary>
        /// Gets or sets the color for the border line.
        /// </summary>
        public SKColor BorderColor { get; set; } = SKColors.Black.WithAlpha(0x00);

        /// <summary>
        /// Gets or sets the scale factor.
        /// </summary>
        public decimal Scale { get; set; } = decimal.One;

        /// <summary>
        /// Gets the width of the border line in pixels.
        /// </summary>
        /// <remarks>Value is in points, and corresponds to the pen value.</remarks>
        public int BorderWidth { get; private set; }

        /// <summary>
        /// Gets the width of the border line scaled per the current layout scale factor.
        /// </summary>
        public int ScaledBorderWidth => BorderWidth == 0 ? 0 : Math.Max(1, (int)(BorderWidth * Scale));

        /// <summary>
        /// Gets or sets the Z rotation angle in degrees.
        /// </summary>
        public float Angle { get; set; }

        /// <summary>
        /// Gets or sets the type of shape to render.<br/><see cref="ShapeType"/>
        /// </summary>
        public ShapeType Shape { get; set; }

        /// <summary>
        /// Gets or sets the amount in pixels to cut off each corner of the rectangle.
        /// </summary>
        public int Chamfer { get; set; }

        /// <summary>
        /// Gets or sets the shape path overlay percent complete.
        /// </summary>
        public int ShapePathOverlayPct { get; set; }

        /// <summary>
        /// Gets or sets the shape path overlay color.
        /// </summary>
        public SKColor ShapePathOverlayColor { get; set; } = SKColors.Black.WithAlpha(0x00);

        /// <summary>
        /// Gets or sets the shape path line width.
        /// </summary>
        public int ShapePathLineWidth { get; set; }

        /// <summary>
        /// Gets or sets the shape path overlay inset in pixels.
        /// </summary>
        public int ShapePathOverlayInset { get; set; }

        /// <summary>
        /// Render this layout entity at the specified offset position.<br/>
        /// </summary>
        /// <param name="canvas">The SKCanvas base renderer to use for rendering the layout.</param>
        /// <param name="xOffset">The X position in pixels to offset the entity when rendering.</param>
        /// <param name="yOffset">The Y position in pixels to offset the entity when rendering.</param>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            // Hidden entities draw nothing, including any progress arc.
            if (!Visible)
                return;

            var x = X + xOffset;
            var y = Y + yOffset;

            var rect = SKRect.Create(x, y, Width, Height);

            // Scaling truncates toward zero but never drops a non-zero border below 1; width 3 at
            // scale 0.25 gives 1, while width 0 stays 0.
            var borderWidth = ScaledBorderWidth;
            
            if (borderWidth > 0) 
            {
                // Pulls the rect in by half the stroke, rounded up, because a stroke centred on
                // the edge would otherwise draw half its width outside the entity bounds. Integer
                // division: width 3 gives -2 per side, width 1 gives -1.
                rect.Inflate((-(borderWidth + 1) / 2), (-(borderWidth + 1) / 2));
            }

            if (Shape == ShapeType.Circle)
            {
                // Skips drawing when nothing would show: a transparent fill with no visible
                // border. The progress arc is nested here, so it is also skipped in that case even
                // with a visible overlay color.
                if (BackgroundColor.Alpha > 0 || borderWidth > 0 && BorderColor.Alpha > 0)
                {
                    // A non-zero angle needs the ellipse call, which accepts a rotation; the
                    // circle call does not take one.
                    if (Angle != 0)
                        canvas.FillEllipse(rect, BackgroundColor, BorderColor, borderWidth, Angle);
                    else
                        canvas.FillCircle(rect, BackgroundColor, BorderColor, borderWidth);

                    // The overlay needs both a positive line width and a positive percent before
                    // any path is built.
                    if (ShapePathLineWidth > 0 && ShapePathOverlayPct > 0)
                    {
                        if (ShapePathOverlayColor.Alpha > 0)
                        {
                            using (var path = new SKPath())
                            {
                                // Pulls the arc a further four border widths inside the already
                                // inset rect so it sits clear of the circle's border; width 2
                                // moves each side in by 8 pixels.
                                if (borderWidth > 0)
                                    rect.Inflate((-(borderWidth * 4)), (-(borderWidth * 4)));

                                // create a path to match just the overlay pct rect
                                rect.Inflate((-ShapePathOverlayInset), (-ShapePathOverlayInset));

                                // Clamps the percent to 0..360 and multiplies by 3.6, so 25 gives
                                // a 90 degree sweep and 100 a full circle. Starting at -90 begins
                                // the arc at the top and runs clockwise.
                                path.AddArc(rect, -90, (int)(Math.Max(0, Math.Min(360, ShapePathOverlayPct)) * 3.6));

                                // The arc is passed the same Angle as the circle so it rotates
                                // with the shape beneath it.
                                canvas.DrawPath(path, rect, ShapePathOverlayColor, SKColors.Transparent, ShapePathLineWidth, Angle);
                            }
                        }
                    }
                }
            }
            else if (Shape == ShapeType.Line)
            {
                // Lines use the unscaled BorderWidth for both the path effect and the stroke, not
                // ScaledBorderWidth, so layout scale does not change line thickness.
                var pe = new PathEffect(PathEffect.LineEffect.Solid, BorderWidth);

                // A line runs along the longer side of the rect through its centre; a square rect
                // gives a vertical line.
                if (rect.Width > rect.Height)
                {
                    // BorderColor takes precedence; BackgroundColor is used only when the border
                    // color is fully transparent, and nothing is drawn if both are.
                    if (BorderColor.Alpha > 0)
                        canvas.DrawLine(rect.Left, rect.MidY, rect.Right, rect.MidY, BorderColor, Angle, Math.Max(1, BorderWidth), pe);
                    else if (BackgroundColor.Alpha > 0)
                        canvas.DrawLine(rect.Left, rect.MidY, rect.Right, rect.MidY, BackgroundColor, Angle, Math.Max(1, BorderWidth), pe);
                }
                else
                {
                    if (BorderColor.Alpha > 0)
                        canvas.DrawLine(rect.MidX, rect.Top, rect.MidX, rect.Bottom, BorderColor, Angle, Math.Max(1, BorderWidth), pe);
                    else if (BackgroundColor.Alpha > 0)
                        canvas.DrawLine(rect.MidX, rect.Top, rect.MidX, rect.Bottom, BackgroundColor, Angle, Math.Max(1, BorderWidth), pe);
                }
            }
            else if (BackgroundColor.Alpha > 0 || borderWidth > 0 && BorderColor.Alpha > 0)
            {
                canvas.DrawFilledRectangle(rect, BorderColor, BackgroundColor, borderWidth, Chamfer, Angle);
            }
        } 
    }
}
