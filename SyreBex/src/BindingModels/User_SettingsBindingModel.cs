/*
 * Holds the user's unit-of-measure choices for fuel, pressure, speed and temperature, each an enum
 * with its own JSON name.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using SyreBex.Enums;

namespace SyreBex.BindingModels
{
  public class User_SettingsBindingModel
  {
    #region Properties
    
    [JsonProperty("uom_Fuel")]
    public UOM_Method_Fuel UOM_Fuel { get; set; }
    [JsonProperty("uom_Pressure")]
    public UOM_Method_Pressure UOM_Pressure { get; set; }
    [JsonProperty("uom_Speed")]
    public UOM_Method_Speed UOM_Speed { get; set; }
    [JsonProperty("uom_Temperature")]
    public UOM_Method_Temperature UOM_Temperature { get; set; }

    #endregion
  }
}
