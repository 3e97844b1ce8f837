using Newtonsoft.Json;
using TelemetryRendering.Components.TrackMapping;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the track map, stored as JSON under the names in each JsonProperty
    /// attribute. The two modes also change at run time through the map's toggle buttons.
    /// </summary>
    public class TrackMapParams
    {
        [JsonProperty("MapViewMode")]
        public TrackMapViewMode MapViewMode { get; set; } = TrackMapViewMode.FullMap;
        [JsonProperty("DriverLabelMode")]
        public TrackMapLabelMode DriverLabelMode { get; set; } = TrackMapLabelMode.None;
        [JsonProperty("ShowMapModeToggle")]
        public bool ShowMapModeToggle { get; set; } = true;
        [JsonProperty("ShowLabelModeToggle")]
        public bool ShowLabelModeToggle { get; set; } = true;
        [JsonProperty("ShowTrackName")]
        public bool ShowTrackName { get; set; } = true;
    }
}
