/*
 * Draws a framed line chart of up to two decimal series on a dark grey box. Render adds the
 * caller's offset to X and Y, draws the box with its left edge and top, middle and bottom rules,
 * then plots Series1 in light green and Series2 in light blue. A series is plotted only when it is
 * non-null and both ArgumentMaxValue and that series' own max value are positive, so callers set
 * these properties before rendering.
 */
using TelemetryRendering.Components.ShiftIndicator;

using SkiaSharp;


namespace TelemetryRendering.LayoutEntities
{
    public class GraphEntity : ILayoutEntity
    {
        public float X { get; set; }
        public float Y { get; set; }
        public byte BorderWidth;
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public string FontName { get; set; } = TextEntity.Font_Default;
        public float FontSize { get; private set; } = 20;
        public SKColor TextColor { get; set; } = SKColors.White;
        public AlignmentMethods Alignment { get; private set; }
        public float RangeMinValue { get; private set; }
        public float RangeMaxValue { get; private set; }

        /// <summary>
        /// Width and Height both take size, so the graph starts square; fontSize is stored, while
        /// Render uses fixed colours and draws no text.
        /// </summary>
        public GraphEntity(float x, float y, float size, float fontSize, byte borderWidth = 0)
        {
            X = x;
            Y = y;
            Width = size;
            Height = size;
            BorderWidth = borderWidth;
            FontSize = fontSize;
        }

        private decimal[] _series1;
        public decimal[] Series1
        {
            get => _series1;
            set => _series1 = value;
        }

        private decimal[] _series2;
        public decimal[] Series2
        {
            get => _series2;
            set => _series2 = value;
        }

        /// <summary>
        /// Scale limits for plotting: index ArgumentMaxValue maps to the right edge, and each
        /// series max maps near the top. Zero leaves the matching series unplotted.
        /// </summary>
        public decimal ArgumentMaxValue { get; set; } = 0;
        public decimal Series1MaxValue { get; set; } = 0;
        public decimal Series2MaxValue { get; set; } = 0;

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            float x = X + xOffset, y = Y + yOffset;

            SKRect graphRect = SKRect.Create(x, y, Width, Height);
            SKColor boundsFillColor = SKColors.DarkGray, lineColor = SKColors.Gray, textColor = SKColors.White;

            canvas.DrawFilledRectangle(graphRect, lineColor, boundsFillColor, borderLineWidth: 1);

            canvas.DrawLine(graphRect.Left, graphRect.Top, graphRect.Left, graphRect.Bottom, lineColor, 1, null);
            canvas.DrawLine(graphRect.Left, graphRect.Top, graphRect.Right, graphRect.Top, lineColor, 1, null);

            canvas.DrawLine(graphRect.Left, graphRect.MidY, graphRect.Right, graphRect.MidY, lineColor, 1, null);
            canvas.DrawLine(graphRect.Left, graphRect.Bottom, graphRect.Right, graphRect.Bottom, lineColor, 1, null);

            if (Series1 != null && ArgumentMaxValue > 0 && Series1MaxValue > 0)
            {
                // Horizontal pixels per index step. The 1.1 factor leaves headroom so the max
                // value plots at about 91% of the height: Height 110 and max 100 give 1 px per
                // unit, so a value of 100 sits 10 px below the top.
                float sizeArg = graphRect.Width / (float)ArgumentMaxValue;
                float sizeValue = graphRect.Height / ((float)Series1MaxValue * 1.1F);
                float pX = 0, pY = 0;
                for (int i = 0; i < Series1.Length; i++)
                {
                    // Stops once the index passes ArgumentMaxValue, so longer arrays are cut at
                    // the right edge; the index equal to it is still drawn, on the edge itself.
                    if (i > ArgumentMaxValue) break;

                    float graphX = graphRect.Left + (i * sizeArg);
                    float graphY = graphRect.Bottom - (float)Series1[i] * sizeValue;

                    // Each segment joins the previous point, so the first point only seeds pX and
                    // pY, and a one-element series draws nothing.
                    if (i > 0)
                    {
                        canvas.DrawLine(pX, pY, graphX, graphY, SKColors.LightGreen, 1, null);
                    }

                    pX = graphX;
                    pY = graphY;

                }
            }

            // Same plotting as Series1 but scaled by Series2MaxValue, so the two series can use
            // different vertical scales while sharing the horizontal one.
            if (Series2 != null && ArgumentMaxValue > 0 && Series2MaxValue > 0)
            {
                float sizeArg = graphRect.Width / (float)ArgumentMaxValue;
                float sizeValue = graphRect.Height / ((float)Series2MaxValue * 1.1F);
                float pX = 0, pY = 0;

                for (int i = 0; i < Series2.Length; i++)
                {
                    if (i > ArgumentMaxValue) break;

                    float graphX = graphRect.Left + (i * sizeArg);
                    float graphY = graphRect.Bottom - (float)Series2[i] * sizeValue;

                    if (i > 0)
                    {
                        canvas.DrawLine(pX, pY, graphX, graphY, SKColors.LightBlue, 1, null);
                    }

                    pX = graphX;
                    pY = graphY;

                }
            }
        }
    }
}
