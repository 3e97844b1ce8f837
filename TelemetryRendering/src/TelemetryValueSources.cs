/*
 * Picks whether a shown value is live or the session minimum or maximum.
 */
namespace TelemetryRendering
{
    public enum TelemetryValueSources
    {
        CurrentValue = 0,
        SessionMinimumValue = 1,
        SessionMaximumValue = 2
    }
}
