/*
 * Records whether a license has been consumed yet. The explicit values 0 and 1 keep the numbers
 * independent of member order.
 */
namespace SyreBex.Enums
    {
    //------------------------------------------------------------------------------- 

#pragma warning disable CS1591
    public enum LicenseConsumptionState
        {
        NotYetConsumed      = 0,
        Consumed            = 1,
        }
#pragma warning restore 

    //-------------------------------------------------------------------------------  

    }
