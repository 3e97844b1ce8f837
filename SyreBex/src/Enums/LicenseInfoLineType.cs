/*
 * Marks the kind of each line in a license information listing: a header, a subheader, or a
 * feature that is included or excluded.
 */
namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

#pragma warning disable CS1591
    public enum LicenseInfoLineType
        {
        Header              = 0,
        Subheader           = 1,
        Feature_Included    = 2,
        Feature_Excluded    = 3,
        }
#pragma warning restore 

    //-------------------------------------------------------------------------------

    }
