using Newtonsoft.Json;
using TelemetryRendering.Components.RPMIndicator;

namespace TelemetryRendering.Layouts.ComponentParams
{
    /// <summary>
    /// Parameter object for analog tachos in page elements
    /// </summary>
    public class AnalogTachoParams
    {
        /// <summary>
        /// With no initialiser, TachoStyle takes the full face, the enum default of zero.
        /// </summary>
        [JsonProperty("TachoStyle")]
        public AnalogTachoStyle TachoStyle { get; set; }

        [JsonProperty("SpeedoStyle")]
        public AnalogTachoSpeedoStyle SpeedoStyle { get; set; } = AnalogTachoSpeedoStyle.Speed;

        [JsonProperty("GearStyle")]
        public AnalogTachoGearStyle GearStyle { get; set; } = AnalogTachoGearStyle.Gear;

        [JsonProperty("ShiftIndicatorStyle")]
        public AnalogTachoShiftIndicatorStyle ShiftIndicatorStyle { get; set; } = AnalogTachoShiftIndicatorStyle.LED;

        /// <summary>
        /// SweepLength is in degrees, measured clockwise from StartAngle; the editor keeps it
        /// between 30 and 360.
        /// </summary>
        [JsonProperty("SweepLength")]
        public int SweepLength { get; set; } = 270;

        [JsonProperty("StartAngle")]
        public int StartAngle { get; set; }

        /// <summary>
        /// Null draws the face untinted.
        /// </summary>
        [JsonProperty("FaceTintColor")]
        public SKColorEx FaceTintColor { get; set; }

        [JsonProperty("ShowUOM")]
        public bool ShowUOM { get; set; } = true;
    }
}
