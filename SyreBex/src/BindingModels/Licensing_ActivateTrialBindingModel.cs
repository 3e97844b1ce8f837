namespace SyreBex.BindingModels
{
  /// <summary>
  /// Asks the service to start the trial of a product on one device; the service decides.
  /// </summary>
  public class Licensing_ActivateTrialBindingModel
  {
    #region Properties

    public string PurchaseProductId { get; set; }
    public string DeviceID { get; set; }

    #endregion
  }
}
