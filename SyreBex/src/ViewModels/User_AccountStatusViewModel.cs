/*
 * Flat account summary: user name, licence name and breakdown, optional expiry, licensed flag,
 * access flags, an RSDL flags value and an analysis usage percentage.
 */
using SyreBex.Enums;
using System;

namespace SyreBex.ViewModels
{
    public class User_AccountStatusViewModel
    {
        public string UserName { get; set; }
        public string LicenseName { get; set; }
        public string LicenseBreakdown { get; set; }
        public DateTime? LicenseExpiresUTC { get; set; }
        public bool IsLicensed { get; set; }
        public LicenseAccessFlags AccessFlags { get; set; }
        /// <summary>
        /// Typed as SelroLixLicenseFlags here, whereas the licensing view models hold RSDL as a
        /// long.
        /// </summary>
        public SelroLixLicenseFlags RSDL { get; set; }
        public int AnalysisUsagePct { get; set; }
    }
}
