/*
 * Edits lap timing layouts and chooses which layout is shown for each session type, separately
 * while a session is running and after it has finished. LoadParams builds two collections that
 * share the same layout view models. AssignableLayouts starts with a Use Default placeholder whose
 * ID is Guid.Empty, while CustomLayouts holds only stored layouts. Ten selection properties, one
 * for each state and session type, each point at an entry of AssignableLayouts. SaveParams
 * rebuilds the stored layouts from CustomLayouts and records each selection as a layout ID, with
 * Guid.Empty standing for the default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using LanteTor.Models;
using LanteTor.Shared;
using LanteTor.ViewModels.Editor.Common;
using LanteTor.Views.Editor.LapTiming;

using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

using TelemetryEngine.Telemetry;
using Telemetry = TelemetryEngine.Telemetry;

namespace LanteTor.ViewModels.Editor.LapTiming
{
    public class LapTimingViewModel : ComponentBaseViewModel
    {
        /// <summary>
        /// These are the choices for the session selectors. Once LoadParams has run, the first
        /// entry is the Use Default placeholder, which the fallbacks in LoadItem and RemoveLayout
        /// rely on.
        /// </summary>
        public ObservableCollection<LapTimingLayoutViewModel> AssignableLayouts { get; set; } = new ObservableCollection<LapTimingLayoutViewModel>();

        /// <summary>
        /// This holds only the layouts that get saved. The placeholder is never added here, so it
        /// never reaches the stored Layouts dictionary.
        /// </summary>
        public ObservableCollection<LapTimingLayoutViewModel> CustomLayouts { get; set; } = new ObservableCollection<LapTimingLayoutViewModel>();

        public LapTimingViewModel(LapTimingParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "LapTiming Properties";

            LoadParams();
        }

        private LapTimingParams _componentParams;

        private LapTimingLayoutViewModel _selectedLayout;
        
        public LapTimingLayoutViewModel SelectedLayout
        {
            get => _selectedLayout;
            set { SetProperty(ref _selectedLayout, value); }
        }

        /// <summary>
        /// Selections for a running session, one for each session type; SaveParams writes them into
        /// Layout_Racing.
        /// </summary>
        private LapTimingLayoutViewModel _selected_SessRun_Default;
        private LapTimingLayoutViewModel _selected_SessRun_Practice;
        private LapTimingLayoutViewModel _selected_SessRun_Qualifying;
        private LapTimingLayoutViewModel _selected_SessRun_Race;
        private LapTimingLayoutViewModel _selected_SessRun_TimeTrial;

        /// <summary>
        /// Selections for a finished session, which SaveParams writes into Layout_Finished.
        /// </summary>
        private LapTimingLayoutViewModel _selected_SessFin_Default;
        private LapTimingLayoutViewModel _selected_SessFin_Practice;
        private LapTimingLayoutViewModel _selected_SessFin_Qualifying;
        private LapTimingLayoutViewModel _selected_SessFin_Race;
        private LapTimingLayoutViewModel _selected_SessFin_TimeTrial;

        public LapTimingLayoutViewModel SelectedSessionRunningDefault
        {
            get => _selected_SessRun_Default;
            set { SetProperty(ref _selected_SessRun_Default, value); }
        }

        public LapTimingLayoutViewModel SelectedSessionRunningPractice
        {
            get => _selected_SessRun_Practice;
            set { SetProperty(ref _selected_SessRun_Practice, value); }
        }

        public LapTimingLayoutViewModel SelectedSessionRunningQualifying
        {
            get => _selected_SessRun_Qualifying;
            set { SetProperty(ref _selected_SessRun_Qualifying, value); }
        }

        public LapTimingLayoutViewModel SelectedSessionRunningRace
        {
            get => _selected_SessRun_Race;
            set { SetProperty(ref _selected_SessRun_Race, value); }
        }

        public LapTimingLayoutViewModel SelectedSessionRunningTimeTrial
        {
            get => _selected_SessRun_TimeTrial;
            set { SetProperty(ref _selected_SessRun_TimeTrial, value); }
        }

        public LapTimingLayoutViewModel SelectedSessionFinishedDefault
        {
            get => _selected_SessFin_Default;
            set { SetProperty(ref _selected_SessFin_Default, value); }
        }

        public LapTimingLayoutViewModel SelectedSessionFinishedPractice
        {
            get => _selected_SessFin_Practice;
            set { SetProperty(ref _selected_SessFin_Practice, value); }
        }

        public LapTimingLayoutViewModel SelectedSessionFinishedQualifying
        {
            get => _selected_SessFin_Qualifying;
            set { SetProperty(ref _selected_SessFin_Qualifying, value); }
        }

        public LapTimingLayoutViewModel SelectedSessionFinishedRace
        {
            get => _selected_SessFin_Race;
            set { SetProperty(ref _selected_SessFin_Race, value); }
        }

        public LapTimingLayoutViewModel SelectedSessionFinishedTimeTrial
        {
            get => _selected_SessFin_TimeTrial;
            set { SetProperty(ref _selected_SessFin_TimeTrial, value); }
        }

        #region IComponentEditableViewModel

        /// <summary>
        /// Adding the layout to both collections makes it selectable for sessions and includes it
        /// in the next SaveParams.
        /// </summary>
        public void AddLayout(LapTimingLayoutViewModel layout)
        {
            AssignableLayouts.Add(layout);
            CustomLayouts.Add(layout);
        }

        public void RemoveLayout(LapTimingLayoutViewModel layout)
        {
            AssignableLayouts.Remove(layout);
            CustomLayouts.Remove(layout);

            // Any selection that pointed at the removed layout, compared by ID, falls back to the
            // first assignable entry, which after LoadParams is the Use Default placeholder.
            // Selections of other layouts keep their value.
            if (SelectedSessionRunningDefault.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionRunningDefault = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionRunningPractice.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionRunningPractice = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionRunningQualifying.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionRunningQualifying = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionRunningRace.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionRunningRace = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionRunningTimeTrial.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionRunningTimeTrial = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionFinishedDefault.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionFinishedDefault = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionFinishedPractice.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionFinishedPractice = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionFinishedQualifying.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionFinishedQualifying = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionFinishedRace.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionFinishedRace = AssignableLayouts.FirstOrDefault();

            if (SelectedSessionFinishedTimeTrial.LapTimingLayoutID == layout.LapTimingLayoutID)
                SelectedSessionFinishedTimeTrial = AssignableLayouts.FirstOrDefault();

            // Signals that both collection properties changed, on top of the change events the
            // collections raise themselves.
            OnPropertyChanged("AssignableLayouts");
            OnPropertyChanged("CustomLayouts");
        }

        #endregion

        public override void LoadParams()
        {
            // Both collections are cleared so that calling this again rebuilds them instead of
            // appending. The placeholder is added before any stored layout so that it comes first.
            CustomLayouts.Clear();
            AssignableLayouts.Clear();
            // Define an empty layout that just signifies it will use the defaults
            AssignableLayouts.Add(new LapTimingLayoutViewModel(new LapTimingLayoutParams()
            {
                LapTimingLayoutID = Guid.Empty,
                LayoutName = Strings.Editor_UseDefault,
            }));

            foreach (var layout in _componentParams.Layouts.Values)
            {
                // One view model is shared by both collections, so an edit made through either one
                // shows in the other and is saved.
                var layoutVm = new LapTimingLayoutViewModel(layout);

                AssignableLayouts.Add(layoutVm);
                CustomLayouts.Add(layoutVm);
            }

            // Resolves a stored assignment to an entry of AssignableLayouts. A missing key, or an
            // ID that matches no entry, falls back to the first entry, which is the placeholder. A
            // stored Guid.Empty matches the placeholder directly. For example, suppose Race maps
            // to an existing layout ID, Practice is absent, and Qualify maps to an ID no longer in
            // Layouts. Then Race selects that layout, while Practice and Qualify select Use
            // Default.
            LapTimingLayoutViewModel LoadItem(Dictionary<SessionTypes, Guid> source, SessionTypes sessionType)
            {
                if (!source.ContainsKey(sessionType))
                    return AssignableLayouts.FirstOrDefault();

                return AssignableLayouts.Where(t => t.LapTimingLayoutID == source[sessionType]).FirstOrDefault()
                    ?? AssignableLayouts.FirstOrDefault();
            }

            // Running selections read Layout_Racing and finished selections read Layout_Finished,
            // matching the keys that SaveParams writes.
            SelectedSessionRunningDefault = LoadItem(_componentParams.Layout_Racing, SessionTypes.Default);
            SelectedSessionRunningPractice = LoadItem(_componentParams.Layout_Racing, SessionTypes.Practice);
            SelectedSessionRunningQualifying = LoadItem(_componentParams.Layout_Racing, SessionTypes.Qualify);
            SelectedSessionRunningRace = LoadItem(_componentParams.Layout_Racing, SessionTypes.Race);
            SelectedSessionRunningTimeTrial = LoadItem(_componentParams.Layout_Racing, SessionTypes.TimeTrial);
            SelectedSessionFinishedDefault = LoadItem(_componentParams.Layout_Finished, SessionTypes.Default);
            SelectedSessionFinishedPractice = LoadItem(_componentParams.Layout_Finished, SessionTypes.Practice);
            SelectedSessionFinishedQualifying = LoadItem(_componentParams.Layout_Finished, SessionTypes.Qualify);
            SelectedSessionFinishedRace = LoadItem(_componentParams.Layout_Finished, SessionTypes.Race);
            SelectedSessionFinishedTimeTrial = LoadItem(_componentParams.Layout_Finished, SessionTypes.TimeTrial);
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // The dictionary is replaced rather than updated, so layouts removed from
            // CustomLayouts drop out of the stored set. Dictionary.Add throws if two custom
            // layouts share an ID.
            _componentParams.Layouts = new Dictionary<Guid, LapTimingLayoutParams>();

            foreach (var layout in CustomLayouts)
            {
                // Each layout saves its own fields first, so the params object added here is up to
                // date.
                layout.SaveParams();
                _componentParams.Layouts.Add(layout.LapTimingLayoutID, layout.ComponentParams);
            }

            // Save the assignments where "Use Default" is saved as Guid.Empty, which is what the default value is
            // And if non Guid.Empty, it means non-default.
            _componentParams.Layout_Racing[SessionTypes.Default]     = SelectedSessionRunningDefault.LapTimingLayoutID;
            _componentParams.Layout_Racing[SessionTypes.Practice]    = SelectedSessionRunningPractice.LapTimingLayoutID;
            _componentParams.Layout_Racing[SessionTypes.Qualify]  = SelectedSessionRunningQualifying.LapTimingLayoutID;
            _componentParams.Layout_Racing[SessionTypes.Race]        = SelectedSessionRunningRace.LapTimingLayoutID;
            _componentParams.Layout_Racing[SessionTypes.TimeTrial]   = SelectedSessionRunningTimeTrial.LapTimingLayoutID;
            // The indexer adds a missing key or overwrites an existing one. After a save, all five
            // session types are therefore present in Layout_Finished, as they are in
            // Layout_Racing.
            _componentParams.Layout_Finished[SessionTypes.Default]     = SelectedSessionFinishedDefault.LapTimingLayoutID;
            _componentParams.Layout_Finished[SessionTypes.Practice]    = SelectedSessionFinishedPractice.LapTimingLayoutID;
            _componentParams.Layout_Finished[SessionTypes.Qualify]  = SelectedSessionFinishedQualifying.LapTimingLayoutID;
            _componentParams.Layout_Finished[SessionTypes.Race]        = SelectedSessionFinishedRace.LapTimingLayoutID;
            _componentParams.Layout_Finished[SessionTypes.TimeTrial]   = SelectedSessionFinishedTimeTrial.LapTimingLayoutID;
        }
    }
}
