/*
 * Holds the JSON-serialized settings for a ring-style indicator of one telemetry value, defaulting
 * to the gear on a silver ring. Clone copies it, but the alert list stays shared.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SkiaSharp;
using TelemetryEngine;
using TelemetryRendering.Components.ValueIndicator;

namespace TelemetryRendering.Layouts.ComponentParams
{
    public class ValueIndicatorParams
    {
        [JsonProperty("ValueType")]
        public TelemetryValueTypes ValueType { get; set; } = TelemetryValueTypes.Gear;
        [JsonProperty("RingType")]
        public ValueIndicatorRingType RingType { get; set; } = ValueIndicatorRingType.Silver;
        /// <summary>
        /// With no initializer, this starts at the enum's zero value until the JSON supplies one.
        /// </summary>
        [JsonProperty("ValueSource")]
        public TelemetryValueSources ValueSource { get; set; }
        [JsonProperty("ValueColor")]
        public SKColorEx ValueColor { get; set; } = SKColors.White;
        [JsonProperty("BackgroundColor")]
        public SKColorEx BackgroundColor { get; set; } = SKColors.Black;
        [JsonProperty("PercentIndicatorColor")]
        public SKColorEx PercentIndicatorColor { get; set; } = SKColors.Transparent;
        [JsonProperty("InvertValue")]
        public bool InvertValue { get; set; }
        [JsonProperty("Alerts")]
        public List<TextValueAlertParams> Alerts { get; set; } = new List<TextValueAlertParams>();

        /// <summary>
        /// MemberwiseClone copies only the reference to Alerts, so changes to that list through the
        /// copy also show up in the source.
        /// </summary>
        public ValueIndicatorParams Clone()
        {
            return (ValueIndicatorParams)this.MemberwiseClone();
        }
    }
}
