/*
 * Three view modes; FullMap is zero and therefore the default.
 */
namespace TelemetryRendering.Components.TrackMapping
{
    public enum TrackMapViewMode
    {
        FullMap,
        TrackPlayer_NoOrientation,
        TrackPlayer_PlayerOrientation
    }

}
