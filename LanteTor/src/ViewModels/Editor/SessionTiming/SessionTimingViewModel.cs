/*
 * Edits which layout a session timing component shows for each session type, once while the
 * session runs and once after it finishes. AssignableLayouts holds a use-default entry with an
 * empty ID, followed by the custom layouts. CustomLayouts holds only the custom layouts, as the
 * same instances. LoadParams builds both lists from the params and resolves ten selections by
 * layout ID, and SaveParams rebuilds the layout dictionary and writes each selected ID back.
 * AddLayout and RemoveLayout keep both lists in step, and a removal sends the removed layout's
 * selections back to the first assignable entry.
 */
using System;

using LanteTor.ViewModels.Editor.Common;

using Xamarin.Forms;
using System.Collections.Generic;
using TelemetryRendering.Layouts.ComponentParams;
using LanteTor.Models;
using TelemetryEngine.Telemetry;
using System.Linq;
using System.Collections.ObjectModel;
using LanteTor.Shared;

namespace LanteTor.ViewModels.Editor.SessionTiming
{
    public class SessionTimingViewModel : ComponentBaseViewModel
    {
        #region Data-Bound Collections
        /// <summary>
        /// Every selection property points at an item of this list. Its first item is the
        /// use-default placeholder, which is what the fallbacks below pick.
        /// </summary>
        public ObservableCollection<SessionTimingLayoutViewModel> AssignableLayouts { get; set; } = new ObservableCollection<SessionTimingLayoutViewModel>();
        /// <summary>
        /// Only these layouts are written to the params' layout dictionary on save; the placeholder
        /// is never added to this list.
        /// </summary>
        public ObservableCollection<SessionTimingLayoutViewModel> CustomLayouts { get; set; } = new ObservableCollection<SessionTimingLayoutViewModel>();
        #endregion

        #region Backing Fields
        private SessionTimingParams _componentParams;

        /// <summary>
        /// Five selections for a running session and five for a finished one, one per session type.
        /// </summary>
        private SessionTimingLayoutViewModel _selected_SessRun_Default;
        private SessionTimingLayoutViewModel _selected_SessRun_Practice;
        private SessionTimingLayoutViewModel _selected_SessRun_Qualifying;
        private SessionTimingLayoutViewModel _selected_SessRun_Race;
        private SessionTimingLayoutViewModel _selected_SessRun_TimeTrial;

        private SessionTimingLayoutViewModel _selected_SessFin_Default;
        private SessionTimingLayoutViewModel _selected_SessFin_Practice;
        private SessionTimingLayoutViewModel _selected_SessFin_Qualifying;
        private SessionTimingLayoutViewModel _selected_SessFin_Race;
        private SessionTimingLayoutViewModel _selected_SessFin_TimeTrial;

        private SessionTimingLayoutViewModel _selectedLayout;
        #endregion

        #region Constructor        
        public SessionTimingViewModel(SessionTimingParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "SessionTiming Properties";
            LoadParams();
        }
        #endregion

