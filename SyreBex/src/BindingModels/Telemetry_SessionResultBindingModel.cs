/*
 * Holds one driver's row in a session's results, with their fastest-lap breakdown, race time,
 * gaps, penalties and an optional per-lap history.
 */
using SyreBex.Enums;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SyreBex.BindingModels
{
  public class Telemetry_SessionResultBindingModel
  {
    #region Properties

    [JsonProperty("position")]
    public byte Position { get; set; }
    [JsonProperty("driverName")]
    public string DriverName { get; set; } = string.Empty;
    [JsonProperty("isPlayer")]
    public bool IsPlayer { get; set; }

    [JsonProperty("carName")]
    public string CarName { get; set; } = string.Empty;
    [JsonProperty("carClass")]
    public string CarClass { get; set; } = string.Empty;

    [JsonProperty("status")]
    public string Status { get; set; } = string.Empty;
    [JsonProperty("lapsCompleted")]
    public short LapsCompleted { get; set; }

    /// <summary>
    /// A short, so lap numbers top out at 32767.
    /// </summary>
    [JsonProperty("fastestLapNumber")]
    public short FastestLapNumber { get; set; }
    [JsonProperty("fastestLapTime")]
    public decimal FastestLapTime { get; set; }
    [JsonProperty("fastestLapSector1")]
    public decimal FastestLapSector1 { get; set; }
    [JsonProperty("fastestLapSector2")]
    public decimal FastestLapSector2 { get; set; }
    [JsonProperty("fastestLapSector3")]
    public decimal FastestLapSector3 { get; set; }
    [JsonProperty("fastestLapInvalid")]
    public bool FastestLapInvalid { get; set; }

    [JsonProperty("raceTime")]
    public decimal RaceTime { get; set; }
    [JsonProperty("raceTimeGapLeader")]
    public decimal RaceTimeGapLeader { get; set; }
    [JsonProperty("raceTimeGapAhead")]
    public decimal RaceTimeGapAhead { get; set; }

    /// <summary>
    /// Whole seconds only, stored as a ushort from 0 to 65535.
    /// </summary>
    [JsonProperty("penaltySeconds")]
    public ushort PenaltySeconds { get; set; }
    [JsonProperty("startingPosition")]
    public byte StartingPosition { get; set; }

    /// <summary>
    /// Unlike the lists on the session model, this list has no initializer, so it is null unless it
    /// is assigned or present in the JSON.
    /// </summary>
    [JsonProperty("driverLapData")]
    public List<Telemetry_SessionResultLapBindingModel> DriverLapData { get; set; }

    #endregion
  }
}
