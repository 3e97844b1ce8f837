using System.Collections.Generic;
using SkiaSharp;
using TelemetryRendering.Layouts;
using SelroLix.Shared.Logging;

namespace TelemetryRendering.LayoutEntities
{
    /// <summary>
    /// LayoutEntity for drawing a table cell on the same layout as things like waypoints
    /// </summary>
    public class CellEntity<T> : ILayoutEntity
    {
        /// <summary>
        /// Decimal, float and long use ValueFmt; an empty format gives the default text. Strings
        /// and other types use ToString, and null gives an empty string.
        /// </summary>
        public string ValueString { get { return Value == null ? "" : (Value is string ? Value.ToString() : (Value is decimal ? (Value as decimal?).GetValueOrDefault().ToString(ValueFmt) : (Value is float ? (Value as float?).GetValueOrDefault().ToString(ValueFmt) : (Value is long ? (Value as long?).GetValueOrDefault().ToString(ValueFmt) : Value.ToString())))); } }

        /// <summary>
        /// X position
        /// </summary>
        public float X { get; set; } = default(float);

        /// <summary>
        /// Y position
        /// </summary>
        public float Y { get; set; } = default(float);

        /// <summary>
        /// Width of display
        /// </summary>
        public float Width { get; set; } = 64;

        /// <summary>
        /// Height of display
        /// </summary>
        public float Height { get; set; } = 16;

        /// <summary>
        /// What font family to use
        /// </summary>
        public string FontName { get; set; } = TextEntity.Font_Default;
        
        /// <summary>
        /// How large to display the text at
        /// </summary>
        public float FontSize { get; set; } = 16;

        /// <summary>
        /// Whether to draw the text with the assigned weight or not
        /// </summary>
        public bool IsBold { get; set; } = default(bool);

        /// <summary>
        /// Whether to italicize the text
        /// </summary>
        public bool IsItalic { get; set; } = default(bool);

        /// <summary>
        /// Whether to strike through the text
        /// </summary>
        public bool IsStrikeThru { get; set; } = default(bool);

        /// <summary>
        /// Value to display
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// The horiztonal/Center axis for where on the layout to draw this entity. 
        /// *Left = to the left of the center pixel. 
        /// *Center. equal amount of pixels to the left of center as to the right. 
        /// *Right = center pixel of the text will be one pixel to the right of the X coord on the layout.
        /// </summary>
        public AlignmentMethods Alignment { get; set; } = AlignmentMethods.Center;

        public SKColor BackgroundColor { get; set; } = SKColors.Black.WithAlpha(0);
        /// <summary>
        /// Used instead of BackgroundColor while Highlight is set.
        /// </summary>
        public SKColor HightlightColor { get; set; } = SKColors.MediumSeaGreen;
        public SKColor BorderColor { get; set; } = SKColors.White;
        public SKColor TextColor { get; set; } = SKColors.White;
        public Padding Padding { get; set; } = new Padding(0,0,0,0);
        public string ValueFmt = "";
        public int BorderWidth = 1;
        public bool Highlight { get; set; }

        public CellEntity(float x, float y, float width, float height, string fontName, float fontSize, AlignmentMethods alignTo, SKColor textColor, SKColor borderColor, int borderWidth = 1)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Alignment = alignTo;
            // An empty or blank font name falls back to the default font, and a zero or negative
            // size falls back to 16.
            FontName = string.IsNullOrWhiteSpace(fontName) ? TextEntity.Font_Default : fontName;
            FontSize = fontSize <= 0 ? 16 : fontSize;
            BorderWidth = borderWidth;
            BorderColor = borderColor;
            TextColor = textColor;
        }

        /// <summary>
        /// White text and border unless a text colour is given.
        /// </summary>
        public CellEntity(float x, float y, float width, float height, string fontName, float fontSize, AlignmentMethods align, SKColor? textColor = null) : this(x, y, width, height, fontName, fontSize, align, textColor ?? SKColors.White, SKColors.White)
        {
        }

        private SKPaint _textPainter;

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (_textPainter == null)
            {
                // The painter is created once with the first value text; later renders update only
                // its colour, so font changes after the first render are not applied.
                _textPainter = canvas.GetStringPainter(ValueString, FontName, FontSize, TextColor, isBold: IsBold, isItalic: IsItalic);
            }
            else
            {
                _textPainter.Color = TextColor;
            }

            var x = X + xOffset;
            var y = Y + yOffset;

            var componentRect = SKRect.Create(x, y, Width, Height);

            if (Highlight)
            {
                canvas.FillRectangle(componentRect, HightlightColor, 0);
            }
            else if (BackgroundColor.Alpha > 0)
            {
                canvas.FillRectangle(componentRect, BackgroundColor, 0);
            }
            // The border is always drawn, after the fill so the fill does not cover it.
            canvas.DrawRectangle(componentRect, BorderColor, BorderWidth);

            // Padding is applied only to the text area, never to the fill or border.
            if (!string.IsNullOrWhiteSpace(ValueString) && FontSize > 0)
            {
                if (Padding.HasPadding)
                {
                    componentRect = Padding.PadRectangle(componentRect);
                }
                canvas.DrawSimpleText(componentRect, ValueString, Alignment, _textPainter);
            }
        }
    }
}
