/*
 * Names the trial group for a license. Members are numbered implicitly, so None is 0 and SelroLix
 * is 1.
 */
namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

#pragma warning disable CS1591
    public enum LicenseTrialGroupCode
        {
        None,
        SelroLix,
        }
#pragma warning restore CS1591

    //-------------------------------------------------------------------------------

    }
