/*
 * Carries a licence product's purchase options as plain data: store product IDs for the monthly,
 * yearly and trial plans, trial group and length, the platforms it is sold on, and an info URL
 * with a description.
 */
using SyreBex.BindingModels;
using SyreBex.Enums;


namespace SyreBex.ViewModels
{
    public class Licensing_AppLicenseInfoViewModel
    {
        public LicensePurchasePlatforms AvailablePurchasePlatforms { get; set; }
        public string LicenseProductId { get; set; }
        public string PurchaseProductId_Monthly { get; set; }
        public string LicenseInfoUrl { get; set; }
        public string PurchaseProductId_Yearly { get; set; }
        public string PurchaseProductId_Trial { get; set; }
        public LicenseTrialGroupCode TrialGroupCode { get; set; }
        public int TrialLengthDays { get; set; }
        public Licensing_AppLicenseDescriptionBindingModel LicenseInfo { get; set; }
    }
}
