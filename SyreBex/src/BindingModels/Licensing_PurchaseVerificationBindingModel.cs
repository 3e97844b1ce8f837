using System;
using SyreBex.Enums;

namespace SyreBex.BindingModels
{
  /// <summary>
  /// A store purchase sent to the service for verification; VerificationCode is computed over the
  /// filled model.
  /// </summary>
  public class Licensing_PurchaseVerificationBindingModel
  {
    #region Properties

    public string PurchaseId { get; set; }
    public string PurchaseProductId { get; set; }
    public string PurchaseToken { get; set; }
    public string Payload { get; set; }
    public LicensePurchasePlatforms PurchasePlatform { get; set; }
    public LicensePurchaseState LicenseState { get; set; }
    public LicenseConsumptionState LicenseConsumptionState { get; set; }
    public bool IsAutoRenewing { get; set; }
    public bool? IsAcknowledged { get; set; }
    public DateTime TransactionDateTimeUTC { get; set; }
    public string VerificationCode { get; set; }

    #endregion
  }
}
