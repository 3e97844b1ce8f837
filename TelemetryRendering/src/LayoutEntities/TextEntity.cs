/*
 * Draws a single line of text in a box, optionally over a filled and bordered background, with
 * font, style, scale, padding, angle and shrink-to-fit settings. The SKPaint used for the text is
 * created lazily from the canvas on Render and cached. It is rebuilt when FontName changes and, if
 * the update flag is set, whenever Value changes. Size, colour and horizontal scale are reapplied
 * to the cached painter every frame, so later property changes still show.
 */
using SkiaSharp;

namespace TelemetryRendering.LayoutEntities
{
    public class TextEntity : ILayoutTextEntity
    {
        public float X { get; set; }
        public float Y { get; set; }

        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;
        public float FontSize { get; set; } = DefaultFontSize;

        public AlignmentMethods Alignment { get; set; } = AlignmentMethods.Left;
        public bool IsBold { get; set; } = false;
        public bool IsItalic { get; set; } = false;
        public bool IsStrikeThru { get; set; } = false;
        public bool IsUnderlined { get; set; } = false;
        public bool ShrinkToFit { get; set; } = false;
        public bool IsHidden { get; set; } = false;

        private string _fontName = Font_Default;
        public string FontName
        {
            get => _fontName;
            set
            {
                // Clearing the painter only on a real change makes the next Render build one for
                // the new font without throwing it away on repeated identical sets.
                if (_fontName != value)
                {
                    _fontName = value;
                    _textPainter = null;
                }
            }
        }
        public string Value { get; set; }

        public int BorderWidth { get; set; } = 0;
        public SKColor TextColor { get; set; } = SKColors.White;
        public SKColor BackgroundColor { get; set; } = SKColors.Black.WithAlpha(0x00);
        public SKColor BorderColor { get; set; } = SKColors.Black.WithAlpha(0x00);
        public Padding Padding { get; set; } = new Padding(0, 0, 0, 0);
        public int TextScaleX { get; set; } = 1;
        public int Chamfer { get; set; } = 0;
        public float Angle { get; set; } = 0;

        /// <summary>
        /// Write-only: maps the font type onto FontName, so the painter is reset through that
        /// setter; any other value falls back to Font_Default.
        /// </summary>
        public Components.TextFontTypes FontType { set {
                switch (value)
                {
                    case TelemetryRendering.Components.TextFontTypes.DefaultNarrow: FontName = Font_DefaultNarrow; break;
                    case TelemetryRendering.Components.TextFontTypes.Digital: FontName = Font_Digital; break;
                    default: FontName = Font_Default; break;
                }
            } 
        }
        /// <summary>
        /// Multiplies FontSize when the painter's text size is set, and also scales Padding.
        /// </summary>
        private float FontScale = 1f;
        /// <summary>
        /// Shrink-to-fit cache: the scales computed for _stfLastText are recomputed only when Value
        /// changes, so resizing the box alone keeps the previous scales.
        /// </summary>
        private float _stfLastXScale = 1f, _stfLastYScale = 1f;
        private string _stfLastText;
        private string _lastValue;
        private SKPaint _textPainter;

        /// <summary>
        /// These are static, so all instances share them; the instance initializers and the
        /// FontType mapping read them at the moment they run.
        /// </summary>
        public static string Font_Default = "LiberationSans";
        public static string Font_DefaultNarrow = "NotoSans";
        public static string Font_Digital = "dash2";
        public static float DefaultFontSize = 16;

        /// <summary>
        /// When true, the painter is rebuilt whenever Value differs from the value it was built
        /// for; otherwise it is built once.
        /// </summary>
        private bool _bUpdateTextPainterOnTextChanged = false;

        public TextEntity(float x, float y, float width, float height, float scale, AlignmentMethods alignTo, bool bUpdateTextPainterOnTextChanged = false) : this(x, y, width, height, scale, TextEntity.Font_Default, TextEntity.DefaultFontSize, alignTo, bUpdateTextPainterOnTextChanged)
        {
        }

        /// <summary>
        /// Default font, left aligned unless told; the owner sets the font later where it needs to.
        /// </summary>
        public TextEntity(float x, float y, float width, float height, float scale = 1f, float fontSize = 16, AlignmentMethods alignTo = AlignmentMethods.Left) : this(x, y, width, height, scale, TextEntity.Font_Default, fontSize, alignTo)
        {
        }

