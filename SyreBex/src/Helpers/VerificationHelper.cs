using SyreBex.BindingModels;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace SyreBex.Helpers
{
    /// <summary>
    /// Makes the verification code sent with a store purchase, so the service can tell whether the
    /// purchase's fields changed on the way. The code is a plain digest: it proves nothing about
    /// who made it, and granting a licence stays the service's decision.
    /// </summary>
    public class VerificationHelper
    {
        public VerificationHelper()
        {
        }

        /// <summary>
        /// The SHA-256 of the model's fields (all but VerificationCode) joined with "|" in their
        /// declared order, as 64 lower-case hex digits. Enums are written as numbers, the date in
        /// round-trip form, null as empty, and no culture changes the result.
        /// </summary>
        public string GetVerificationCode(Licensing_PurchaseVerificationBindingModel purchase)
        {
            string strFields = String.Join("|",
                purchase.PurchaseId ?? "",
                purchase.PurchaseProductId ?? "",
                purchase.PurchaseToken ?? "",
                purchase.Payload ?? "",
                ((int)purchase.PurchasePlatform).ToString(CultureInfo.InvariantCulture),
                ((int)purchase.LicenseState).ToString(CultureInfo.InvariantCulture),
                ((int)purchase.LicenseConsumptionState).ToString(CultureInfo.InvariantCulture),
                purchase.IsAutoRenewing ? "true" : "false",
                purchase.IsAcknowledged.HasValue ? (purchase.IsAcknowledged.Value ? "true" : "false") : "",
                purchase.TransactionDateTimeUTC.ToString("o", CultureInfo.InvariantCulture));

            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(strFields))).ToLowerInvariant();
        }
    }
}
