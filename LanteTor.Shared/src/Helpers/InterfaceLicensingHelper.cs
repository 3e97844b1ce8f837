/*
 * Answers licensing questions from one user license: whether a game interface may be used, whether
 * analysis storage is allowed, and which sync options a recording method becomes. IsLicensed tests
 * a license flag chosen per interface against the license's RSDL flags, while the analysis checks
 * use the license's access flags. ToSyncOptions first applies the reader override, then downgrades
 * analysis methods when analysis access is missing, then builds the options. A null license denies
 * every interface and every analysis request.
 */
using SyreBex;
using SyreBex.Sync;
using LanteTor.Shared.Enums;
using TelemetryEngine.Telemetry;

namespace LanteTor.Shared.Helpers
{
    public class InterfaceLicensingHelper : TelemetryInterfaces.IInterfaceLicensing
    {
        /// <summary>
        /// May be null; every method here handles that by denying, and ToSyncOptions treats it as
        /// lacking analysis access.
        /// </summary>
        SyreBex.ViewModels.User_LicenseViewModel _userLicense = null;
        public InterfaceLicensingHelper(SyreBex.ViewModels.User_LicenseViewModel userLicense)
        {
            _userLicense = userLicense;
        }

        /// <summary>
        /// HasFlag is true only when every bit of the requested flag is set in RSDL, so an
        /// interface mapped to ALL needs the complete set of bits that ALL contains. Several
        /// interfaces share one flag through grouped case labels.
        /// </summary>
        public bool IsLicensed(GameInterfaces game)
        {
            if (_userLicense == null)
                return false;

            switch (game)
            {
                // Both F1 interfaces in this group, like the other ALL cases below, need every bit
                // of ALL.
                case GameInterfaces.F1_2010_2024:
                case GameInterfaces.F1_2016_2024:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.ALL);
                case GameInterfaces.DirtRally_1:
                case GameInterfaces.DirtRally_2:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.ALL);
                // These two interfaces are checked against the same R3E flag as the R3E interface
                // further down.
                case GameInterfaces.RaceRoom:
                case GameInterfaces.ProjectCARS_2:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.R3E);

