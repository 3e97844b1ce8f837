/*
 * Seven ring styles for gauges, with None as zero and the default.
 */
namespace TelemetryRendering.Components.Gauge
{
    public enum GaugeRingType
    {
        None,
        Chrome,
        Silver,
        Charcoal,
        GreyWithDots,
        GreyPlain, 
        ThinChrome
    }
}
