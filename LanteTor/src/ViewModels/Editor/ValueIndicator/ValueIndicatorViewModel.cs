/*
 * Edits a value indicator component. The constructor fills the value type and ring type choices,
 * then calls LoadParams, which copies the given ValueIndicatorParams into bindable properties.
 * SaveParams writes them back into that same object. Alongside the colors, the editor holds a ring
 * type, an invert flag and a value source, and the value source drives three highlight colors.
 * Alerts are kept in a private working list, and UpdateView copies that list into the bound Alerts
 * collection after each change, so saving follows the displayed order.
 */
using LanteTor.Helpers;
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using LanteTor.ViewModels.Editor.Text;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;

using TelemetryRendering;
using TelemetryRendering.Components.ValueIndicator;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;

using static TelemetryRendering.Components.ValueIndicator.ValueIndicator;

namespace LanteTor.ViewModels.Editor.ValueIndicator
{
    public class ValueIndicatorViewModel : ComponentBaseViewModel
    {
        //
        // VARIABLES

        private ValueIndicatorParams _componentParams;
        /// <summary>
        /// Working order of the alerts. Add, remove and move change only this list and then copy it
        /// into Alerts.
        /// </summary>
        private List<TextValueAlertViewModel> _sortableAlerts = new List<TextValueAlertViewModel>();

        private Color _bgColor = Color.Transparent;
        /// <summary>
        /// Starts as Transparent, but LoadParams falls back to White when the params have no value
        /// color.
        /// </summary>
        private Color _textColor = Color.Transparent;
        private Color _percentRingColor = Color.Transparent;

        private TelemetryValueSources _valueSource;
        private bool _bInvertValue = false;
        private SelectableEnum<ValueIndicatorRingType> _selectedRingType;
        private SelectableEnum<TelemetryValueTypes> _selectedValueType;
        private TextValueAlertViewModel _selectedAlert;


        //
        // PROPERTIES
        public ObservableCollection<SelectableEnum<ValueIndicatorRingType>> RingTypes { get; set; } = new ObservableCollection<SelectableEnum<ValueIndicatorRingType>>();
        public ObservableCollection<SelectableEnum<TelemetryValueTypes>> ValueTypes { get; set; } = new ObservableCollection<SelectableEnum<TelemetryValueTypes>>();
        public ObservableCollection<TextValueAlertViewModel> Alerts { get; set; } = new ObservableCollection<TextValueAlertViewModel>();


        //
        // CONSTRUCTORS
        public ValueIndicatorViewModel(ValueIndicatorParams componentParams)
        {
            _componentParams = componentParams;

            // Supported Types
            List<SelectableEnum<TelemetryValueTypes>> unordered = new List<SelectableEnum<TelemetryValueTypes>>();
            // Only types that IsSupported accepts are offered as value type choices.
            foreach (TelemetryValueTypes type in System.Enum.GetValues(typeof(TelemetryValueTypes)))
            {
                if (IsSupported(type))
                    unordered.Add(new SelectableEnum<TelemetryValueTypes>(type));
            }
            // Ordering on a bool puts false first, so None, the only value giving false, leads and
            // the other types follow by Name.
            foreach (SelectableEnum<TelemetryValueTypes> type in unordered.OrderBy((e) => e.EnumValue != TelemetryValueTypes.None).ThenBy((e) => e.Name))
                ValueTypes.Add(type);

            // Ring types
            foreach (ValueIndicatorRingType ringType in System.Enum.GetValues(typeof(ValueIndicatorRingType)))
            { 
                RingTypes.Add(new SelectableEnum<ValueIndicatorRingType>(ringType));
            }
            
            PageTitle = "Value Indicator Properties";
            
            // Must come after both choice lists are filled, because LoadParams selects entries
            // from them.
            LoadParams();
        }

        //
        // GETTERS/SETTERS

        // Ring Settings
        public SelectableEnum<ValueIndicatorRingType> SelectedRingType { get => _selectedRingType; set => SetProperty(ref _selectedRingType, value); }


        // Source Settings
        public SelectableEnum<TelemetryValueTypes> SelectedValueType
        {
            get => _selectedValueType;
            set
            {
                // SampleText depends on this selection, so its change is announced too.
                SetProperty(ref _selectedValueType, value);
                OnPropertyChanged(nameof(SampleText));
            }
        }

        public bool InvertValue
        {
            get => _bInvertValue;
            set => SetProperty(ref _bInvertValue, value);
        }

        // Alerts
        public TextValueAlertViewModel SelectedAlert { get => _selectedAlert; set => SetProperty(ref _selectedAlert, value); }


        // Text Styles
        public Color BackgroundColor { get => _bgColor; set => SetProperty(ref _bgColor, value); }

        public Color TextColor { get => _textColor; set => SetProperty(ref _textColor, value); }

        public Color PercentIndicatorColor { get => _percentRingColor; set => SetProperty(ref _percentRingColor, value); }

        public TelemetryValueSources ValueSource
        {
            get => _valueSource;
            set
            {
                // The three source highlight colors are computed from ValueSource, so each one is
                // re-announced here.
                SetProperty(ref _valueSource, value);
                OnPropertyChanged(nameof(ValueSourceCurrentColor));
                OnPropertyChanged(nameof(ValueSourceMinimumColor));
                OnPropertyChanged(nameof(ValueSourceMaximumColor));
            }
        }

