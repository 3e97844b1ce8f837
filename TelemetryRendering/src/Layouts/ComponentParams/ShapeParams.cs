using Newtonsoft.Json;
using TelemetryRendering.Components.Background;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the background shape widget, stored as JSON under the names in each
    /// JsonProperty attribute.
    /// </summary>
    public class ShapeParams
    {
        [JsonProperty("Shape")]
        public ShapeType Shape { get; set; } = ShapeType.Rectangle;
        /// <summary>
        /// A dark fill by default, so a new shape stands out from the default page background.
        /// </summary>
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; } = Skins.DataGrid_BG;
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = Skins.DataGrid_Border;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; } = 1;
        /// <summary>
        /// Rotation in whole degrees; the editor also reads it to draw the selection rotated.
        /// </summary>
        [JsonProperty("Angle")]
        public int Angle { get; set; }
        [JsonProperty("Chamfer")]
        public int Chamfer { get; set; }
    }
}
