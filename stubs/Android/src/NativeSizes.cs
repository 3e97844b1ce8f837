// Part of the stand-in for the Android platform of Xamarin.Forms: the size a native Android view
// asks for, which Xamarin.Forms lays controls out by (IPlatformServices.GetNativeSize). Text is
// measured with SkiaSharp in the control's font family (the system's fallback when the family is
// not installed; about half an em per character when no font measures it), in device-independent
// units; the paddings and minimum sizes are those of Android's standard widgets. Other views
// take the room they are given where it is bounded and nothing where it is not, as a plain
// Android view does.
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Turns a control into the size its native Android view would ask for: text controls go
    /// through Text, which sets a SkiaSharp paint to the cached Typeface and the font size (14 when
    /// none is set), splits the text at newlines or, for wrapping controls under a bounded width,
    /// breaks it with Wrap, trims it to MaxLines, and adds padding and minimum sizes. Field adds
    /// the fixed field padding and touch-target minimums for input controls. Switches, checkboxes
    /// and similar widgets get fixed sizes, and other views get whatever bounded constraint Bounded
    /// passes through.
    /// </summary>
    internal static class NativeSizes
    {
        private const double dblTouchSize = 48;

        private static readonly Dictionary<(string, FontAttributes), SKTypeface> _typefaces = new Dictionary<(string, FontAttributes), SKTypeface>();

        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            switch (view)
            {
                case Label label:
                    return Text(TextOf(label), label.FontFamily, label.FontAttributes, label.FontSize, label.Padding,
                        label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap,
                        label.MaxLines, label.LineHeight, widthConstraint, 0, 0);
                case Button button:
                    Thickness buttonPadding = button.Padding == default(Thickness) ? new Thickness(16, 8) : button.Padding;
                    return Text(button.Text, button.FontFamily, button.FontAttributes, button.FontSize, buttonPadding,
                        false, -1, -1, widthConstraint, 64, dblTouchSize);
                case Entry entry:
                    return Field(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontFamily, entry.FontAttributes, entry.FontSize, false, widthConstraint);
                case Editor editor:
                    return Field(string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text, editor.FontFamily, editor.FontAttributes, editor.FontSize, true, widthConstraint);
                case SearchBar searchBar:
                    SizeRequest field = Field(string.IsNullOrEmpty(searchBar.Text) ? searchBar.Placeholder : searchBar.Text, searchBar.FontFamily, searchBar.FontAttributes, searchBar.FontSize, false, widthConstraint);
                    return new SizeRequest(new Size(field.Request.Width + dblTouchSize, field.Request.Height));
                case Picker picker:
                    string strShown = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : picker.Title;
                    return Field(strShown, picker.FontFamily, picker.FontAttributes, picker.FontSize, false, widthConstraint);
                case DatePicker datePicker:
                    return Field(datePicker.Date.ToString(datePicker.Format), datePicker.FontFamily, datePicker.FontAttributes, datePicker.FontSize, false, widthConstraint);
                case TimePicker timePicker:
                    return Field(DateTime.Today.Add(timePicker.Time).ToString(timePicker.Format), timePicker.FontFamily, timePicker.FontAttributes, timePicker.FontSize, false, widthConstraint);
                case Switch _:
                    return new SizeRequest(new Size(58, dblTouchSize));
                case CheckBox _:
                case ActivityIndicator _:
                    return new SizeRequest(new Size(dblTouchSize, dblTouchSize));
                case Slider _:
                case Stepper _:
                    return new SizeRequest(new Size(Bounded(widthConstraint, 96), dblTouchSize));
                case ProgressBar _:
                    return new SizeRequest(new Size(Bounded(widthConstraint, 0), 16));
                case Image _:
                case ImageButton _:
                    // Images are not decoded here, so they bring no size of their own.
                    return new SizeRequest(new Size(0, 0));
                default:
                    return new SizeRequest(new Size(Bounded(widthConstraint, 0), Bounded(heightConstraint, 0)));
            }
        }

        private static double Bounded(double dblConstraint, double dblOtherwise)
        {
            return double.IsPositiveInfinity(dblConstraint) ? dblOtherwise : dblConstraint;
        }

        private static string TextOf(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(e => e.Text));
            return label.Text;
        }

        /// <summary>
        /// An input field (EditText): its text or hint with Android's field padding, at least a
        /// touch target high.
        /// </summary>
        private static SizeRequest Field(string strText, string strFontFamily, FontAttributes attributes, double dblFontSize, bool bWrap, double widthConstraint)
        {
            return Text(strText, strFontFamily, attributes, dblFontSize, new Thickness(4, 12), bWrap, -1, -1, widthConstraint, dblTouchSize, dblTouchSize);
        }

        private static SizeRequest Text(string strText, string strFontFamily, FontAttributes attributes, double dblFontSize, Thickness padding,
            bool bWrap, int iMaxLines, double dblLineHeight, double widthConstraint, double dblMinWidth, double dblMinHeight)
        {
            strText = strText ?? string.Empty;
            using (SKPaint paint = new SKPaint())
            {
                paint.Typeface = Typeface(strFontFamily, attributes);
                paint.TextSize = (float)(dblFontSize > 0 ? dblFontSize : 14);

                Func<string, double> width = s =>
                {
                    double dblWidth = paint.MeasureText(s);
                    return dblWidth > 0 || s.Length == 0 ? dblWidth : s.Length * paint.TextSize * 0.5;
                };

                double dblMaxText = widthConstraint - padding.HorizontalThickness;
                List<string> lines = bWrap && !double.IsPositiveInfinity(widthConstraint)
                    ? Wrap(strText, Math.Max(dblMaxText, 0), width)
                    : strText.Split('\n').ToList();
                if (iMaxLines > 0 && lines.Count > iMaxLines)
                    lines = lines.Take(iMaxLines).ToList();

                double dblLine = paint.FontSpacing > 0 ? paint.FontSpacing : paint.TextSize * 1.2;
                if (dblLineHeight > 0)
                    dblLine *= dblLineHeight;

                double dblTextWidth = lines.Count == 0 ? 0 : lines.Max(width);
                if (!double.IsPositiveInfinity(widthConstraint))
                    dblTextWidth = Math.Min(dblTextWidth, Math.Max(dblMaxText, 0));

                var size = new Size(
                    Math.Max(Math.Ceiling(dblTextWidth + padding.HorizontalThickness), dblMinWidth),
                    Math.Max(Math.Ceiling(Math.Max(lines.Count, 1) * dblLine + padding.VerticalThickness), dblMinHeight));
                return new SizeRequest(size);
            }
        }

        /// <summary>
        /// The system's typeface for the family and attributes, looked up once.
        /// </summary>
        private static SKTypeface Typeface(string strFontFamily, FontAttributes attributes)
        {
            lock (_typefaces)
            {
                if (_typefaces.TryGetValue((strFontFamily, attributes), out SKTypeface typeface))
                    return typeface;
                typeface = SKTypeface.FromFamilyName(strFontFamily,
                    attributes.HasFlag(FontAttributes.Bold) ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
                    SKFontStyleWidth.Normal,
                    attributes.HasFlag(FontAttributes.Italic) ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright) ?? SKTypeface.Default;
                _typefaces[(strFontFamily, attributes)] = typeface;
                return typeface;
            }
        }

        /// <summary>
        /// Breaks each paragraph of strText into lines no wider than dblMaxWidth, at spaces where
        /// it can and inside a word that alone is wider.
        /// </summary>
        private static List<string> Wrap(string strText, double dblMaxWidth, Func<string, double> width)
        {
            var lines = new List<string>();
            foreach (string strParagraph in strText.Split('\n'))
            {
                string strLine = string.Empty;
                foreach (string strWord in strParagraph.Split(' '))
                {
                    string strCandidate = strLine.Length == 0 ? strWord : strLine + " " + strWord;
                    if (width(strCandidate) <= dblMaxWidth)
                    {
                        strLine = strCandidate;
                        continue;
                    }
                    if (strLine.Length > 0)
                        lines.Add(strLine);
                    strLine = strWord;
                    while (strLine.Length > 1 && width(strLine) > dblMaxWidth)
                    {
                        int iFit = 1;
                        while (iFit < strLine.Length && width(strLine.Substring(0, iFit + 1)) <= dblMaxWidth)
                            iFit++;
                        lines.Add(strLine.Substring(0, iFit));
                        strLine = strLine.Substring(iFit);
                    }
                }
                lines.Add(strLine);
            }
            return lines;
        }
    }
}
