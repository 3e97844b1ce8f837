/*
 * Takes a track map params object, fills one selectable entry per enum value for the view mode and
 * label mode, and then loads the stored settings into bindable properties. The params object is
 * only written when SaveParams is called. SaveParams then copies the two selections (or their
 * fallbacks) and the three flags back into that same object. Until then, edits stay in this view
 * model and LoadParams can reload the stored values over them.
 */
using LanteTor.ViewModels.Editor.Common;
using LanteTor.Models;
using TelemetryRendering.Layouts.ComponentParams;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TelemetryRendering.Editor;
using TelemetryRendering.Components.TrackMapping;

namespace LanteTor.ViewModels.Editor.TrackMap
{
    /// <summary>
    /// Edits a track map component's view mode, driver-label mode and toggle buttons.
    /// </summary>
    public class TrackMapViewModel : ComponentBaseViewModel
    {
        /// <summary>
        /// The instance passed to the constructor is the one SaveParams changes, so the caller sees
        /// saved edits on its own reference without any copy being returned.
        /// </summary>
        TrackMapParams _componentParams;

        /// <summary>
        /// Selections are looked up here by EnumValue on load. On save only the selected entry's
        /// EnumValue is read, so the list is not searched again.
        /// </summary>
        public ObservableCollection<SelectableEnum<TrackMapViewMode>> TrackViews { get; set; } = new ObservableCollection<SelectableEnum<TrackMapViewMode>>();
        public ObservableCollection<SelectableEnum<TrackMapLabelMode>> LabelViews { get; set; } = new ObservableCollection<SelectableEnum<TrackMapLabelMode>>();

        SelectableEnum<TrackMapViewMode> _selectedTrackView;
        SelectableEnum<TrackMapLabelMode> _selectedLabelView;

        /// <summary>
        /// Backing fields for three flags whose params names differ: track name, map mode toggle
        /// and label mode toggle.
        /// </summary>
        bool _bShowTrackName;
        bool _bShowTrackViewToggleButton;
        bool _bShowDriverLabelToggleButton;
        
        public TrackMapViewModel(TrackMapParams componentParams)
        {
            _componentParams = componentParams;

            PageTitle = "TrackMap Properties";

            // One selectable entry is made per enum value. These entries must exist before
            // LoadParams, which searches them for the stored modes.
            foreach (TrackMapViewMode mode in Enum.GetValues(typeof(TrackMapViewMode)))
                TrackViews.Add(new SelectableEnum<TrackMapViewMode>(mode));

            foreach (TrackMapLabelMode labelMode in Enum.GetValues(typeof(TrackMapLabelMode)))
                LabelViews.Add(new SelectableEnum<TrackMapLabelMode>(labelMode));

            LoadParams();
        }

        public SelectableEnum<TrackMapViewMode> SelectedTrackView { get => _selectedTrackView; set => SetProperty(ref _selectedTrackView, value); }
        public SelectableEnum<TrackMapLabelMode> SelectedLabelView { get => _selectedLabelView; set => SetProperty(ref _selectedLabelView, value); }

        public bool ShowTrackName { get => _bShowTrackName; set => SetProperty(ref _bShowTrackName, value); }
        public bool ShowTrackViewToggleButton { get => _bShowTrackViewToggleButton; set => SetProperty(ref _bShowTrackViewToggleButton, value); }
        public bool ShowDriverLabelToggleButton { get => _bShowDriverLabelToggleButton; set => SetProperty(ref _bShowDriverLabelToggleButton, value); }

        public override void LoadParams()
        {
            // If no entry matches the stored mode, the selection is null. SaveParams then writes
            // the fallback.
            SelectedTrackView = TrackViews.Where(e => e.EnumValue == _componentParams.MapViewMode).FirstOrDefault();
            SelectedLabelView = LabelViews.Where(e => e.EnumValue == _componentParams.DriverLabelMode).FirstOrDefault();

            ShowTrackName = _componentParams.ShowTrackName;
            // The view model's toggle names map to ShowMapModeToggle and ShowLabelModeToggle on
            // the params.
            ShowTrackViewToggleButton = _componentParams.ShowMapModeToggle;
            ShowDriverLabelToggleButton = _componentParams.ShowLabelModeToggle;
        }

        /// <summary>
        /// No track map rule is added here, so validation gives whatever the base class returns.
        /// </summary>
        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // With nothing selected, the view saves as TrackPlayer_NoOrientation and the labels
            // save as All_Short.
            _componentParams.MapViewMode = SelectedTrackView?.EnumValue ?? TrackMapViewMode.TrackPlayer_NoOrientation;
            _componentParams.DriverLabelMode = SelectedLabelView?.EnumValue ?? TrackMapLabelMode.All_Short;

            // The flags are copied as they are, with no checks between them.
            _componentParams.ShowTrackName = ShowTrackName;
            _componentParams.ShowMapModeToggle = ShowTrackViewToggleButton;
            _componentParams.ShowLabelModeToggle = ShowDriverLabelToggleButton;
        }
    }
}
