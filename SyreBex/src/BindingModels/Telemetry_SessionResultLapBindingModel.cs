/*
 * Holds one lap in a driver's result history, with their position, lap time, gap to the leader and
 * whether the lap was invalid.
 */
using Newtonsoft.Json;

namespace SyreBex.BindingModels
{
  public class Telemetry_SessionResultLapBindingModel
  {
    #region Properties

    [JsonProperty("lap")]
    public short Lap { get; set; }
    [JsonProperty("position")]
    public byte Position { get; set; }
    [JsonProperty("lapTime")]
    public decimal LapTime { get; set; }
    [JsonProperty("gapLeader")]
    public decimal GapLeader { get; set; }
    [JsonProperty("invalid")]
    public bool Invalid { get; set; }

    #endregion
  }
}
