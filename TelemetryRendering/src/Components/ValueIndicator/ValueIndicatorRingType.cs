/*
 * Matches GaugeRingType's first six members and values, without ThinChrome.
 */
namespace TelemetryRendering.Components.ValueIndicator
{
    public enum ValueIndicatorRingType
    {
        None,
        Chrome,
        Silver,
        Charcoal,
        GreyWithDots,
        GreyPlain
    }
}
