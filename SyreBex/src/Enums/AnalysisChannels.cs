/*
 * Lists the telemetry channels that an analysis can select, as bit flags that combine into one
 * value.
 */
using System;

namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

#pragma warning disable CS1591
    [Flags]
    public enum AnalysisChannels
        {
        /// <summary>
        /// Each member owns one bit, from bit 0 to bit 9. For example, Speed | RPM is 16 + 32 = 48,
        /// and None (0) means no channel is chosen.
        /// </summary>
        None                = 0,
        ThrottlePct             = 1 <<  0,
        BrakePct                = 1 <<  1,
        SteeringPct             = 1 <<  2,
        Gear                    = 1 <<  3,
        Speed                   = 1 <<  4,
        RPM                     = 1 <<  5,
        GForceLat               = 1 <<  6,
        GForceLong              = 1 <<  7,
        Laptime                 = 1 <<  8,
        Position                = 1 <<  9,
        }
#pragma warning restore

    //-------------------------------------------------------------------------------

    }
