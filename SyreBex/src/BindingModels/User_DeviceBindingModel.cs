/*
 * Describes a user's device, such as its OS and display metrics, for JSON exchange, with
 * validation on the id and description.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using SyreBex.Enums;

namespace SyreBex.BindingModels
{
  public class User_DeviceBindingModel
  {
    #region Properties

    [Required]
    [JsonProperty("DeviceID")]
    public string DeviceID { get; set; }

    /// <summary>
    /// [Required] rejects empty strings by default, so the "" default fails validation until a real
    /// description is set.
    /// </summary>
    [Required]
    [JsonProperty("Description")]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer, unlike the other strings here, so it stays null when it is not supplied.
    /// </summary>
    [JsonProperty("DisplayName")]
    public string DisplayName { get; set; }
    [JsonProperty("OSName")]
    public string OSName { get; set; } = string.Empty;
    [JsonProperty("OSVersion")]
    public string OSVersion { get; set; } = string.Empty;
    [JsonProperty("DisplayWidth")]
    public int DisplayWidth { get; set; }
    [JsonProperty("DisplayHeight")]
    public int DisplayHeight { get; set; }
    [JsonProperty("DisplayDensity")]
    public decimal DisplayDensity { get; set; }
    [JsonProperty("DeviceIdiom")]
    public string DeviceIdiom { get; set; } = string.Empty;

    #endregion
  }
}
