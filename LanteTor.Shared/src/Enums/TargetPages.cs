/*
 * Lists the pages the app can open, numbered from 0, so the default value is Website.
 */
namespace LanteTor.Shared.Enums
{
    public enum TargetPages
    {
        Website = 0,
        PrivacyPolicy = 1,
        TermsOfService = 2,
        SelvoVanForgotPassword = 3,
        SelvoVanRegister = 4,
        CancelSubscription = 5,
        LanteTorProductPage = 6,
    }
}
