/*
 * Holds the JSON-serialized settings for a bar display of one telemetry value: colours, border
 * width, text alignment, inversion and a list of alerts. Properties left out of the JSON keep the
 * defaults set here.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SkiaSharp;
using TelemetryEngine;
using TelemetryRendering.Components.ValueIndicator;

namespace TelemetryRendering.Layouts.ComponentParams
{
    public class ValueBarParams
    {

        [JsonProperty("ValueType")]
        public TelemetryValueTypes ValueType { get; set; } = TelemetryValueTypes.BrakePct;
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; }
        [JsonProperty("BorderColor")]
        public SKColorEx BorderColor { get; set; } = SKColors.LightGray;
        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; } = 1;
        [JsonProperty("BarColor")]
        public SKColorEx BarColor { get; set; } = SKColors.Green;
        [JsonProperty("TextColor")]
        public SKColorEx TextColor { get; set; } = SKColors.White;
        [JsonProperty("TextAlignment")]
        public AlignmentMethods TextAlignment { get; set; } = AlignmentMethods.Bottom;
        /// <summary>
        /// Left unset, this is false.
        /// </summary>
        [JsonProperty("InvertValue")]
        public bool InvertValue { get; set; }
        [JsonProperty("Alerts")]
        public List<TextValueAlertParams> Alerts { get; set; } = new List<TextValueAlertParams>();

        /// <summary>
        /// The copy is shallow, so the copy and the source share one Alerts list: adding or
        /// removing an alert through either one changes both.
        /// </summary>
        public ValueBarParams Clone()
        {
            return (ValueBarParams)this.MemberwiseClone();
        }

    }
}