        public TextEntity(float x, float y, float width, float height, float scale, string fontName, float fontSize, AlignmentMethods alignTo, bool bUpdateTextPainterOnTextChanged = false)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
            this.FontScale = scale;
            this.Alignment = alignTo;
            // Blank font names and non-positive sizes fall back to the defaults; the field is set
            // directly, so no painter reset happens during construction.
            this._fontName = string.IsNullOrWhiteSpace(fontName) ? TextEntity.Font_Default : fontName;
            this.FontSize = fontSize <= 0f ? TextEntity.DefaultFontSize : fontSize;
            this._bUpdateTextPainterOnTextChanged = bUpdateTextPainterOnTextChanged;
        }

        public TextEntity(float x, float y, float width, float height, float scale, Components.TextFontTypes fontType, float fontSize, AlignmentMethods alignTo, bool bUpdateTextPainterOnTextChanged = false) : this(x, y, width, height, scale, TextEntity.Font_Default, fontSize, alignTo, bUpdateTextPainterOnTextChanged)
        {
            // Applied after the chained constructor, overriding the default font it set.
            this.FontType = fontType;
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (IsHidden) { return; }
            float rectX = this.X + xOffset;
            float rectY = this.Y + yOffset;
            var rect = SKRect.Create(rectX, rectY, this.Width, this.Height);
            
            // The background pass runs only when it would show something: a non-transparent
            // background, or a border with both width and alpha above zero.
            if(BackgroundColor.Alpha > 0 || (BorderWidth > 0 && BorderColor.Alpha > 0))
            {
                canvas.DrawFilledRectangle(rect, this.BorderColor, this.BackgroundColor, this.BorderWidth, this.Chamfer, Angle);
            }

            if (!string.IsNullOrWhiteSpace(Value) && this.FontSize > 0)
            {
                if (_textPainter == null || ( _bUpdateTextPainterOnTextChanged && _lastValue != Value) )
                {
                    _lastValue = Value;
                    _textPainter = canvas.GetStringPainter(Value, this._fontName, this.FontSize, this.TextColor, this.IsBold, this.IsItalic);
                }
                // These three are reset every frame, so shrink-to-fit scaling from an earlier
                // frame does not carry over.
                _textPainter.Color = TextColor;
                _textPainter.TextSize = this.FontSize * FontScale;
                _textPainter.TextScaleX = this.TextScaleX;
                if (this.Padding.HasPadding)
                {
                    rect = this.Padding.PadRectangle(rect, this.FontScale);
                }


                if (ShrinkToFit)
                {
                    if (Value != _stfLastText)
                    {
                        _stfLastText = Value;
                        _stfLastXScale = 1f;
                        _stfLastYScale = 1f;
                        var measuredText = canvas.MeasureSimpleText(Value, _textPainter);
                        // The scale is the fit ratio cut to 98% and truncated to three decimals:
                        // box width 100 and text width 125 give (int)(0.8*980)/1000 = 0.784.
                        if(measuredText.Width > rect.Width)
                        {
                            _stfLastXScale = (int)(rect.Width / measuredText.Width * 980) / 1000f; //need some wiggle room    

                        }
                        // Scales are reset to 1 for each new text, so later text that fits is drawn
                        // without the earlier shrink.
                        if (measuredText.Height > rect.Height)
                        {
                            _stfLastYScale = (int)(rect.Height / measuredText.Height * 980) / 1000f; //need some wiggle room    

                        }
                    }
                    // A scale of 1 leaves the values set above untouched; the vertical scale works
                    // through the text size because SKPaint has only a horizontal text scale.
                    if (_stfLastXScale != 1)
                    {
                        _textPainter.TextScaleX = _stfLastXScale;
                    }
                    if (_stfLastYScale != 1)
                    {
                        _textPainter.TextSize = this.FontSize * FontScale * _stfLastYScale;
                    }
                    canvas.DrawSimpleText(rect, this.Value, this.Alignment, _textPainter, this.Angle, IsUnderlined);
                }
                else
                {
                    canvas.DrawSimpleText(rect, this.Value, this.Alignment, _textPainter, this.Angle, IsUnderlined);
                }
            }
        }

        
    }
}
