/*
 * Flattens a licence into the display text, colours and icon for one licence list row. The
 * view-model constructor picks status text and colour through the same ordered checks. The second
 * constructor shows a game interface entity as a permanent licence. NoSubscription builds a
 * placeholder row through the private parameterless constructor.
 */
using SyreBex.ViewModels;

namespace LanteTor.Shared.Models
{
    public class LicenseEntity
    {
        public string Name { get; set; }
        public string Purchased { get; set; }
        public string Status { get; set; }
        public System.Drawing.Color StatusColor { get; set; }
        public bool CanCancel { get; set; }
        public bool IsTrial { get; set; }
        public string PlatformIcon { get; set; }
        public System.Drawing.Color PlatformIconColor { get; set; }
        public int PlatformIconSize { get; set; }

        public LicenseEntity(Licensing_UserLicenseViewModel license) {
            this.Name = license.IsTrial ? license.LicenseName + " (TRIAL)" : license.LicenseName;
            // The UTC purchase time is converted to local time and shortened to a date before
            // being formatted into the trial-start or purchase string.
            this.Purchased = license.IsTrial ? string.Format(Strings.Licensing_TrialStartDate, license.PurchaseDateTimeUTC.ToLocalTime().ToShortDateString()) : string.Format(Strings.Licensing_PurchaseDate, license.PurchaseDateTimeUTC.ToLocalTime().ToShortDateString());
            // The first true condition decides the text: expired, then will expire, then
            // cancelled, then active subscription, then a period of None shown as permanent, else
            // the view model's own LicenseStatus. A licence that is both expired and cancelled
            // therefore shows as expired.
            this.Status = license.IsExpired ? string.Format(Strings.Licensing_Expired, license.LicenseExpiryString)
                : license.WillExpire ? string.Format(Strings.Licensing_Expires, license.LicenseExpiryString)
                : license.IsCancelled ? string.Format(Strings.Licensing_Cancelled, license.LicenseExpiryString)
                : license.IsActiveSubscription ? Strings.Licensing_Active
                : license.SubscriptionPeriod == SyreBex.Enums.LicenseSubscriptionPeriod.None ? Strings.Licensing_Permanent
                : license.LicenseStatus;

            // Checked in the same order as Status, so text and colour always agree; the
            // LicenseStatus fallback is drawn black.
            this.StatusColor = license.IsExpired ? System.Drawing.Color.Red
                : license.WillExpire ? System.Drawing.Color.Orange
                : license.IsCancelled ? System.Drawing.Color.Orange
                : license.IsActiveSubscription ? System.Drawing.Color.Green
                : license.SubscriptionPeriod == SyreBex.Enums.LicenseSubscriptionPeriod.None ? System.Drawing.Color.Green
                : System.Drawing.Color.Black;

            this.IsTrial = license.IsTrial;

            // Only non-trial licences with a subscription period above None can be cancelled.
            this.CanCancel = license.SubscriptionPeriod > SyreBex.Enums.LicenseSubscriptionPeriod.None && !license.IsTrial;

            // Icon, colour and size are each chosen by purchase platform. NetLicensing uses the
            // Windows glyph. Any other platform gets no icon, black, and size 14.
            this.PlatformIcon = license.PurchasePlatform == SyreBex.Enums.LicensePurchasePlatforms.iOS ? Helpers.FontAwesomeGlyphsEx.Platform_iOS
                : license.PurchasePlatform == SyreBex.Enums.LicensePurchasePlatforms.Android ? Helpers.FontAwesomeGlyphsEx.Platform_Android
                : license.PurchasePlatform == SyreBex.Enums.LicensePurchasePlatforms.NetLicensing ? Helpers.FontAwesomeGlyphsEx.Platform_Windows
                : string.Empty;
            this.PlatformIconColor = license.PurchasePlatform == SyreBex.Enums.LicensePurchasePlatforms.iOS ? System.Drawing.Color.LightSlateGray
                : license.PurchasePlatform == SyreBex.Enums.LicensePurchasePlatforms.Android ? System.Drawing.Color.DarkGreen
                : license.PurchasePlatform == SyreBex.Enums.LicensePurchasePlatforms.NetLicensing ? System.Drawing.Color.CadetBlue
                : System.Drawing.Color.Black;
            this.PlatformIconSize = license.PurchasePlatform == SyreBex.Enums.LicensePurchasePlatforms.iOS ? 15
                : license.PurchasePlatform == SyreBex.Enums.LicensePurchasePlatforms.Android ? 10
                : license.PurchasePlatform == SyreBex.Enums.LicensePurchasePlatforms.NetLicensing ? 14
                : 14;
        }

        /// <summary>
        /// IsTrial is left false and Purchased empty, so the row shows only the interface name as
        /// permanent.
        /// </summary>
        public LicenseEntity(GameInterfaceEntity gie)
        {
            this.Name = gie.Name;
            this.Purchased = "";
            this.Status = Strings.Licensing_Permanent;

            this.StatusColor = System.Drawing.Color.Green;
            this.CanCancel = false;
            this.PlatformIcon = string.Empty;
            this.PlatformIconColor = System.Drawing.Color.Black;
            this.PlatformIconSize = 14;
        }

        /// <summary>
        /// Only NoSubscription uses this, and it sets every shown field itself.
        /// </summary>
        private LicenseEntity() { }

        public static LicenseEntity NoSubscription()
        {
            var le = new LicenseEntity();
            le.Name = "No Active Subscription";
            le.Purchased = "";
            le.Status = string.Empty;
            le.StatusColor = System.Drawing.Color.Green;
            le.CanCancel = false;
            le.PlatformIcon = string.Empty;
            le.PlatformIconColor = System.Drawing.Color.Black;
            le.PlatformIconSize = 14;

            return le;
        }
    }
}
