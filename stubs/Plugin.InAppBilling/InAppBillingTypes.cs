// Stand-in for Plugin.InAppBilling's data types (package Plugin.InAppBilling, not served here),
// with the members LanteTor's LicensingHelper, SelvoVan service and subscription views use.
// PurchaseState and ConsumptionState carry the numbers of SyreBex's LicensePurchaseState and
// LicenseConsumptionState, the wire enums the service client maps them onto.
using System;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        Subscription,
    }

    public enum PurchaseState
    {
        Purchased = 0,
        Canceled = 1,
        Restored = 5,
        PaymentPending = 8,
    }

    public enum ConsumptionState
    {
        NotYetConsumed = 0,
        Consumed = 1,
    }

    public enum PurchaseError
    {
        UserCancelled,
        AlreadyOwned,
        AppStoreUnavailable,
        BillingUnavailable,
        DeveloperError,
        GeneralError,
        InvalidProduct,
        ItemUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        ProductRequestFailed,
        RestoreFailed,
        ServiceUnavailable,
    }

    public class InAppBillingProduct
    {
        /// <summary>
        /// The store's product id.
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// The price as the store shows it, with currency.
        /// </summary>
        public string LocalizedPrice { get; set; }

        /// <summary>
        /// The price in millionths of the currency unit.
        /// </summary>
        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        /// <summary>
        /// The purchase's id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The product bought.
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// The purchase's state.
        /// </summary>
        public PurchaseState State { get; set; }

        /// <summary>
        /// Whether a subscription renews by itself.
        /// </summary>
        public bool AutoRenewing { get; set; }

        /// <summary>
        /// Whether the purchase has been consumed.
        /// </summary>
        public ConsumptionState ConsumptionState { get; set; }

        /// <summary>
        /// Whether the purchase has been acknowledged (null when unknown).
        /// </summary>
        public bool? IsAcknowledged { get; set; }

        /// <summary>
        /// The developer payload sent with the purchase.
        /// </summary>
        public string Payload { get; set; }

        /// <summary>
        /// The store's token for the purchase.
        /// </summary>
        public string PurchaseToken { get; set; }

        /// <summary>
        /// When the purchase was made (UTC).
        /// </summary>
        public DateTime TransactionDateUtc { get; set; }

        /// <summary>
        /// The store's transaction id, used to finalize the purchase.
        /// </summary>
        public string TransactionIdentifier { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        /// <summary>
        /// A store failure of kind error.
        /// </summary>
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message)
        {
            PurchaseError = error;
        }

        /// <summary>
        /// What kind of failure it was.
        /// </summary>
        public PurchaseError PurchaseError { get; }
    }

    /// <summary>
    /// Verifies a purchase on the platform; LanteTor asks DependencyService for one and calls none of
    /// its members.
    /// </summary>
    public interface IInAppBillingVerifyPurchase
    {
    }
}
