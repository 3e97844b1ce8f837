using System.Collections.Generic;
using Newtonsoft.Json;
using SkiaSharp;
using TelemetryRendering.Components.ShiftIndicator;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the shift light bar, stored as JSON under the names in each
    /// JsonProperty attribute.
    /// </summary>
    public class ShiftIndicatorParams
    {
        [JsonProperty("LightStyle")]
        public ShiftIndicatorLightStyle LightStyle { get; set; } = ShiftIndicatorLightStyle.LEDRectangle;
        /// <summary>
        /// Starts empty rather than null; with no lights the widget builds its own green to red
        /// row, one light per multiple of its aspect ratio.
        /// </summary>
        [JsonProperty("Lights")]
        public List<ShiftIndicatorLightParams> Lights { get; set; } = new List<ShiftIndicatorLightParams>();
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; } = SKColors.Black;
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.DataGrid_Border;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; } = 1;
    }
}
