/*
 * Numbers license compatibility levels. LanteTor_Level_1 takes 1 implicitly, so inserting a member
 * before it would shift its value.
 */
namespace SyreBex.Enums
    {
    //------------------------------------------------------------------------------- 

#pragma warning disable CS1591
    public enum LicenseAppCompatibilityCode
        {
        LanteTor_Level_0   = 0,
        LanteTor_Level_1,
        }
#pragma warning restore

    //-------------------------------------------------------------------------------

    }
