/*
 * Draws a value bar with optional value text inside a rectangle on a Skia canvas. Setters for
 * geometry-related properties raise a dirty flag, and Render rebuilds the text and bar rectangles
 * only when that flag is set or the drawn position has moved. Assigning a new Value asks the alert
 * helper for override colours, which become the active text and bar colours. Render then paints
 * the background, a gradient fill sized to where Value sits between RangeMinValue and
 * RangeMaxValue, the border, and finally the value text.
 */
using System;
using System.Collections.Generic;
using SyreBex;
using SkiaSharp;
using TelemetryRendering.Layouts;
using SelroLix.Shared.Logging;
using System.Drawing;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.LayoutEntities
{
    /// <summary>
    /// LayoutEntity for drawing a value bar on the same layout as things like waypoints
    /// </summary>
    public class BarEntity : ILayoutEntity
    {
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
        /// Backing field for FontSize; its setter marks the rectangles dirty because the text area
        /// size is derived from the font size.
        /// </summary>
        private float _fontSize = 20;

        /// <summary>
        /// How large to display the text at
        /// </summary>
        public float FontSize { get { return _fontSize; } set { _fontSize = value; _updateRects = true; } }

        /// <summary>
        /// Whether to draw the text with the assigned weight or not
        /// </summary>
        public bool IsBold { get; set; } = default(bool);

        /// <summary>
        /// Whether to italicize the text
        /// </summary>
        public bool IsItalic { get; set; } = default(bool);

        /// <summary>
        /// The horiztonal/Center axis for where on the layout to draw this entity. 
        /// *Left = to the left of the center pixel. 
        /// *Center. equal amount of pixels to the left of center as to the right. 
        /// *Right = center pixel of the text will be one pixel to the right of the X coord on the layout.
        /// </summary>
        public AlignmentMethods Alignment { get { return _alignment; } set { _alignment = value; _updateRects = true; } }

        /// <summary>
        /// This color will be used if their is on active alert, to override the standard color
        /// </summary>
        public SKColor ActiveTextColor { get; private set; }

        /// <summary>
        /// This color will be used if their is on active alert, to override the standard color
        /// </summary>
        public SKColor ActiveBarColor { get; private set; }

        /// <summary>
        /// Auto picks Vertical when Height &gt;= Width and Horizonal otherwise; changing it does
        /// not dirty the rectangles because it only shapes the fill inside Render.
        /// </summary>
        public BarDirectionMethods Direction { get; set; }
        public bool HideValueText { get { return _hideValueText; } set { _hideValueText = value; _updateRects = true; } }
        public float RangeMinValue { get { return _rangeMinValue; } set { _rangeMinValue = value; _updateRects = true; } }
        public float RangeMaxValue { get { return _rangeMaxValue; } set { _rangeMaxValue = value; _updateRects = true; } }
        /// <summary>
        /// RangeMaxValue and ValueUOM feed the text width estimate, so their setters dirty the
        /// layout like the others.
        /// </summary>
        public string ValueUOM { get { return _valueUOM; } set { _valueUOM = value; _updateRects = true; } }

        private AlignmentMethods _alignment;
        private bool _hideValueText;
        private float _rangeMinValue;
        private float _rangeMaxValue;
        private string _valueUOM;
        /// <summary>
        /// Stroke width of the bar outline; a value of 0 or less skips the border.
        /// </summary>
        public int BorderWidth;
        public SKColor TextColor { get; set; } = SKColors.White;
        /// <summary>
        /// Fully transparent by default, which makes Render skip the background fill.
        /// </summary>
        public SKColor BackgroundColor { get; set; } = SKColors.Black.WithAlpha(0);
        public SKColor BorderColor { get; set; } = SKColors.LightGray;
        public SKColor BarColor { get; set; } = SKColors.Green;
        public bool Visible { get; set; } = true;
        private float _value;
        private SKRect _componentRect;
        private SKRect _textRect;
        private SKRect _barRect;
        private SKPaint _textPainter;
        /// <summary>
        /// Starts true so the first Render always builds the rectangles.
        /// </summary>
        private bool _updateRects = true;
        private TelemetryAlertHelper _alertHelper;

        public BarEntity(float x, float y, float width, float height, float fontSize, AlignmentMethods alignTo, float rangeMinValue, float rangeMaxValue, int borderWidth = 0, List<TextValueAlertParams> alerts = null)
        {
            // The alert list may be null; the helper is built before any Value is assigned because
            // ApplyAlerts depends on it.
            _alertHelper = new TelemetryAlertHelper(alerts);
            // Active colours start from the defaults; since _value starts at 0 and the Value
            // setter only reacts to changes, alerts for 0 are not applied until Value changes.
            ActiveTextColor = TextColor;
            ActiveBarColor = BarColor;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Alignment = alignTo;
            RangeMinValue = rangeMinValue;
            RangeMaxValue = rangeMaxValue;
            BorderWidth = borderWidth;
            FontSize = fontSize;
            _updateRects = true;
        }

        /// <summary>
        /// Only a different value re-evaluates alerts; NaN never equals itself, so assigning NaN
        /// always reaches ApplyAlerts.
        /// </summary>
        public float Value { get { return _value; } set { if (_value != value) { _value = value; ApplyAlerts(); } } }

        private void ApplyAlerts()
        {
            // The float is cast to decimal for the helper; NaN and infinite values skip the lookup
            // and use the configured colours.
            if (float.IsNaN(_value) || float.IsInfinity(_value))
            {
                ActiveTextColor = TextColor;
                ActiveBarColor = BarColor;
                return;
            }

            // A float beyond decimal's range makes this cast throw OverflowException.
            var result = _alertHelper.GetAlertColor((decimal)_value);

            // A null result means no alert matched; the helper's background colour is applied to
            // the bar, not the panel.
            ActiveTextColor = result.textColor ?? TextColor;
            ActiveBarColor = result.backgroundColor ?? BarColor;
        }

        /// <summary>
        /// x and y are absolute canvas coordinates, with the offsets already added.
        /// </summary>
        private void UpdateTextAndBarRect(float x, float y)
        {
            // Moving the entity, for example through a different render offset, forces a rebuild
            // even when no property changed.
            if (_componentRect.Location.X != x || _componentRect.Location.Y != y)
            {
                _updateRects = true;
            }

            if (!_updateRects)
            {
                return;
            }

            _updateRects = false;
            _componentRect = SKRect.Create(x, y, Width, Height);
           
            // Text height is 1.5 × font size, capped at the component height; FontSize 20 with
            // Height 16 gives min(16, 30) = 16.
            var textHeight = (int)Math.Min(_componentRect.Height, FontSize * 1.5);
            // Estimates text width as the character count of RangeMaxValue plus the unit, times
            // 0.6 × font size; max 100 with unit "%" gives "100%", 4 × 12 = 48, capped at Width.
            var textWidth = (int)Math.Min(_componentRect.Width, ((RangeMaxValue + "" + (ValueUOM ?? "")).Length) * (FontSize * 0.6f));
            
            // Hidden text forces the Center case, so the bar takes the whole component.
            switch (HideValueText ? AlignmentMethods.Center : Alignment)
            {
                // Outer alignments split the component so text and bar do not overlap; with Width
                // 64 and textWidth 48, the bar is 16 wide and starts at Left + 48.
                case AlignmentMethods.OuterLeft:
                    _textRect = SKRect.Create(_componentRect.Left, _componentRect.Top, textWidth, _componentRect.Height);
                    _barRect = SKRect.Create(_componentRect.Left + _textRect.Width, _componentRect.Top, _componentRect.Width - textWidth, _componentRect.Height);
                    break;
                case AlignmentMethods.OuterRight:
                    _textRect = SKRect.Create(_componentRect.Right - textWidth, _componentRect.Top, textWidth, _componentRect.Height);
                    _barRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width - textWidth, _componentRect.Height);
                    break;
                // Vertical outer splits stack the text strip and the bar, and the bar loses the
                // text height.
                case AlignmentMethods.OuterTop:
                    _textRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width, textHeight);
                    _barRect = SKRect.Create(_componentRect.Left, _componentRect.Top + _textRect.Height, _componentRect.Width, _componentRect.Height - _textRect.Height);
                    break;
                case AlignmentMethods.OuterBottom:
                    _textRect = SKRect.Create(_componentRect.Left, _componentRect.Bottom - textHeight, _componentRect.Width, textHeight);
                    _barRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width, _componentRect.Height - _textRect.Height);
                    break;
                // Inner alignments keep the bar over the full component and overlay the text at
                // one edge.
                case AlignmentMethods.Left:
                    _textRect = SKRect.Create(_componentRect.Left, _componentRect.Top, textWidth, _componentRect.Height);
                    _barRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width, _componentRect.Height);
                    break;
                case AlignmentMethods.Right:
                    _textRect = SKRect.Create(_componentRect.Right - textWidth, _componentRect.Top, textWidth, _componentRect.Height);
                    _barRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width, _componentRect.Height);
                    break;
                case AlignmentMethods.Top:
                    _textRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width, textHeight);
                    _barRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width, _componentRect.Height);
                    break;
                case AlignmentMethods.Bottom:
                    _textRect = SKRect.Create(_componentRect.Left, _componentRect.Bottom - textHeight, _componentRect.Width, textHeight);
                    _barRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width, _componentRect.Height);
                    break;
                // Center and any other value give the text and the bar the full component.
                default:
                    _textRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width, _componentRect.Height);
                    _barRect = SKRect.Create(_componentRect.Left, _componentRect.Top, _componentRect.Width, _componentRect.Height);
                    break;
            }
        }

        /// <summary>
        /// Paint order is background, fill, border, then text, so the text stays on top of the bar.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (!Visible)
            {
                return;
            }

            // The painter is created once, so later changes to FontName, FontSize, IsBold or
            // IsItalic do not reach it; only its colour is refreshed below.
            if (_textPainter == null)
            {
                _textPainter = canvas.GetStringPainter(string.Empty, FontName, FontSize, TextColor, isBold: IsBold, isItalic: IsItalic);
            }

            var x = X + xOffset;
            var y = Y + yOffset;

            UpdateTextAndBarRect(x, y);

            // Works on a copy so the fill can be trimmed while _barRect keeps the full extent for
            // the background and the border.
            var barRect = SKRect.Create(_barRect.Left, _barRect.Top, _barRect.Width, _barRect.Height);
            // With Auto, a 64×16 bar fills horizontally and a 16×64 bar fills vertically.
            var finalDirection = Direction != BarDirectionMethods.Auto ? Direction : Height >= Width ? BarDirectionMethods.Vertical : BarDirectionMethods.Horizonal;
            // A zero or negative range makes the ratio 0, so the fill collapses to nothing.
            var rangeValues = RangeMaxValue - RangeMinValue;

            if (finalDirection == BarDirectionMethods.Horizonal)
            {
                // Range 0..100 on a 16-pixel bar gives a ratio of 0.16, so Value 50 sets Right to
                // Left + 8; the value is not clamped, so values outside the range overshoot or
                // invert the fill.
                var valueToPixelRatio = rangeValues > 0 ? _barRect.Width / rangeValues : 0;
                barRect.Right = barRect.Left + (Value - RangeMinValue) * valueToPixelRatio;
            }
            else
            {
                var valueToPixelRatio = rangeValues > 0 ? _barRect.Height / rangeValues : 0;
                // Vertical fill grows upward from the bottom edge.
                barRect.Top = barRect.Bottom - (Value - RangeMinValue) * valueToPixelRatio;
            }

            if (BackgroundColor.Alpha > 0)
            {
                // The background covers only the bar area, not the text area of outer layouts.
                canvas.FillRectangle(_barRect, BackgroundColor, 0);
            }

            // Splitting the colour into HSL lets the gradient vary only the lightness.
            ActiveBarColor.ToHsl(out float hue, out float saturation, out float lightness);

            // The gradient runs from the bottom-right to the top-left corner of the filled area,
            // using 0.8× and 1.2× lightness and keeping the active alpha.
            using (var shader = SKShader.CreateLinearGradient(new SKPoint(barRect.Right, barRect.Bottom), new SKPoint(barRect.Left, barRect.Top), new SKColor[] { SKColor.FromHsl(hue, saturation, lightness * 0.8f, ActiveBarColor.Alpha), SKColor.FromHsl(hue, saturation, lightness * 1.2f, ActiveBarColor.Alpha), SKColor.FromHsl(hue, saturation, lightness * 0.8f, ActiveBarColor.Alpha), }, new float[] { .2f, 1, .2f }, SKShaderTileMode.Repeat))
            {
                canvas.FillRectangle(barRect, shader, 0);
            }
            if (BorderWidth > 0)
            {
                // The border outlines the full bar area, not just the filled part.
                canvas.DrawRectangle(_barRect, BorderColor, BorderWidth);
            }

            if (!HideValueText)
            {
                _textPainter.Color = ActiveTextColor;
                // Uses default float formatting; a null ValueUOM adds nothing to the string.
                var printedTextToBeDisplayed = Value.ToString() + ValueUOM;

                // A font size of 0 or less suppresses the text.
                if (FontSize > 0 && !string.IsNullOrWhiteSpace(printedTextToBeDisplayed))
                {
                    // The text is always centred inside _textRect; Alignment only decides where
                    // that rectangle sits.
                    canvas.DrawSimpleText(_textRect, printedTextToBeDisplayed, AlignmentMethods.Center, _textPainter);
                }
            }
        }
    }
}
