/*
 * Five label choices; None is zero and therefore the default.
 */
namespace TelemetryRendering.Components.TrackMapping
{
    public enum TrackMapLabelMode
    {
        None,
        PlayerLeader_Short,
        PlayerLeader_Long,
        All_Short,
        All_Long
    }
}
