using System;

namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

    /// <remarks>
    /// <para>Enum is a copy of the UWP <c>StoreLicenseStatus</c> enum so we're abstracted from UWP when 
    /// passing license purchase/verification information to server.</para>
    /// <para><see href="https://docs.microsoft.com/en-au/uwp/api/windows.services.store.storelicensestatus">Microsoft UWP Documentation</see></para>
    /// <para>Development note RE testing of MS Windows licenses - Purchasing or consuming licenses
    /// via the Windows Store in a development environment is not allowed.
    /// To test the Store or In-App purchase code in your development environment, we include the
    /// <c>licenseTransactionIdOverride</c> parameter in the <c>ConsumeStorePurchase(productTag, <i>licenseTransactionIdOverride</i>)</c>
    /// method to emulate a valid license key.<br />
    /// To use this parameter as a valid license key, use a value that is in the format of a true license transaction ID that you'll use in production.</para>
    /// <para>Sample license key for Windows Platform Debug Testing: <b>c0d3c0d3-c0d3-c0d3-c0d3-c0d3c0d3c0d3</b></para>
    /// </remarks>
    public enum LicensePurchaseState
        {
        /// <summary>
        /// Works 100% - customer has purchased the expected product for expected price, permissions to use confirmed.
        /// <i>UWP Equivalent: <c>NotPurchased</c></i>
        /// </summary>
        Purchased       = 0,

        /// <summary>
        /// User canceled
        /// <i>UWP Equivalent: <c>NotAvailable</c></i>
        /// </summary>
        Canceled        = 1,

        /// <summary>
        /// Refunded - Need to ban user from accessing the content.
        /// <i>UWP Equivalent: <c>Active</c></i>
        /// </summary>
        Refunded        = 2,


        /// <summary>
        /// Interrupted purchase  User initiated a purchase but never got notification from Market Place App that funds have been transferred - user abort purchase, etc. etc.
        /// <i>UWP Equivalent: <c>Expired</c></i>
        /// </summary>
        Purchasing      = 3,

        /// <summary>
        /// Security issue. Occurs when we try to get the state for the license and that fails  tell user to retry now, or come back later.
        /// <i>UWP Equivalent: <c>Inactive</c></i>
        /// </summary>
        Failed          = 4,

        /// <summary>
        /// Some other value
        /// <i>UWP Equivalent: <c>InPotentialFraud</c></i>
        /// </summary>
        Restored        = 5,


        /// <summary>
        /// Parent/Guardian approval is required.
        /// </summary>
        /// <remarks>
        /// <i>There is no equivalent Store license state value described by Microsoft... but MS kids and family settings require parent approval for big purchases.</i>
        /// </remarks>
        Deferred        = 6,


        /// <summary>
        /// No offering for product, or no capability for product
        /// <i>UWP Equivalent: <c>InGracePeriod</c></i>
        /// </summary>
        FreeTrial       = 7,

        /// <summary>
        /// Future - Payment is being processed.
        /// <i>UWP Equivalent: <c>IsBlackListed</c></i>
        /// </summary>
        PaymentPending  = 8,


        /// <summary>
        /// No offering for product, or no capability for product
        /// <i>UWP Equivalent: None</i>
        /// </summary>
        Unknown         = 9,





        /// <summary>
        /// This value sits well apart from the store-derived range of 0 to 9, so more store states
        /// can be added below it without colliding. When the enum is stored or sent as a number,
        /// changing any value here changes how existing data reads.
        /// </summary>
        SelvoVan_Trial   = 254,
        }
#pragma warning restore

    //-------------------------------------------------------------------------------

    }
