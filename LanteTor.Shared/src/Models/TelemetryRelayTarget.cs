/*
 * JSON-serialised name and IP address string for one telemetry relay destination; the address is
 * not checked here.
 */
using Newtonsoft.Json;

namespace LanteTor.Shared.Models
{
    public class TelemetryRelayTarget
    {
        [JsonProperty("IPAddress")]
        public string IPAddress { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        public TelemetryRelayTarget() { }
    }
}
