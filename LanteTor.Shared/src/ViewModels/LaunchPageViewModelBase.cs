/*
 * Drives the launch screen by composing four child view models and forwarding their collections
 * for binding. Each selection setter copies its choice into the shared StartParams, so StartParams
 * builds up the launch configuration as the user picks. OnAppearing clears the selections and
 * starts a background load. The load fills game interfaces and recording options first, copies
 * their selections on the main thread, then loads dashboards and copies that selection. The
 * recording warning properties are derived from the selected game interface, the selected
 * recording option and the license flags, so both of those setters raise change notifications for
 * them.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using LanteTor.Shared.Models;
using LanteTor.Shared.Enums;
using TelemetryRendering.Editor;
using SyreBex.Enums;

namespace LanteTor.Shared.ViewModels
{
    public class LaunchPageViewModelBase : BaseViewModel
    {
        /// <summary>
        /// Child view models are created once in the constructor and never replaced. The page reads
        /// their collections and selections but does not bind to them directly.
        /// </summary>
        DashboardsViewModelBase _dashboards;
        GameInterfacesViewModelBase _gameInterfaces;
        RecordingOptionsViewModelBase _recordingOptions;
        RemoteTelemetryOptionsViewModelBase _remoteTelemetryOptions;

        /// <summary>
        /// Each forwarding property returns the child's collection instance, so items added by the
        /// child's loader reach bindings on this page.
        /// </summary>
        public ObservableCollection<DashboardEntity> Dashboards => _dashboards.Dashboards;
        public ObservableCollection<GameInterfaceEntity> GameInterfaces => _gameInterfaces.GameInterfaces;
        public ObservableCollection<RecordingOptionEntity> RecordingOptions => _recordingOptions.RecordingOptions;
        public ObservableCollection<RemoteTelemetryOptionEntity> RemoteTelemetryOptions => _remoteTelemetryOptions.RemoteTelemetryOptions;

        /// <summary>
        /// Shared with the child loaders in ExecuteLoadItemsCommand, and updated in place by the
        /// selection setters. Clearing a selection to null leaves the stored value untouched.
        /// </summary>
        protected StartParams _startParams { get; set; }
        protected LicenseAccessFlags _accessFlags { get; set; }

        public LaunchPageViewModelBase(EditorSyncHelper helper, StartParams startParams, SelroLixLicenseFlags rsdl, LicenseAccessFlags accessFlags)
        {
            _dashboards = new DashboardsViewModelBase();
            // The boolean argument is passed as it stands. rsdl is forwarded only to this child.
            _gameInterfaces = new GameInterfacesViewModelBase(rsdl, false);
            _recordingOptions = new RecordingOptionsViewModelBase();
            _remoteTelemetryOptions = new RemoteTelemetryOptionsViewModelBase();
            _helper = helper;
            _startParams = startParams;
            _accessFlags = accessFlags;
        }

        DashboardEntity _selectedDashboard;
        public DashboardEntity SelectedDashboard
        {
            get { return _selectedDashboard; }
            set
            {
                SetProperty(ref _selectedDashboard, value);

                if(value != null)
                {
                    // Copied only for a non-null dashboard, so clearing the selection keeps the
                    // last DashboardID in StartParams.
                    _startParams.DashboardID = value.Dashboard.Dashboard.DashboardID;
                }
            }
        }

        GameInterfaceEntity _selectedGameInterface;
        public GameInterfaceEntity SelectedGameInterface
        {
            get { return _selectedGameInterface; }
            set
            {
                // For a non-null interface, the setter copies the interface and its
                // CreateAsRSTXReader setting into StartParams. It then refreshes the three status
                // flags from the entity. A null value changes none of these, so the flags keep
                // their previous state.
                SetProperty(ref _selectedGameInterface, value);

                if (value != null)
                {
                    _startParams.GameInterface = value.GameInterface;
                    _startParams.CreateAsRSTXReader = value.CreateAsRSTXReader;

                    SelectedGameInterfaceNotLicensed = !value.IsLicensed;
                    SelectedGameRequiresConsoleIPAddress = value.RequiresConsoleIPAddress;
                    SelectedGameInterfaceHasSetupUrl = !string.IsNullOrEmpty(value.SetupPageUrl);

                    // The warning properties read _selectedGameInterface, so they must be
                    // re-raised after it changes, or bindings would show stale warnings.
                    OnPropertyChanged("ShowRecordingOptionWarning");
                    OnPropertyChanged("SelectedAnalysisRecordingOptionNotSupported");
                    OnPropertyChanged("RecordingOptionWarningText");
                }
            }
        }

        string _consoleIPAddress;
        public string ConsoleIPAddress
        {
            get { return _consoleIPAddress; }
            set
            {
                SetProperty(ref _consoleIPAddress, value);

                if (value != null)
                {
                    // Null is skipped, so OnAppearing clearing the address does not erase
                    // StartParams.ConsoleIPAddress. The load restores it from that value.
                    _startParams.ConsoleIPAddress = value;
                }
            }
        }

        bool _selectedGameRequiresConsoleIPAddress;
        public bool SelectedGameRequiresConsoleIPAddress
        {
            get { return _selectedGameRequiresConsoleIPAddress; }
            set { SetProperty(ref _selectedGameRequiresConsoleIPAddress, value); }
        }

        bool _selectedGameIntefaceNotLicensed;
        public bool SelectedGameInterfaceNotLicensed
        {
            get { return _selectedGameIntefaceNotLicensed; }
            set { SetProperty(ref _selectedGameIntefaceNotLicensed, value); }
        }

        bool _selectedGameIntefaceHasSetupUrl;
        public bool SelectedGameInterfaceHasSetupUrl
        {
            get { return _selectedGameIntefaceHasSetupUrl; }
            set { SetProperty(ref _selectedGameIntefaceHasSetupUrl, value); }
        }

        bool _selectedRecordingOptionNotLicensed;
        public bool SelectedRecordingOptionNotLicensed
        {
            get { return _selectedRecordingOptionNotLicensed; }
            set { SetProperty(ref _selectedRecordingOptionNotLicensed, value); }
        }

        /// <summary>
        /// True only when both selections exist, the option's enum value is greater than
        /// SessionHistory, and the interface reports IsAnalysisSupported as false. The result
        /// depends on the numeric order of RecordingMethods.
        /// </summary>
        public bool SelectedAnalysisRecordingOptionNotSupported
        {
            get
            {
                return _selectedRecordingOption != null
                    && _selectedRecordingOption.RecordingOption > RecordingMethods.SessionHistory
                    && _selectedGameInterface != null
                    && _selectedGameInterface.IsAnalysisSupported == false;
            }
        }

        public bool ShowRecordingOptionWarning => SelectedRecordingOptionNotLicensed || SelectedAnalysisRecordingOptionNotSupported;

        public string RecordingOptionWarningText
        {
            get
            {
                // The licensing message takes precedence. When both conditions hold, only the
                // not-licensed text is shown. When neither holds, the text is empty.
                if (SelectedRecordingOptionNotLicensed) return Strings.Launch_Warning_AnalysisNotLicensed;
                if (SelectedAnalysisRecordingOptionNotSupported) return Strings.Launch_Warning_AnalysisNotSupported;
                return string.Empty;
            }
        }

        RecordingOptionEntity _selectedRecordingOption;
        public RecordingOptionEntity SelectedRecordingOption
        {
            get { return _selectedRecordingOption; }
            set
            {
                SetProperty(ref _selectedRecordingOption, value);

                if(value != null)
                {
                    _startParams.RecordingOption = value.RecordingOption;
                    // && binds tighter than ||, so this is (advanced option without
                    // SelvoVan_AnalysisStorage) or (SessionHistory without
                    // SelvoVan_SessionStorage). For example, AdvancedAnalysisAllLaps with no
                    // analysis flag gives true. SessionHistory with the session flag gives false.
                    // None always gives false.
                    SelectedRecordingOptionNotLicensed =
                        (value.RecordingOption == RecordingMethods.AdvancedAnalysisAllLaps || value.RecordingOption == RecordingMethods.AdvancedAnalysisFastestLapPPS)
                        && !_accessFlags.HasFlag(LicenseAccessFlags.SelvoVan_AnalysisStorage)
                        || (value.RecordingOption == RecordingMethods.SessionHistory && !_accessFlags.HasFlag(LicenseAccessFlags.SelvoVan_SessionStorage))
                        ;

                    // Raised after the flag is recomputed, so bindings read the new value.
                    OnPropertyChanged("ShowRecordingOptionWarning");
                    OnPropertyChanged("SelectedAnalysisRecordingOptionNotSupported");
                    OnPropertyChanged("RecordingOptionWarningText");
                }
            }
        }

        RemoteTelemetryOptionEntity _selectedRemoteTelemetryOption;
        public RemoteTelemetryOptionEntity SelectedRemoteTelemetryOption
        {
            get { return _selectedRemoteTelemetryOption; }
            set
            {
                // Unlike the other selections, this one is not written into StartParams.
                SetProperty(ref _selectedRemoteTelemetryOption, value);
            }
        }

        bool _bIsLoadingDashboards;
        public bool IsLoadingDashboards
        {
            get { return _bIsLoadingDashboards; }
            set { SetProperty(ref _bIsLoadingDashboards, value); }
        }

        /// <summary>
        /// The nulls pass through the setters, which skip StartParams, so the values held there
        /// survive and are used by the load to restore selections. The load task is not awaited, so
        /// this method returns before loading finishes.
        /// </summary>
        public void OnAppearing(Action<Action> invokeOnMainThread)
        {
            SelectedGameInterface = null;
            SelectedRecordingOption = null;
            SelectedDashboard = null;
            ConsoleIPAddress = null;

            Task.Run(async () => await ExecuteLoadItemsCommand(invokeOnMainThread));
        }

        EditorSyncHelper _helper;

        public async Task ExecuteLoadItemsCommand(Action<Action> invokeOnMainThread)
        {
            IsBusy = true;

            try
            {
                // Reassigning through the setter notifies bindings of the address held in
                // StartParams.
                ConsoleIPAddress = _startParams.ConsoleIPAddress;

                // These two loads run in sequence and must finish before their selections are read
                // below.
                await _gameInterfaces.ExecuteLoadItemsCommand(_startParams, invokeOnMainThread);
                await _recordingOptions.ExecuteLoadItemsCommand(_startParams, invokeOnMainThread);

                invokeOnMainThread(() =>
                {
                    // The child view models pick their selection from StartParams.
                    SelectedGameInterface = _gameInterfaces.SelectedGameInterface;
                    // Assigning through this page's setters writes the choices back to StartParams
                    // and recomputes the warnings.
                    SelectedRecordingOption = _recordingOptions.SelectedRecordingOption;
                });

                // Dashboards are loaded only after the other selections have been applied, using
                // the helper passed to the constructor.
                await _dashboards.ExecuteLoadItemsCommand(_helper, _startParams, invokeOnMainThread);

                invokeOnMainThread(() =>
                {
                    SelectedDashboard = _dashboards.SelectedDashboard;
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whether the load completes or throws.
                IsBusy = false;
            }
        }
    }
}
