namespace SyreBex.BindingModels
{
  /// <summary>
  /// Names the user and device a store purchase is made for; sent as JSON in the purchase payload.
  /// </summary>
  public class Licensing_PayloadBindingModel
  {
    #region Properties

    public string UserId { get; set; }
    public string DeviceId { get; set; }

    #endregion
  }
}
