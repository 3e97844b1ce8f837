/*
 * Five comparisons, GreaterThan zero through LessThan four, in declaration order.
 */
namespace TelemetryRendering.Components
{
    public enum TelemetryValueAlertComparer
    {
        GreaterThan,
        GreaterThanOrEqual,
        Equal,
        LessThanOrEqual,
        LessThan
    }
}
