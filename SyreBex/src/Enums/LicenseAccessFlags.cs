using System;

namespace SyreBex.Enums
    {
    /// <remarks>
    /// <list type="table">
    ///   <listheader>
    ///     <term>UWP</term>
    ///     <description>Mapping to UWP OwnedFeatures</description>
    ///   </listheader>
    ///   <item>
    ///     <term>SelroLix</term>
    ///     <description>DashClient</description>
    ///   </item>
    ///   <item>
    ///     <term>SelvoVanStorage</term>
    ///     <description>CloudStorage</description>
    ///   </item>
    /// </list>
    /// </remarks>
    [Flags]
    public enum LicenseAccessFlags
        {
        /// <summary>
        /// Licenses combine as bits. For example, SelroLix plus both cloud storage flags gives 7.
        /// </summary>
        None                    = 0,
        SelroLix                  = 1 << 0,
        SelvoVan_SessionStorage  = 1 << 1,
        /// <summary>
        /// Check a single access right with HasFlag or a mask, not equality, because several bits
        /// may be set together.
        /// </summary>
        SelvoVan_AnalysisStorage = 1 << 2,
        }   

    }
