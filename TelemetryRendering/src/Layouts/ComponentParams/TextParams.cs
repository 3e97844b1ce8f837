using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using TelemetryRendering.Components;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Display settings for the text widget, stored as JSON under the names in each JsonProperty
    /// attribute. With ValueType None the fixed Text is shown, otherwise the telemetry value.
    /// </summary>
    public class TextParams
    {
        [JsonProperty("ValueType")]
        public TelemetryValueTypes ValueType { get; set; } = TelemetryValueTypes.None;
        [JsonProperty("ValueSource")]
        public TelemetryValueSources ValueSource { get; set; } = TelemetryValueSources.CurrentValue;
        [JsonProperty("Text")]
        public string Text { get; set; }
        /// <summary>
        /// White by default, so a new text shows on the dark page backgrounds.
        /// </summary>
        [JsonProperty("TextColor")]
        public SKColorEx TextColor { get; set; } = SKColors.White;
        /// <summary>
        /// Null means no background is painted.
        /// </summary>
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; }
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; }
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; }
        [JsonProperty("Chamfer")]
        public int Chamfer { get; set; }
        /// <summary>
        /// Zero or less lets the widget size the font from its own height.
        /// </summary>
        [JsonProperty("FontSize")]
        public int FontSize { get; set; }
        /// <summary>
        /// Null falls back to the default font.
        /// </summary>
        [JsonProperty("FontType")]
        public TextFontTypes? FontType { get; set; }
        [JsonProperty("TextAlignment")]
        public AlignmentMethods TextAlignment { get; set; } = AlignmentMethods.Center;
        [JsonProperty("IsBold")]
        public bool IsBold { get; set; }
        [JsonProperty("IsItalic")]
        public bool IsItalic { get; set; }
        [JsonProperty("ShrinkToFit")]
        public bool ShrinkToFit { get; set; }
        [JsonProperty("InvertValue")]
        public bool InvertValue { get; set; }
        [JsonProperty("PostfixType")]
        public TextPostfixTypes PostfixType { get; set; } = TextPostfixTypes.None;
        /// <summary>
        /// Starts empty rather than null, so a new instance can be iterated without a null check.
        /// </summary>
        [JsonProperty("Alerts")]
        public List<TextValueAlertParams> Alerts { get; set; } = new List<TextValueAlertParams>();

        /// <summary>
        /// Returns a copy with its own alert list and alert objects, because the alert editors write
        /// into the alerts they are given; the SKColorEx objects are shared.
        /// </summary>
        public TextParams Clone()
        {
            TextParams C = (TextParams)this.MemberwiseClone();
            C.Alerts = Alerts?.Select(e => e.Clone()).ToList();
            return C;
        }
    }
}
