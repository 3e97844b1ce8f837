/*
 * Licence summary for an account: name, optional UTC expiry, access flags, an RSDL flags value and
 * an analysis usage percentage.
 */
using SyreBex.Enums;
using System;


namespace SyreBex.ViewModels
{
    public class User_LicenseViewModel
    {
        public string LicenseName { get; set; }
        public DateTime? LicenseExpiresUTC { get; set; }
        public LicenseAccessFlags AccessFlags { get; set; }
        public SelroLixLicenseFlags RSDL { get; set; }
        public int AnalysisUsagePct { get; set; }
    }
}
