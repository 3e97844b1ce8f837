/*
 * Holds the JSON-mapped settings for an analog speedometer element, where keys missing from the
 * JSON keep the initial values set here, such as a maximum speed of 320. Clone gives a shallow
 * copy.
 */
using Newtonsoft.Json;
using SkiaSharp;
using TelemetryRendering.Components.RPMIndicator;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Parameter object for analog speedos in page elements
    /// </summary>
    public class AnalogSpeedoParams
    {
        [JsonProperty("SpeedoStyle")]
        public AnalogSpeedoStyle SpeedoStyle { get; set; }

        [JsonProperty("GearStyle")]
        public AnalogSpeedoGearStyle GearStyle { get; set; } = AnalogSpeedoGearStyle.Gear;

        [JsonProperty("SpeedIndicatorStyle")]
        public AnalogSpeedIndicatorStyle SpeedIndicatorStyle { get; set; } = AnalogSpeedIndicatorStyle.Speed;

        /// <summary>
        /// The JSON key "ShiftLightStyle" differs from the property name, so saved layouts must use
        /// that key.
        /// </summary>
        [JsonProperty("ShiftLightStyle")]
        public AnalogSpeedoShiftIndicatorStyle ShiftIndicatorStyle { get; set; } = AnalogSpeedoShiftIndicatorStyle.LED;

        [JsonProperty("SweepLength")]
        public int SweepLength { get; set; } = 270;

        [JsonProperty("StartAngle")]
        public int StartAngle { get; set; }

        [JsonProperty("FaceTintColor")]
        public SKColorEx FaceTintColor { get; set; }

        [JsonProperty("ShowUOM")]
        public bool ShowUOM { get; set; } = true;

        [JsonProperty("MaxSpeedKPH")]
        public int MaxSpeedKPH { get; set; } = 320;

        public AnalogSpeedoParams Clone()
        {
            // The copy is shallow, so the clone and the original share the same FaceTintColor
            // instance.
            return (AnalogSpeedoParams)MemberwiseClone();
        }

    }
}