        public Color ValueSourceCurrentColor
        {
            get
            {
                // An unselected source returns Transparent rather than a gray. With
                // SessionMinimumValue, only ValueSourceMinimumColor is LightSteelBlue.
                if (ValueSource == TelemetryValueSources.CurrentValue)
                    return Color.LightSteelBlue;
                else return Color.Transparent;
            }
        }

        public Color ValueSourceMinimumColor
        {
            get
            {
                if (ValueSource == TelemetryValueSources.SessionMinimumValue)
                    return Color.LightSteelBlue;
                else return Color.Transparent;
            }
        }

        public Color ValueSourceMaximumColor
        {
            get
            {
                if (ValueSource == TelemetryValueSources.SessionMaximumValue)
                    return Color.LightSteelBlue;
                else return Color.Transparent;
            }
        }


        public string AlertNote { get => Strings.Editor_Message_RulesAppliedInOrder; }
        public string SampleText => (SelectedValueType is not null && SelectedValueType.EnumValue != TelemetryValueTypes.None) ? "Sample: " + TelemetryRendering.Components.Text.Editor_GetSampleValueText(SelectedValueType.EnumValue) : string.Empty;

        public string ActionTitle_ValueTypes { get => LanteTor.Shared.Strings.Editor_Title_SelectValueType; }


        //
        // FUNCTIONS

        public override void LoadParams()
        {
            // An unmatched saved type falls back to the first entry, which is None when None is
            // supported. First throws on an empty list.
            SelectedValueType = ValueTypes.Where(e => e.EnumValue == _componentParams.ValueType).FirstOrDefault() ?? ValueTypes.First();

            // An unmatched ring type falls back to the first value Enum.GetValues produced.
            SelectedRingType = RingTypes.Where(e => e.EnumValue == _componentParams.RingType).FirstOrDefault() ?? RingTypes.First();

            BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            // The params' ValueColor is edited through the TextColor property.
            TextColor = ToColor(_componentParams.ValueColor) ?? Color.White;
            PercentIndicatorColor = ToColor(_componentParams.PercentIndicatorColor) ?? Color.Transparent;

            InvertValue = _componentParams.InvertValue;
            // Assigning through the property refreshes the three source highlights.
            ValueSource = _componentParams.ValueSource;

            // Cleared first so that reloading replaces the alerts instead of appending. A null
            // Alerts list leaves the editor with none.
            _sortableAlerts.Clear();
            if (_componentParams.Alerts is not null)
            {
                foreach (TextValueAlertParams alert in _componentParams.Alerts)
                    _sortableAlerts.Add(new TextValueAlertViewModel(alert));
            }

            UpdateView();
        }

        public override ValidationResult ValidateParams()
        {
            // A null value type is rejected before the base checks run.
            if (SelectedValueType is null)
                return new ValidationResult(LanteTor.Shared.Strings.Editor_Validation_Value_MustSelectValueType);

            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            _componentParams.ValueType = SelectedValueType?.EnumValue ?? TelemetryValueTypes.None;

            // A missing ring selection is saved as Silver, not as the first list entry that
            // LoadParams uses.
            _componentParams.RingType = SelectedRingType?.EnumValue ?? ValueIndicatorRingType.Silver;

            // Background and percent indicator colors store Transparent as null, matching the
            // Transparent fallback in LoadParams. ValueColor is always written.
            _componentParams.BackgroundColor = (BackgroundColor == Color.Transparent) ? null : ToSKColorEx(BackgroundColor);
            _componentParams.ValueColor = ToSKColorEx(TextColor);
            _componentParams.PercentIndicatorColor = (PercentIndicatorColor == Color.Transparent) ? null : ToSKColorEx(PercentIndicatorColor);

            _componentParams.InvertValue = InvertValue;
            _componentParams.ValueSource = ValueSource;

            // A new list is built on every save, so removed alerts disappear from the params.
            _componentParams.Alerts = new List<TextValueAlertParams>();
            foreach (TextValueAlertViewModel alert in Alerts)
            {
                // Each alert writes its edits into its ComponentParams before that object is
                // collected.
                alert.SaveParams();
                _componentParams.Alerts.Add(alert.ComponentParams);
            }
        }


        // Internal

        private void UpdateView()
        {
            // The ObservableCollection is rebuilt because only it notifies the view; the working
            // List raises nothing.
            Alerts.Clear();
            foreach (TextValueAlertViewModel alert in _sortableAlerts)
                Alerts.Add(alert);
        }


        // Alert Operations

        public void AddAlert(TextValueAlertViewModel alert)
        {
            // There is no duplicate check, so adding the same instance twice lists it twice.
            _sortableAlerts.Add(alert);
            UpdateView();
        }

        public void RemoveAlert(TextValueAlertViewModel alert)
        {
            // An alert that is not in the list is ignored, but the view is rebuilt anyway.
            _sortableAlerts.Remove(alert);
            UpdateView();
        }

        // Alert Sorting
        
        public void MoveSelectedUp()
        {
            // Without a selection there is nothing to move.
            if (SelectedAlert is null) return;

            var sorter = new SortHelper<TextValueAlertViewModel>();
            // SortHelper receives the working list and the selection, and UpdateView then shows
            // the resulting order.
            sorter.MoveUp(_sortableAlerts, SelectedAlert);
            UpdateView();
        }

        public void MoveSelectedDown()
        {
            if (SelectedAlert is null) return;

            var sorter = new SortHelper<TextValueAlertViewModel>();
            sorter.MoveDown(_sortableAlerts, SelectedAlert);
            UpdateView();
        }
    }
}
