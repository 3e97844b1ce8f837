/*
 * Adds a bar colour, a decimal Value and MaxSpeed to the layout entity.
 */
using SkiaSharp;

namespace TelemetryRendering.LayoutEntities
{
    public interface IRPMBarEntity : ILayoutEntity
    {
        SKColor BarColor {get;set;}
        decimal Value { get; set; }
        decimal MaxSpeed { get; set; }
    }
}
