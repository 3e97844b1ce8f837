/*
 * Licensing_AppLicenseViewModel holds a licence product's terms. Licensing_UserLicenseViewModel
 * describes one user's purchase of that product. The constructor combines the product, a purchase
 * verification record and an expiry into subscription flags, a status label and a display colour.
 * The computed properties read the clock on every access, so the same object can report different
 * states over time.
 */
using SyreBex.BindingModels;
using SyreBex.Enums;
using System;
using System.Globalization;


namespace SyreBex.ViewModels
{
    public class Licensing_AppLicenseViewModel
    {
        public string LicenseProductId { get; set; }
        public string LicenseName { get; set; } = string.Empty;
        public string LicenseInfoUrl { get; set; }
        public LicensePurchasePlatforms AvailablePlatforms { get; set; }
        public int MaxDevices { get; set; }
        public int GracePeriodDays { get; set; }
        public LicenseAccessFlags LicenseAccessFlags { get; set; }
        public int AnalysisStorageMB { get; set; }
        public bool HasPermanentOption { get; set; }
        public bool HasMonthlyOption { get; set; }
        public bool HasYearlyOption { get; set; }
        public long RSDL { get; set; }
        public LicenseAppGroupCode AppGroupCode { get; set; }
        public LicenseTrialGroupCode TrialGroupCode { get; set; }
        public int TrialLengthDays { get; set; }
    }