                case GameInterfaces.F1_2022:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.F12022);
                case GameInterfaces.RBR:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.ALL);
                case GameInterfaces.IRACING:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.IR);
                case GameInterfaces.RF2:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.RF2);
                case GameInterfaces.F1_2021:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.F12021);
                case GameInterfaces.D3X:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.ALL);
                case GameInterfaces.R3E:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.R3E);
                case GameInterfaces.ACC:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.ACC);
                case GameInterfaces.AMS2:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.AMS2);
                case GameInterfaces.D4:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.ALL);
                case GameInterfaces.TMR2017:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.ALL);
                case GameInterfaces.DirtRally2_0:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.ALL);


                case GameInterfaces.F1_2020:
                case GameInterfaces.F1_2019:
                case GameInterfaces.F1_2018:
                    // Each of the three labels picks its own flag: F1_2018 gives F12018, F1_2019
                    // gives F12019, and the remaining label, F1_2020, gives F12020.
                    return _userLicense.RSDL.HasFlag(game == GameInterfaces.F1_2018 ? SyreBex.Enums.SelroLixLicenseFlags.F12018 : game == GameInterfaces.F1_2019 ? SyreBex.Enums.SelroLixLicenseFlags.F12019 : SyreBex.Enums.SelroLixLicenseFlags.F12020);
                case GameInterfaces.F1Generic2017:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.F12017);
                case GameInterfaces.AUTOMOBILISTA:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.AMS);

                // All three Forza interfaces in this group are granted by the single FM7 flag.
                case GameInterfaces.FORZA_MOTORSPORT_7:
                case GameInterfaces.ForzaHorizon4:
                case GameInterfaces.ForzaHorizon5:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.FM7);

                case GameInterfaces.PROJECT_CARS_2:
                case GameInterfaces.GSC:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.PCARS2);
                case GameInterfaces.ASSETTO_CORSA_UDP:
                    return _userLicense.RSDL.HasFlag(SyreBex.Enums.SelroLixLicenseFlags.AC);

                // Generic and ForzaMotorsportRelay pass without any flag, but only once the
                // null-license check above has passed.
                case GameInterfaces.Generic:
                    return true;
                case GameInterfaces.ForzaMotorsportRelay:
                    return true;

                // Any interface without a case here is denied, so a new interface value must gain
                // its own case to be usable.
                default:
                    return false;
            }
        }


        /// <summary>
        /// Grants analysis when the license carries the SelvoVan_AnalysisStorage access flag,
        /// whichever interface value is passed; a null license is denied.
        /// </summary>
        public bool IsLicensedForAnalysis(GameInterfaces gameInterface)
        {
            if (_userLicense == null)
                return false;

            return _userLicense.AccessFlags.HasFlag(SyreBex.Enums.LicenseAccessFlags.SelvoVan_AnalysisStorage);
        }

        public SyncOptions ToSyncOptions(RecordingMethods option, bool bCreateAsRSTXReader)
        {
            // The reader override runs first, so a reader always ends with default options and
            // never reaches the analysis license check below.
            if (bCreateAsRSTXReader)
                option = RecordingMethods.None;

            // Example: AdvancedAnalysisAllLaps on a license without the analysis storage flag
            // becomes SessionHistory, so every session type still syncs but with analysis mode
            // None.
            if (option == RecordingMethods.AdvancedAnalysisAllLaps || option == RecordingMethods.AdvancedAnalysisFastestLapPPS)
            {
                if (_userLicense == null || !_userLicense.AccessFlags.HasFlag(SyreBex.Enums.LicenseAccessFlags.SelvoVan_AnalysisStorage))
                    option = RecordingMethods.SessionHistory;
            }

            switch (option)
            {
                case RecordingMethods.None:
                    // Options are left at the defaults of the SyncOptions constructor; none of the
                    // session or analysis properties are set here.
                    return new SyncOptions();
                case RecordingMethods.SessionHistory:
                    // Syncs all five session types and sets analysis mode None for each.
                    return new SyncOptions()
                    {
                        SyncSessionOther = true,
                        SyncSessionPractice = true,
                        SyncSessionQualifying = true,
                        SyncSessionRace = true,
                        SyncSessionTimeTrial = true,

                        AnalysisModeOther = TelemetryProcessing.Enums.AnalysisSyncMode.None,
                        AnalysisModePractice = TelemetryProcessing.Enums.AnalysisSyncMode.None,
                        AnalysisModeQualifying = TelemetryProcessing.Enums.AnalysisSyncMode.None,
                        AnalysisModeRace = TelemetryProcessing.Enums.AnalysisSyncMode.None,
                        AnalysisModeTimeTrial = TelemetryProcessing.Enums.AnalysisSyncMode.None                      
                    };
                case RecordingMethods.AdvancedAnalysisAllLaps:
                    // Syncs all five session types and sets analysis mode AllLaps for each.
                    return new SyncOptions()
                    {
                        SyncSessionOther = true,
                        SyncSessionPractice = true,
                        SyncSessionQualifying = true,
                        SyncSessionRace = true,
                        SyncSessionTimeTrial = true,

                        AnalysisModeOther = TelemetryProcessing.Enums.AnalysisSyncMode.AllLaps,
                        AnalysisModePractice = TelemetryProcessing.Enums.AnalysisSyncMode.AllLaps,
                        AnalysisModeQualifying = TelemetryProcessing.Enums.AnalysisSyncMode.AllLaps,
                        AnalysisModeRace = TelemetryProcessing.Enums.AnalysisSyncMode.AllLaps,
                        AnalysisModeTimeTrial = TelemetryProcessing.Enums.AnalysisSyncMode.AllLaps
                    };
                case RecordingMethods.AdvancedAnalysisFastestLapPPS:
                    // Syncs all five session types and sets analysis mode FastestPerPitStop for
                    // each.
                    return new SyncOptions()
                    {
                        SyncSessionOther = true,
                        SyncSessionPractice = true,
                        SyncSessionQualifying = true,
                        SyncSessionRace = true,
                        SyncSessionTimeTrial = true,

                        AnalysisModeOther = TelemetryProcessing.Enums.AnalysisSyncMode.FastestPerPitStop,
                        AnalysisModePractice = TelemetryProcessing.Enums.AnalysisSyncMode.FastestPerPitStop,
                        AnalysisModeQualifying = TelemetryProcessing.Enums.AnalysisSyncMode.FastestPerPitStop,
                        AnalysisModeRace = TelemetryProcessing.Enums.AnalysisSyncMode.FastestPerPitStop,
                        AnalysisModeTimeTrial = TelemetryProcessing.Enums.AnalysisSyncMode.FastestPerPitStop
                    };
                // Recording methods without a case here get the same defaults as None.
                default:
                    return new SyncOptions();
            }
        }
    }
}
