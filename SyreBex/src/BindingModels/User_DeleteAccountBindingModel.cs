/*
 * Carries only a password; with no JsonProperty attribute, its JSON name is the property name.
 */
using Newtonsoft.Json;
using SyreBex.Enums;

namespace SyreBex.BindingModels
{
  public class User_DeleteAccountBindingModel
  {
    #region Properties

    public string Password { get; set; }

    #endregion
  }
}
