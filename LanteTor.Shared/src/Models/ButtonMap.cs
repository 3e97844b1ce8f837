/*
 * Describes how a button input is assigned to a function. An assignment names its source, function
 * and button group, and holds its mapping as an untyped object: either a telemetry button map or
 * the JSON object form, which GetMappingAs_Telemetry converts back. ButtonMapItem pairs display
 * names with the assignment they describe. The two map classes hold either a local controller
 * button or a game's telemetry button flags.
 */
using System;
using TelemetryInterfaces.ButtonMappings;
using TelemetryEngine.Telemetry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelemetryInterfaces;

namespace LanteTor.Shared.Models
{
    public class ButtonMapAssignment
    {
        [JsonProperty("Source")]
        public ButtonMapInputSource Source { get; set; }

        [JsonProperty("Function")]
        public ButtonMapFunctionTypes Function { get; set; }

        [JsonProperty("Mapping")]
        public Object RawMappingObject { get; set; }

        [JsonProperty("ButtonGroup")]
        public int ButtonGroup { get; set; } = 0;  

        /// <summary>
        /// The mapping as telemetry button flags: the input state it was made from, or the JSON
        /// object it became once the settings were loaded. Null for any other mapping.
        /// </summary>
        public ButtonMap_Telemetry GetMappingAs_Telemetry()
        {
            // A live instance is returned as is, so changes to the result also change this
            // assignment.
            if (RawMappingObject is ButtonMap_Telemetry telemetryMap) return telemetryMap;
            // Each call converts again and yields a fresh object; edits to it are not written back
            // to RawMappingObject, which keeps the JObject.
            if (RawMappingObject is JObject jMapping) return jMapping.ToObject<ButtonMap_Telemetry>();
            return null;
        }
    }

    public class ButtonMapItem
    {
        public string SourceName { get; set; }
        public string ButtonName { get; set; }
        public string FunctionName { get; set; }
        /// <summary>
        /// Links the display row back to the assignment its names were taken from.
        /// </summary>
        public ButtonMapAssignment Tag { get; set; }
    }

    public class ButtonMap_LocalMachine
    {
        [JsonProperty("ControllerID")]
        public Guid ControllerID { get; set; }

        [JsonProperty("ButtonCode")]
        public int ButtonCode { get; set; }

        [JsonProperty("ButtonValue")]
        public int ButtonValue { get; set; }

        [JsonProperty("ControllerName")]
        public string ControllerName { get; set; } = string.Empty;

        [JsonProperty("ButtonName")]
        public string ButtonName { get; set; } = string.Empty;

        [JsonProperty("ButtonValueName")]
        public string ButtonValueName { get; set; } = string.Empty;
    }

    public class ButtonMap_Telemetry
    {
        [JsonProperty("GameInterface")]
        public GameInterfaces GameInterface { get; set; }

        [JsonProperty("ControllerButtonFlags")]
        public long ControllerButtonFlags { get; set; }

        [JsonProperty("GameName")]
        public string GameName { get; set; } = string.Empty;

        [JsonProperty("ButtonName")]
        public string ButtonName { get; set; } = string.Empty;
    }
}
