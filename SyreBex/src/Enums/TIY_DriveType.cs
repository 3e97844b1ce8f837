/*
 * Lists drive layouts for TIY data with explicit numbers: RWD is 0, FWD is 1 and AWD is 2.
 */
namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

    public enum TIY_DriveType
        {
        RWD = 0,
        FWD = 1,
        AWD = 2,
        }

    //-------------------------------------------------------------------------------

    }
