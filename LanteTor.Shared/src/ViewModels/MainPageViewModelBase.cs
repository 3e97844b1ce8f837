/*
 * Loads the home page data by calling three injected fetch delegates in sequence (account, device,
 * statistics) and turning each result into bindable strings and flags. OnAppearing only raises
 * IsBusy, so nothing is fetched until ExecuteLoadItemsCommand is called. The account result is
 * used again inside the statistics update to pick the distance unit, so the account fetch has to
 * come first. Any exception is swallowed. Properties set before the failing step keep their new
 * values, later ones keep their old values, and IsBusy is always cleared at the end.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using SyreBex.ViewModels;
using TelemetryEngine.Extensions;

namespace LanteTor.Shared.ViewModels
{
    /// <summary>
    /// Loads account, device and race statistics and formats them as strings for display.
    /// </summary>
    public class MainPageViewModelBase : BaseViewModel
    {
        /// <summary>
        /// Its result is read without a null check. A null account makes the first member access
        /// throw, and the catch block then ends the load before any property changes.
        /// </summary>
        Func<Task<User_AccountViewModel>> _getAccount;
        Func<Task<User_StatisticsViewModel>> _getUserStatsFunc;
        Func<Task<User_DeviceViewModel>> _getUserDeviceFunc;
        /// <summary>
        /// Scales the clamped 0..100 usage into the range the progress bar expects. The constructor
        /// always overwrites the default of 1.
        /// </summary>
        double _analysisPctMultiplier = 1d;

        #region API Properties
        string _userEmail;
        public string UserEmail
        {
            get { return _userEmail; }
            set { SetProperty(ref _userEmail, value); }
        }

        string _deviceName;
        public string DeviceName
        {
            get { return _deviceName; }
            set { SetProperty(ref _deviceName, value); }
        }

        string _analysisUsagePct;
        public string AnalysisUsagePct
        {
            get { return _analysisUsagePct; }
            set { SetProperty(ref _analysisUsagePct, value); }
        }

        /// <summary>
        /// Holds the clamped and scaled bar value, while AnalysisUsagePct keeps the unclamped text.
        /// The two can therefore disagree above 100 or below 0.
        /// </summary>
        double _analysisUsage;
        public double AnalysisUsage
        {
            get { return _analysisUsage; }
            set { SetProperty(ref _analysisUsage, value); }
        }

        string _licenseName;
        public string LicenseName
        {
            get { return _licenseName; }
            set { SetProperty(ref _licenseName, value); }
        }

        /// <summary>
        /// Holds the account's UTC expiry converted to local time, or null when the licence has no
        /// expiry. LicenseExpiryString is built from it after it is set.
        /// </summary>
        DateTime? _licenseExpiry;
        public DateTime? LicenseExpires
        {
            get { return _licenseExpiry; }
            set { SetProperty(ref _licenseExpiry, value); }
        }

        string _licenseExpiryString;
        public string LicenseExpiryString
        {
            get { return _licenseExpiryString; }
            set { SetProperty(ref _licenseExpiryString, value); }
        }

        bool _bIsLicensed;
        public bool IsLicensed
        {
            get { return _bIsLicensed; }
            set { SetProperty(ref _bIsLicensed, value); }
        }

        bool _bIsNotLicensed;
        public bool IsNotLicensed
        {
            get { return _bIsNotLicensed; }
            set { SetProperty(ref _bIsNotLicensed, value); }
        }

        /// <summary>
        /// Reflects only the analysis storage access flag. Session storage access does not affect
        /// it.
        /// </summary>
        bool _bHasStorage;
        public bool HasStorage
        {
            get { return _bHasStorage; }
            set { SetProperty(ref _bHasStorage, value); }
        }

        /// <summary>
        /// Statistics show this placeholder until they load, and keep it if the statistics fetch
        /// returns null.
        /// </summary>
        public const string UninitialisedValueString = "--";

        string _statRaces = UninitialisedValueString;
        public string Statistic_Races
        {
            get { return _statRaces; }
            set { SetProperty(ref _statRaces, value); }
        }

        string _statWins = UninitialisedValueString;
        public string Statistic_Wins
        {
            get { return _statWins; }
            set { SetProperty(ref _statWins, value); }
        }

        string _statPodiums = UninitialisedValueString;
        public string Statistic_Podiums
        {
            get { return _statPodiums; }
            set { SetProperty(ref _statPodiums, value); }
        }

        string _statPoles = UninitialisedValueString;
        public string Statistic_Poles
        {
            get { return _statPoles; }
            set { SetProperty(ref _statPoles, value); }
        }

        string _statLapsCompleted = UninitialisedValueString;
        public string Statistic_LapsCompleted
        {
            get { return _statLapsCompleted; }
            set { SetProperty(ref _statLapsCompleted, value); }
        }

        string _statDistanceCovered = UninitialisedValueString;
        public string Statistic_DistanceCovered
        {
            get { return _statDistanceCovered; }
            set { SetProperty(ref _statDistanceCovered, value); }
        }

        string _statAvgQualifyingPos = UninitialisedValueString;
        public string Statistic_AvgQualifyingPos
        {
            get { return _statAvgQualifyingPos; }
            set { SetProperty(ref _statAvgQualifyingPos, value); }
        }

        string _statAvgFinishingPos = UninitialisedValueString;
        public string Statistic_AvgFinishingPos
        {
            get { return _statAvgFinishingPos; }
            set { SetProperty(ref _statAvgFinishingPos, value); }
        }
        #endregion

        /// <summary>
        /// Only stores the delegates and multiplier; none of the delegates is called until
        /// ExecuteLoadItemsCommand runs.
        /// </summary>
        public MainPageViewModelBase(Func<Task<User_AccountViewModel>> getAccountFunc, Func<Task<User_DeviceViewModel>> getUserDeviceFunc, Func<Task<User_StatisticsViewModel>> getUserStatsFunc, double analysisPctMultiplier)
        {
            _getAccount = getAccountFunc;
            _getUserDeviceFunc = getUserDeviceFunc;
            _getUserStatsFunc = getUserStatsFunc;
            _analysisPctMultiplier = analysisPctMultiplier;
        }

        /// <summary>
        /// Marks the page busy so a loading state shows at once. The caller must still start
        /// ExecuteLoadItemsCommand, because this method fetches nothing.
        /// </summary>
        public void OnAppearing(Action<Action> invokeOnMainThread)
        {
            IsBusy = true;
        }

        public async Task ExecuteLoadItemsCommand(Action<Action> invokeOnMainThread)
        {
            // Set again here so that a direct call, without OnAppearing first, also shows the busy
            // state.
            IsBusy = true;

            try
            {
                // Awaited before the other fetches, because its Settings are read later to choose
                // between miles and kilometres.
                var account = await _getAccount();

                // Account fields are set on the calling thread, while device and statistics
                // updates go through invokeOnMainThread.
                UserEmail = account.Name ?? string.Empty;
                // The text shows the raw percentage, while the bar value is clamped to 0..100 and
                // then scaled; for example 120 with multiplier 0.01 gives "120%" and 1.0.
                AnalysisUsagePct = $"{account.License.AnalysisUsagePct}%";
                AnalysisUsage = Math.Max(0, Math.Min(100, account.License.AnalysisUsagePct)) * _analysisPctMultiplier;
                LicenseName = account.License.LicenseName ?? string.Empty;
                LicenseExpires = account.License.LicenseExpiresUTC?.ToLocalTime();
                // Any RSDL value above zero counts as licensed; IsNotLicensed is kept as the
                // inverse for binding.
                IsLicensed = account.License.RSDL > 0;
                IsNotLicensed = !IsLicensed;
                HasStorage = account.License.AccessFlags.HasFlag(SyreBex.Enums.LicenseAccessFlags.SelvoVan_AnalysisStorage);
                // Uses the local-time expiry, formatted as a short date in the current culture.
                LicenseExpiryString = LicenseExpires.HasValue ? string.Format(Strings.Licensing_Expires, LicenseExpires.Value.ToShortDateString()) : string.Empty;

                // The device fetch starts only after the account fields are set, and the fetches
                // run one after another rather than in parallel. A null device leaves DeviceName
                // at whatever a previous load set.
                var device = await _getUserDeviceFunc();
                if (device != null)
                {
                    invokeOnMainThread(() => { DeviceName = device.DisplayName; });
                }

                // Fetched last, so a failure here still leaves the account and device values
                // shown.
                var stats = await _getUserStatsFunc();
                if (stats == null)
                {
                    // A null statistics result returns early, but the finally block still clears
                    // IsBusy.
                    return;
                }

                // The lambda captures the account from this same call, so the distance unit always
                // matches the account that was just loaded. All eight statistics are replaced
                // together in one main-thread update.
                invokeOnMainThread(() =>
                {
                    Statistic_AvgFinishingPos = stats.AvgRaceFinishPosition.ToString();
                    Statistic_AvgQualifyingPos = stats.AvgQualifyingPosition.ToString();
                    // Uses the speed unit setting to choose miles or kilometres; for example 12345
                    // m shows as 12.3 km to one decimal.
                    Statistic_DistanceCovered = account.Settings.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.MPH ? $"{stats.TotalDistanceM.ToMi(1)} mi" : $"{stats.TotalDistanceM.ToKm(1)} km";
                    Statistic_LapsCompleted = stats.TotalLaps.ToString();
                    Statistic_Podiums = stats.Podiums.ToString();
                    Statistic_Poles = stats.Poles.ToString();
                    Statistic_Races = stats.Races.ToString();
                    Statistic_Wins = stats.Wins.ToString();
                });

            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after success, after the early return for null statistics, and after a
                // swallowed exception. The busy indicator therefore never stays on after this
                // method finishes.
                IsBusy = false;
            }
        }
    }
}
