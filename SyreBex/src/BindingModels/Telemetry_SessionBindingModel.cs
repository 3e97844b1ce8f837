/*
 * Describes one telemetry session in camel-case JSON. It carries the device, app and game
 * identifiers, the session setup, the car's starting setup, and two nested lists: one with per-lap
 * records for the player and one with the final results. Most strings and both lists start as
 * empty values rather than null, so a freshly built instance can be filled in and serialized
 * without null checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace SyreBex.BindingModels
{
  public class Telemetry_SessionBindingModel
  {
    #region Properties

    [JsonProperty("deviceID")]
    public string DeviceID { get; set; }

    [JsonProperty("application")]
    public string ApplicationName { get; set; }
    
    [JsonProperty("appVersion")]
    public string AppVersion { get; set; }
    [JsonProperty("gameVersion")]
    public string GameVersion { get; set; }
    [JsonProperty("gameInterface")]
    public string GameInterfaceCode { get; set; }
    /// <summary>
    /// Stays Guid.Empty unless it is assigned. The lap model can build its checksum from a session
    /// Guid, so this value needs to be set before laps are checksummed with it.
    /// </summary>
    [JsonProperty("sessionGUID")]
    public Guid SessionGUID { get; set; } = Guid.Empty;
    /// <summary>
    /// Two timestamps are carried separately, and nothing in this class converts between them.
    /// </summary>
    [JsonProperty("dateTime")]
    public DateTime DateTime { get; set; }
    [JsonProperty("dateTimeUTC")]
    public DateTime DateTimeUTC { get; set; }
    [JsonProperty("playerName")]
    public string PlayerName { get; set; } = string.Empty;

    /// <summary>
    /// A byte, so it holds 0 to 255; this class attaches no meaning to the values.
    /// </summary>
    [JsonProperty("sessionType")]
    public byte SessionType { get; set; }
    [JsonProperty("trackID")]
    public int TrackID { get; set; }
    [JsonProperty("trackName")]
    public string TrackName { get; set; } = string.Empty;

    [JsonProperty("trackLen")]
    public decimal TrackLen { get; set; }
    [JsonProperty("trackVarID")]
    public int TrackVarID { get; set; }
    [JsonProperty("trackVar")]
    public string TrackVar { get; set; } = string.Empty;
    
    /// <summary>
    /// The lap count is a short with a maximum of 32767, and the minute count is an int.
    /// </summary>
    [JsonProperty("sessionDurationLaps")]
    public short SessionDurationLaps { get; set; }
    [JsonProperty("sessionDurationMins")]
    public int SessionDurationMins { get; set; }
    [JsonProperty("lapsCompleted")]
    public short LapsCompleted { get; set; }
    /// <summary>
    /// The position and player-count fields are bytes, so each is limited to 0 to 255.
    /// </summary>
    [JsonProperty("positionStart")]
    public byte PositionStart { get; set; }
    [JsonProperty("positionFinish")]
    public byte PositionFinish { get; set; }
    [JsonProperty("numPlayersStart")]
    public byte NumPlayersStart { get; set; }
    [JsonProperty("numPlayersFinish")]
    public byte NumPlayersFinish { get; set; }
    

    [JsonProperty("abs")]
    public bool ABS { get; set; }
    [JsonProperty("tc")]
    public bool TC { get; set; }
    [JsonProperty("esc")]
    public bool ESC { get; set; }
    
    [JsonProperty("startingTempAmbient")]
    public decimal StartingTempAmbient { get; set; }
    [JsonProperty("startingTempTrack")]
    public decimal StartingTempTrack { get; set; }

    [JsonProperty("startingFuelLevel")]
    public decimal StartingFuelLevel { get; set; }
    
    [JsonProperty("startingWingFront")]
    public decimal StartingWingFront { get; set; }
    [JsonProperty("startingWingRear")]
    public decimal StartingWingRear { get; set; }
    
    [JsonProperty("startingRideHeightFL")]
    public decimal StartingRideHeightFL { get; set; }
    [JsonProperty("startingRideHeightFR")]
    public decimal StartingRideHeightFR { get; set; }
    [JsonProperty("startingRideHeightRL")]
    public decimal StartingRideHeightRL { get; set; }
    [JsonProperty("startingRideHeightRR")]
    public decimal StartingRideHeightRR { get; set; }
    
    [JsonProperty("startingTyrePressureFL")]
    public decimal StartingTyrePressureFL { get; set; }
    [JsonProperty("startingTyrePressureFR")]
    public decimal StartingTyrePressureFR { get; set; }
    [JsonProperty("startingTyrePressureRL")]
    public decimal StartingTyrePressureRL { get; set; }
    [JsonProperty("startingTyrePressureRR")]
    public decimal StartingTyrePressureRR { get; set; }

    [JsonProperty("startingTyreTempFL")]
    public decimal StartingTyreTempFL { get; set; }
    [JsonProperty("startingTyreTempFR")]
    public decimal StartingTyreTempFR { get; set; }
    [JsonProperty("startingTyreTempRL")]
    public decimal StartingTyreTempRL { get; set; }
    [JsonProperty("startingTyreTempRR")]
    public decimal StartingTyreTempRR { get; set; }

    [JsonProperty("carID")]
    public string CarID { get; set; } = string.Empty;
    [JsonProperty("carName")]
    public string CarName { get; set; } = string.Empty;
    [JsonProperty("carClassID")]
    public string CarClassID { get; set; } = string.Empty;
    [JsonProperty("carClass")]
    public string CarClass { get; set; } = string.Empty;
    /// <summary>
    /// This is typed as object, so it serializes as whatever runtime value it holds. When
    /// Newtonsoft.Json reads it back, it gives a primitive or a JToken rather than a specific
    /// class.
    /// </summary>
    [JsonProperty("carPerformanceRating")]
    public object CarPerformanceRating { get; set; }

    [JsonProperty("chequeredFlag")]
    public bool ChequeredFlag { get; set; }

    /// <summary>
    /// Starts as an empty list, so laps can be added straight away.
    /// </summary>
    [JsonProperty("lapData")]
    public List<Telemetry_SessionLapBindingModel> LapData { get; set; } = new List<Telemetry_SessionLapBindingModel>();

    /// <summary>
    /// Also starts empty, so appending results never meets a null list.
    /// </summary>
    [JsonProperty("resultsData")]
    public List<Telemetry_SessionResultBindingModel> ResultsData { get; set; } = new List<Telemetry_SessionResultBindingModel>();

    #endregion
  }
}
