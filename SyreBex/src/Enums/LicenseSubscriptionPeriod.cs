/*
 * Gives a license's subscription period, with None as 0 and the spaced values 10 and 20 for
 * Monthly and Yearly.
 */
namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

#pragma warning disable CS1591
    public enum LicenseSubscriptionPeriod
        {
        None = 0,
        Monthly = 10,
        Yearly = 20
        }
#pragma warning restore 

    //-------------------------------------------------------------------------------

    }
