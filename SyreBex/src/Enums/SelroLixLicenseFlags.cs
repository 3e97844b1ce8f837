/*
 * Holds SelroLix license entitlements as 64-bit flags, one bit per member from bit 4 to bit 29, so
 * several combine by bitwise OR. Bits 0 to 3 are not used.
 */
using System;

namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

#pragma warning disable CS1591
    [Flags]
    public enum SelroLixLicenseFlags : Int64
        {
        None    = 0,
        
        AC      = 1L <<  4,
        AMS     = 1L <<  5,
        F12016  = 1L <<  6,
        F12017  = 1L <<  7,
        PCARS2  = 1L <<  8,
        IR      = 1L <<  9,
        R3E     = 1L << 10,
        RF2     = 1L << 11,
        F12018  = 1L << 12,
        FM7     = 1L << 13,
        PCARS   = 1L << 14,
        F12019  = 1L << 15,
        ACC     = 1L << 16,
        F12020  = 1L << 17,
        PCARS3  = 1L << 18,
        F12021  = 1L << 19,
        AMS2    = 1L << 20,
        KK      = 1L << 21,
        F12022  = 1L << 22,
        FH4     = 1L << 23,
        FH5     = 1L << 24,
        GT6     = 1L << 25,
        GTSport = 1L << 26,
        GT7     = 1L << 27,
        F12023  = 1L << 28,
        FM8     = 1L << 29,

        /// <summary>
        /// Int64.MaxValue sets every bit except the sign bit, so it covers each named flag and any
        /// bit up to 62.
        /// </summary>
        ALL     = Int64.MaxValue,

        /// <summary>
        /// Shares bit 14 with PCARS, so both names are the same value and a test for either matches
        /// the other.
        /// </summary>
        PCARSDASHBASE = 1L << 14,
        }
#pragma warning restore 

    //-------------------------------------------------------------------------------

    }
