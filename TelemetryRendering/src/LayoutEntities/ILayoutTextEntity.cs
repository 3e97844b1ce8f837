/*
 * Adds text and its styling to the layout entity contract: alignment, font settings,
 * shrink-to-fit, colours, border width and padding, every one settable.
 */
using SkiaSharp;

namespace TelemetryRendering.LayoutEntities
{
    public interface ILayoutTextEntity : ILayoutEntity
    {
        AlignmentMethods Alignment { get; set; }
        float FontSize { get; set; }
        string FontName { get; set; }
        bool IsBold { get; set; }
        bool IsItalic { get; set; }
        bool IsStrikeThru { get; set; }
        bool ShrinkToFit { get; set; }
        string Value { get; set; }
        SKColor BackgroundColor { get; set; }
        SKColor BorderColor { get; set; }
        int BorderWidth { get; set; }
        SKColor TextColor { get; set; }
        Padding Padding { get; set; }
    }
}
