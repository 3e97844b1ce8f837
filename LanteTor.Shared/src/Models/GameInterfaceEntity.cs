/*
 * Describes one selectable game interface for display: its name, logo, the platforms it is shown
 * on, and whether the licence flags given at construction cover it. The constructor sets these
 * fields and asks InterfaceReaderBase whether analysis is supported. It also builds a
 * comma-separated platform list into the localised Description and forms a setup page address from
 * an optional suffix. Opacity and TextColor both derive from IsLicensed, so unlicensed entries are
 * dimmed and drawn in the description colour.
 */
using System;

using SyreBex.Enums;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;

namespace LanteTor.Shared.Models
{
    public class GameInterfaceEntity
    {
        public GameInterfaces GameInterface { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LogoFile { get; set; }

        public bool PC_Visible { get; set; }
        public bool PC_Hidden
        {
            get
            {
                return !PC_Visible;
            }
        }

        public bool PS4_Visible { get; set; }
        public bool PS4_Hidden
        {
            get
            {
                return !PS4_Visible;
            }
        }

        public bool XB1_Visible { get; set; }
        public bool XB1_Hidden
        {
            get
            {
                return !XB1_Visible;
            }
        }

        public bool RequireWindowsVersion { get; set; }

        public bool CreateAsRSTXReader { get; set; }

        public bool IsAnalysisSupported { get; set; }

        public string SetupPageUrl { get; set; }

        /// <summary>
        /// The only constructor always replaces this all-bits default with its license argument.
        /// </summary>
        public SelroLixLicenseFlags Requiredlicense { get; set; } = (SelroLixLicenseFlags)long.MaxValue; // Default to everything

        /// <summary>
        /// Holds the flags passed as the constructor's first argument; IsLicensed tests the
        /// requirement against them.
        /// </summary>
        SelroLixLicenseFlags _rsdl;
        public bool IsLicensed
        {
            get
            {
                // Licensed only when the requirement is above zero and all its bits are present in
                // _rsdl. For example, requirement 0b0110 passes against 0b0111 but fails against
                // 0b0100. A zero requirement is never licensed, even though HasFlag on zero
                // returns true.
                return (long)Requiredlicense > 0 && _rsdl.HasFlag(Requiredlicense);
            }
        }
        public double Opacity
        {
            get
            {
                return IsLicensed ? 1.0 : 0.4;
            }
        }

        public string TextColor
        {
            get
            {
                return IsLicensed ? "SteelBlue" : DescriptionColor;
            }
        }

        public string DescriptionColor
        {
            get
            {
                return "#333333";
            }
        }

        public bool RequiresConsoleIPAddress
        {
            get
            {
                // True only for the listed socket reader and UDP interfaces; every other value,
                // including ones not listed, gives false.
                return GameInterface == GameInterfaces.F1_2019_SocketReader
                    || GameInterface == GameInterfaces.F1_2020_SocketReader
                    || GameInterface == GameInterfaces.F1_2021_SocketReader
                    || GameInterface == GameInterfaces.F1_2022_SocketReader
                    || GameInterface == GameInterfaces.F1_2023_SocketReader
                    || GameInterface == GameInterfaces.ASSETTO_CORSA_UDP;
            }
        }
        public GameInterfaceEntity(
            SelroLixLicenseFlags rsdl,
            SelroLixLicenseFlags license,
            GameInterfaces gameInterface,
            string name,
            string logoFile,
            bool bPC,
            bool bPS4,
            bool bXB1,
            string setupPagePostFix)
        {
            _rsdl = rsdl;
            Requiredlicense = license;
            GameInterface = gameInterface;
            Name = name;
            LogoFile = logoFile;
            PC_Visible = bPC;
            PS4_Visible = bPS4;
            XB1_Visible = bXB1;

            this.IsAnalysisSupported = InterfaceReaderBase.IsAnalysisSupported(gameInterface);

            // Each platform flag appends its label, with a comma before all but the first; PC with
            // XB1 gives "PC, XBox". With no flags, an empty list is still formatted into
            // Description.
            var platforms = string.Empty;
            if (bPC) {
                platforms += string.IsNullOrEmpty(platforms) ? "PC" : ", PC";
            }
            if (bPS4)
            {
                platforms += string.IsNullOrEmpty(platforms) ? "PlayStation" : ", PlayStation";
            }
            if (bXB1)
            {
                platforms += string.IsNullOrEmpty(platforms) ? "XBox" : ", XBox";
            }
            this.Description = String.Format(Strings.Interface_SupportedPlatforms, platforms);

            // SetupPageUrl stays null when the suffix is null or empty.
            if (!String.IsNullOrEmpty(setupPagePostFix))
            {
                this.SetupPageUrl = "https://www.telemetry-dash.example/" + setupPagePostFix;
            }
        }

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }
}