    public class Licensing_UserLicenseViewModel
    {
        public string LicenseName { get; set; }
        public string LicenseStatus { get; set; }
        public string LicenseStatusColor { get; set; }
        public DateTime PurchaseDateTimeUTC { get; set; }
        public DateTime? LicenseExpiryUTC { get; set; }
        public LicenseSubscriptionPeriod SubscriptionPeriod { get; set; }
        public bool IsActiveSubscription { get; set; }
        public bool IsAcknowledged { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsTrial { get; set; }

        /// <summary>
        /// True only when an expiry is set and lies less than 3650 days after DateTime.Now. An
        /// expiry 30 days ahead gives true, and so does a past expiry, whose day count is negative.
        /// An expiry 20 years ahead gives false and is treated as never expiring.
        /// </summary>
        public bool CanExpire => LicenseExpiryUTC.HasValue && LicenseExpiryUTC.HasValue && LicenseExpiryUTC.Value.Subtract(DateTime.Now).TotalDays < 3650;

        public bool CanCancelSubscription => IsActiveSubscription && !IsCancelled && CanExpire;
        /// <summary>
        /// Same test as CanCancelSubscription, so a renewing subscription is always a cancellable
        /// one.
        /// </summary>
        public bool WillRenew => !IsCancelled && IsActiveSubscription && CanExpire;
        /// <summary>
        /// A licence that can expire but will not renew runs out at LicenseExpiryUTC.
        /// </summary>
        public bool WillExpire => CanExpire && !WillRenew;
        /// <summary>
        /// Compares against UtcNow; CanExpire already guarantees the expiry has a value here.
        /// </summary>
        public bool IsExpired => CanExpire && DateTime.UtcNow > LicenseExpiryUTC;
        public LicenseAccessFlags LicenseAccessFlags { get; set; }
        public LicensePurchaseState LicensePurchaseState { get; set; }
        public int AnalysisStorageMB { get; set; }
        public int MaxDevices { get; set; }
        public long RSDL { get; set; }
        public LicenseAppGroupCode AppGroupCode { get; set; }
        public LicensePurchasePlatforms PurchasePlatform { get; set; }

        public Licensing_UserLicenseViewModel()
        {

        }

        public Licensing_UserLicenseViewModel(Licensing_AppLicenseViewModel appLicense, Licensing_PurchaseVerificationBindingModel purchase, DateTime? expiresUTC)
        {
            // When a product offers both periods, Yearly wins over Monthly.
            SubscriptionPeriod = (appLicense.HasYearlyOption) ? LicenseSubscriptionPeriod.Yearly : (appLicense.HasMonthlyOption) ? LicenseSubscriptionPeriod.Monthly : LicenseSubscriptionPeriod.None;
            // Only subscription products that are not Canceled are checked against the expiry;
            // everything else is inactive.
            IsActiveSubscription = (SubscriptionPeriod > LicenseSubscriptionPeriod.None && purchase.LicenseState != LicensePurchaseState.Canceled) ? IsSubscriptionActive(purchase, expiresUTC, appLicense.GracePeriodDays) : false;
            // A purchase with no acknowledgement value counts as acknowledged.
            IsAcknowledged = purchase.IsAcknowledged ?? true;
            // A subscription that is still active but not auto-renewing counts as cancelled,
            // because it will lapse at expiry.
            IsCancelled = (purchase.LicenseState == LicensePurchaseState.Canceled || (IsActiveSubscription && !purchase.IsAutoRenewing));
            IsTrial = purchase.LicenseState == LicensePurchaseState.SelvoVan_Trial || purchase.LicenseState == LicensePurchaseState.FreeTrial;
            PurchaseDateTimeUTC = purchase.TransactionDateTimeUTC;
            LicensePurchaseState = purchase.LicenseState;
            LicenseExpiryUTC = expiresUTC;
            LicenseName = appLicense.LicenseName;
            // "Expired" needs both Canceled state and a passed expiry; with a null expiry the
            // comparison is false and the state name is used instead. PaymentPending is shown as
            // Purchased.
            LicenseStatus = ((purchase.LicenseState == LicensePurchaseState.Canceled && DateTime.UtcNow > expiresUTC)) ? "Expired" : (purchase.LicenseState == LicensePurchaseState.PaymentPending) ? LicensePurchaseState.Purchased.ToString() : purchase.LicenseState.ToString();
            // PaymentPending and Unknown are shown green, Canceled, Failed and Refunded red, and
            // every other state black.
            LicenseStatusColor = ((purchase.LicenseState == LicensePurchaseState.PaymentPending || purchase.LicenseState == LicensePurchaseState.Unknown)) ? "Green" : (purchase.LicenseState == LicensePurchaseState.Canceled || purchase.LicenseState == LicensePurchaseState.Failed || purchase.LicenseState == LicensePurchaseState.Refunded) ? "Red" : "Black";
            LicenseAccessFlags = appLicense.LicenseAccessFlags;
            AnalysisStorageMB = appLicense.AnalysisStorageMB;
            MaxDevices = appLicense.MaxDevices;
            RSDL = appLicense.RSDL;
            AppGroupCode = appLicense.AppGroupCode;
            PurchasePlatform = purchase.PurchasePlatform;
        }

        /// <summary>
        /// A null expiry counts as active. PaymentPending, Unknown and Restored stay active for the
        /// grace period after expiry; for example, expiry 10 days ago with 14 grace days is still
        /// active. Canceled stays active until expiry with no grace, and every other state is
        /// inactive.
        /// </summary>
        bool IsSubscriptionActive(Licensing_PurchaseVerificationBindingModel purchase, DateTime? expiresUTC, int expiryGracePeriodDays)
        {
            bool isActive = false;

            if (!expiresUTC.HasValue)
                return true;

            DateTime compareTime = expiresUTC ?? DateTime.UtcNow;

            if (purchase.LicenseState == LicensePurchaseState.PaymentPending || purchase.LicenseState == LicensePurchaseState.Unknown || purchase.LicenseState == LicensePurchaseState.Restored)
            {
                compareTime = compareTime.AddDays(expiryGracePeriodDays);
                isActive = true;
            }

            if (purchase.LicenseState == LicensePurchaseState.Canceled)
                isActive = true;

            return isActive ? DateTime.UtcNow <= compareTime : false;
        }


        /// <summary>
        /// Returns "NEVER" for a renewing subscription that cannot expire, or when no expiry is
        /// set. Otherwise it returns the expiry formatted as "MMM d, yyyy" in the current culture.
        /// </summary>
        public string LicenseExpiryString
        {
            get
            {
                if (IsCancelled == false && IsActiveSubscription == true && CanExpire == false)
                    return "NEVER";

                if (LicenseExpiryUTC.HasValue)
                    return LicenseExpiryUTC?.ToString("MMM d, yyyy", CultureInfo.CurrentCulture);
                else
                    return "NEVER";

            }
        }



        /// <summary>
        /// Builds CRLF-separated lines. The expiry line is labelled by state: Expiry when
        /// cancelled, Expires NEVER or Renews when active, and Expired otherwise.
        /// </summary>
        public override string ToString()
        {
            string toString = "";

            toString += $"Product: {LicenseName}\r\n";
            toString += $"License Status: {LicenseStatus}\r\n";

            if (IsCancelled == true)
            {
                toString += $"License Expiry: {LicenseExpiryString}\r\n";
            }
            else if (IsActiveSubscription == true)
            {
                if (CanExpire == false)
                {
                    toString += $"License Expires: NEVER\r\n";
                }
                else
                {
                    toString += $"License Renews: {LicenseExpiryString}\r\n";
                }
            }
            else
            {
                toString += $"License Expired: {LicenseExpiryString}\r\n";
            }

            return toString;
        }

    }
}
