/*
 * Flags the platforms a license purchase can come from. Each platform has its own bit, so Android
 * | Windows gives 1 + 4 = 5, and Unknown is 0.
 */
using System;

namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

#pragma warning disable CS1591
    [Flags]
    public enum LicensePurchasePlatforms
        {
        Unknown             = 0,
        Android             = 1 << 0,
        iOS                 = 1 << 1,
        Windows             = 1 << 2,
        NetLicensing        = 1 << 3
        }
#pragma warning restore

    //-------------------------------------------------------------------------------

    }
