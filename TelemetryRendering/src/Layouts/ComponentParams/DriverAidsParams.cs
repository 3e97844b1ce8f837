using System.Collections.Generic;
using Newtonsoft.Json;
using SkiaSharp;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the driver aids widget, stored as JSON under the names in each
    /// JsonProperty attribute. The colour defaults are the ones the widget itself starts with.
    /// </summary>
    public class DriverAidsParams
    {
        /// <summary>
        /// Starts empty; the widget fills an empty list, or one with nothing visible, with all
        /// eight aids.
        /// </summary>
        [JsonProperty("DriverAids")]
        public List<DriverAidParams> DriverAids { get; set; } = new List<DriverAidParams>();
        [JsonProperty("ActiveBackgroundColor")]
        public SKColorEx ActiveBackgroundColor { get; set; } = SKColors.GreenYellow;
        [JsonProperty("ActiveTextColor")]
        public SKColorEx ActiveTextColor { get; set; } = SKColors.Green;
        [JsonProperty("AvailableBackgroundColor")]
        public SKColorEx AvailableBackgroundColor { get; set; } = SKColors.Black;
        [JsonProperty("AvailableTextColor")]
        public SKColorEx AvailableTextColor { get; set; } = new SKColor(204, 204, 0);
        [JsonProperty("InactiveBackgroundColor")]
        public SKColorEx InactiveBackgroundColor { get; set; } = SKColors.Black;
        [JsonProperty("InactiveTextColor")]
        public SKColorEx InactiveTextColor { get; set; } = new SKColor(122, 122, 122);
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = new SKColor(204, 204, 204);
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; } = 1;
    }
}