        #region Public Properties        
        public SessionTimingLayoutViewModel SelectedLayout
        {
            get => _selectedLayout; set => SetProperty(ref _selectedLayout, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionRunningDefault
        {
            get => _selected_SessRun_Default; set => SetProperty(ref _selected_SessRun_Default, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionRunningPractice
        {
            get => _selected_SessRun_Practice; set => SetProperty(ref _selected_SessRun_Practice, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionRunningQualifying
        {
            get => _selected_SessRun_Qualifying; set => SetProperty(ref _selected_SessRun_Qualifying, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionRunningRace
        {
            get => _selected_SessRun_Race; set => SetProperty(ref _selected_SessRun_Race, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionRunningTimeTrial
        {
            get => _selected_SessRun_TimeTrial; set => SetProperty(ref _selected_SessRun_TimeTrial, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionFinishedDefault
        {
            get => _selected_SessFin_Default; set => SetProperty(ref _selected_SessFin_Default, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionFinishedPractice
        {
            get => _selected_SessFin_Practice; set => SetProperty(ref _selected_SessFin_Practice, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionFinishedQualifying
        {
            get => _selected_SessFin_Qualifying; set => SetProperty(ref _selected_SessFin_Qualifying, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionFinishedRace
        {
            get => _selected_SessFin_Race; set => SetProperty(ref _selected_SessFin_Race, value);
        }
        public SessionTimingLayoutViewModel SelectedSessionFinishedTimeTrial
        {
            get => _selected_SessFin_TimeTrial; set => SetProperty(ref _selected_SessFin_TimeTrial, value);
        }
        #endregion

        #region BaseVM Methods
        public override void LoadParams()
        {
            // Both lists are cleared first, so a repeated call does not duplicate entries.
            CustomLayouts.Clear();
            AssignableLayouts.Clear();

            // The placeholder goes first, so FirstOrDefault on AssignableLayouts returns it as
            // long as it has not been removed.
            AssignableLayouts.Add(new SessionTimingLayoutViewModel(new SessionTimingLayoutParams() { SessionTimingLayoutID = Guid.Empty, LayoutName = Strings.Editor_UseDefault }));
            foreach (var layout in _componentParams.Layouts.Values)
            {
                // One view model per stored layout is shared by both lists, so an edit made
                // through either list changes the same object.
                var layoutVM = new SessionTimingLayoutViewModel(layout);
                AssignableLayouts.Add(layoutVM);
                CustomLayouts.Add(layoutVM);
            }

            // Resolves one session type against an ID map. A missing key and an ID that matches no
            // assignable layout both fall back to the first entry, so the ID of a layout no longer
            // stored loads as use-default. Matching is by ID, and since the placeholder's ID is
            // Guid.Empty, a stored empty ID selects it directly.
            var LoadItem = new Func<Dictionary<SessionTypes, Guid>, SessionTypes, SessionTimingLayoutViewModel>(
                (source, sessionType) => 
                {
                    if (source.ContainsKey(sessionType) == false)
                        return AssignableLayouts.FirstOrDefault();
                    else
                        return AssignableLayouts.Where(t => t.SessionTimingLayoutID == source[sessionType]).FirstOrDefault() 
                            ?? AssignableLayouts.FirstOrDefault();
                });

            // Running selections read Layout_Racing, and finished selections read Layout_Finished.
            SelectedSessionRunningDefault   = LoadItem(_componentParams.Layout_Racing, SessionTypes.Default);
            SelectedSessionRunningPractice  = LoadItem(_componentParams.Layout_Racing, SessionTypes.Practice);
            SelectedSessionRunningQualifying = LoadItem(_componentParams.Layout_Racing, SessionTypes.Qualify);
            SelectedSessionRunningRace      = LoadItem(_componentParams.Layout_Racing, SessionTypes.Race);
            SelectedSessionRunningTimeTrial = LoadItem(_componentParams.Layout_Racing, SessionTypes.TimeTrial);

            SelectedSessionFinishedDefault   = LoadItem(_componentParams.Layout_Finished, SessionTypes.Default);
            SelectedSessionFinishedPractice  = LoadItem(_componentParams.Layout_Finished, SessionTypes.Practice);
            SelectedSessionFinishedQualifying = LoadItem(_componentParams.Layout_Finished, SessionTypes.Qualify);
            SelectedSessionFinishedRace      = LoadItem(_componentParams.Layout_Finished, SessionTypes.Race);
            SelectedSessionFinishedTimeTrial = LoadItem(_componentParams.Layout_Finished, SessionTypes.TimeTrial);
        }
        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }
        public override void SaveParams()
        {
            // The dictionary is replaced rather than edited, so a layout removed in the editor
            // also leaves the params. Each layout saves its own state before its params are added.
            // Dictionary.Add throws if two custom layouts share an ID.
            _componentParams.Layouts = new Dictionary<Guid, SessionTimingLayoutParams>();
            foreach (var layout in CustomLayouts)
            {
                layout.SaveParams();
                _componentParams.Layouts.Add(layout.SessionTimingLayoutID, layout.ComponentParams);
            }

            // Each selection must be non-null here. LoadParams always sets one, since
            // AssignableLayouts begins with the placeholder. The indexer adds or overwrites the
            // key, and a use-default selection stores Guid.Empty.
            _componentParams.Layout_Racing[SessionTypes.Default] = SelectedSessionRunningDefault.SessionTimingLayoutID;
            _componentParams.Layout_Racing[SessionTypes.Practice] = SelectedSessionRunningPractice.SessionTimingLayoutID;
            _componentParams.Layout_Racing[SessionTypes.Qualify] = SelectedSessionRunningQualifying.SessionTimingLayoutID;
            _componentParams.Layout_Racing[SessionTypes.Race] = SelectedSessionRunningRace.SessionTimingLayoutID;
            _componentParams.Layout_Racing[SessionTypes.TimeTrial] = SelectedSessionRunningTimeTrial.SessionTimingLayoutID;

            _componentParams.Layout_Finished[SessionTypes.Default] = SelectedSessionFinishedDefault.SessionTimingLayoutID;
            _componentParams.Layout_Finished[SessionTypes.Practice] = SelectedSessionFinishedPractice.SessionTimingLayoutID;
            _componentParams.Layout_Finished[SessionTypes.Qualify] = SelectedSessionFinishedQualifying.SessionTimingLayoutID;
            _componentParams.Layout_Finished[SessionTypes.Race] = SelectedSessionFinishedRace.SessionTimingLayoutID;
            _componentParams.Layout_Finished[SessionTypes.TimeTrial] = SelectedSessionFinishedTimeTrial.SessionTimingLayoutID;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The same instance goes into both lists. Nothing checks for an existing ID, so a
        /// duplicate ID only fails later, when SaveParams adds it to the dictionary.
        /// </summary>
        public void AddLayout(SessionTimingLayoutViewModel layout)
        {
            AssignableLayouts.Add(layout);
            CustomLayouts.Add(layout);
        }
        /// <summary>
        /// The layout leaves both lists, then each of the ten selections whose ID matches it falls
        /// back to the first assignable entry, normally the placeholder. Comparison is by ID, so a
        /// selection holding a different instance with the same ID is also reset. The selections
        /// must be non-null, as in SaveParams.
        /// </summary>
        public void RemoveLayout(SessionTimingLayoutViewModel layout)
        {
            AssignableLayouts.Remove(layout);
            CustomLayouts.Remove(layout);

            if (SelectedSessionRunningDefault.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionRunningDefault = AssignableLayouts.FirstOrDefault();
            if (SelectedSessionRunningPractice.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionRunningPractice = AssignableLayouts.FirstOrDefault();
            if (SelectedSessionRunningQualifying.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionRunningQualifying = AssignableLayouts.FirstOrDefault();
            if (SelectedSessionRunningRace.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionRunningRace = AssignableLayouts.FirstOrDefault();
            if (SelectedSessionRunningTimeTrial.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionRunningTimeTrial = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionFinishedDefault.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionFinishedDefault = AssignableLayouts.FirstOrDefault();
            if (SelectedSessionFinishedPractice.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionFinishedPractice = AssignableLayouts.FirstOrDefault();
            if (SelectedSessionFinishedQualifying.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionFinishedQualifying = AssignableLayouts.FirstOrDefault();
            if (SelectedSessionFinishedRace.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionFinishedRace = AssignableLayouts.FirstOrDefault();
            if (SelectedSessionFinishedTimeTrial.SessionTimingLayoutID == layout.SessionTimingLayoutID)
                SelectedSessionFinishedTimeTrial = AssignableLayouts.FirstOrDefault();

            // Raises change notices for the collection properties themselves, in addition to the
            // collection-change events that Remove raises.
            OnPropertyChanged(nameof(AssignableLayouts));
            OnPropertyChanged(nameof(CustomLayouts));
        }
        #endregion
    }
}
