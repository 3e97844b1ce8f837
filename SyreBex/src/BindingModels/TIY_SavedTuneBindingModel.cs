/*
 * Describes a saved tune as it is exchanged in JSON, with validation attributes that are checked
 * when data-annotation validation runs on it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using SyreBex.Enums;

namespace SyreBex.BindingModels
{
  public class TIY_SavedTuneBindingModel
  {
    #region Properties

    [Required]
    [JsonProperty("TuneID")]
    public Guid TuneID { get; set; }
    [Required]
    [JsonProperty("deviceID")]
    public string DeviceID { get; set; }
    /// <summary>
    /// AllowEmptyStrings = false makes the default "" fail validation, so a non-empty name of at
    /// most 128 characters must be set.
    /// </summary>
    [JsonProperty("TuneName")]
    [Required(AllowEmptyStrings = false)]
    [StringLength(128)]
    public string TuneName { get; set; } = "";
    [Required]
    [JsonProperty("AppVersion")]
    public string AppVersion { get; set; }
    /// <summary>
    /// The JSON name "GameInterface" maps to SourceGameID, a string that is separate from the
    /// integer GameID below.
    /// </summary>
    [Required]
    [JsonProperty("GameInterface")]
    public string SourceGameID { get; set; }
    /// <summary>
    /// For a non-nullable value type like this int, [Required] is met by the default 0, so a
    /// missing JSON field still validates.
    /// </summary>
    [Required]
    [JsonProperty("TuneDataVersion")]
    public int TuneDataVersion { get; set; }
    [Required]
    [JsonProperty("CreatedDateTimeUTC")]
    public DateTime CreatedDateTimeUTC { get; set; }
    [Required]
    [JsonProperty("LastUsedDateTimeUTC")]
    public DateTime LastUsedDateTimeUTC { get; set; }
    [Required]
    [JsonProperty("LastUpdatedDateTimeUTC")]
    public DateTime LastUpdatedDateTimeUTC { get; set; }
    [Required]
    [JsonProperty("CarID")]
    public string CarID { get; set; }
    [Required]
    [JsonProperty("GameID")]
    public int GameID { get; set; }
    [Required]
    [JsonProperty("SerialisedTuneData")]
    public string SerialisedTuneData { get; set; }
    [JsonProperty("SerialisedCalculatedTuneResult")]
    public string SerialisedCalculatedTuneResult { get; set; }
    /// <summary>
    /// The validation allows at most 64 characters.
    /// </summary>
    [Required]
    [JsonProperty("MD5Hash")]
    [StringLength(64)]
    public string MD5Hash { get; set; }
    /// <summary>
    /// This is the only nullable date here, so it may be absent or null.
    /// </summary>
    [JsonProperty("DeletedDateTimeUTC")]
    public DateTime? DeletedDateTimeUTC { get; set; }
    [JsonProperty("ChassisState")]
    public TIY_TuneState ChassisState { get; set; }
    [JsonProperty("GearState")]
    public TIY_TuneState GearState { get; set; }

    #endregion
  }
}
