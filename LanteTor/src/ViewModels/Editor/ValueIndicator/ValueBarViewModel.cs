/*
 * Edits a value bar component's settings. The constructor builds the list of value type choices
 * and then calls LoadParams, which copies the given ValueBarParams into bindable properties.
 * SaveParams writes those properties back into that same params object. Alerts are kept in two
 * lists: the private _sortableAlerts holds the working order, and the public Alerts collection is
 * rebuilt from it by UpdateView after every load, add, remove or move. SaveParams reads Alerts, so
 * the saved alert order is whatever the last UpdateView published.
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
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;

using static TelemetryRendering.Components.ValueIndicator.ValueBar;

namespace LanteTor.ViewModels.Editor.ValueIndicator
{
    public class ValueBarViewModel : ComponentBaseViewModel
    {
        //
        // PROPERTIES

        public ObservableCollection<SelectableEnum<TelemetryValueTypes>> ValueTypes { get; set; } = new ObservableCollection<SelectableEnum<TelemetryValueTypes>>();

        /// <summary>
        /// Held by reference: SaveParams writes straight into this object instead of producing a
        /// new one, so the caller sees the edits in the instance it passed in.
        /// </summary>
        private ValueBarParams _componentParams;
        /// <summary>
        /// Working order of the alerts. AddAlert, RemoveAlert and the two move methods change only
        /// this list and then copy it into Alerts.
        /// </summary>
        private List<TextValueAlertViewModel> _sortableAlerts = new List<TextValueAlertViewModel>();

        /// <summary>
        /// These initial values last only until the constructor's LoadParams call, which assigns
        /// every style property from the params or from its own fallback.
        /// </summary>
        private Color _bgColor = Color.Transparent;
        private Color _borderColor = Color.Transparent;
        private int _borderWidth;
        private bool _bInvertValue;

        private Color _textColor = Color.White;
        private AlignmentMethods _textAlignment;

        private Color _barColor = Color.Green;
        private SelectableEnum<TelemetryValueTypes> _selectedValueType;
        private TextValueAlertViewModel _selectedAlert;
        public ObservableCollection<TextValueAlertViewModel> Alerts { get; set; } = new ObservableCollection<TextValueAlertViewModel>();


        //
        // CONSTRUCTORS

        public ValueBarViewModel(ValueBarParams componentParams)
        {
            _componentParams = componentParams;

            // Supported Types
            List<SelectableEnum<TelemetryValueTypes>> unordered = new List<SelectableEnum<TelemetryValueTypes>>();
            // Only types that IsSupported accepts become choices; the rest of the enum never
            // appears in ValueTypes.
            foreach (TelemetryValueTypes type in System.Enum.GetValues(typeof(TelemetryValueTypes)))
            {
                if (IsSupported(type))
                    unordered.Add(new SelectableEnum<TelemetryValueTypes>(type));
            }
            // Sorting on a bool puts false first. Only None gives false, so None leads and every
            // other type follows in Name order, for example None, then the rest alphabetically.
            foreach(SelectableEnum<TelemetryValueTypes> type in unordered.OrderBy((e) => e.EnumValue != TelemetryValueTypes.None).ThenBy((e) => e.Name))
                ValueTypes.Add(type);

            PageTitle = "Value Bar Properties";

            // Runs last because LoadParams looks up the saved type in ValueTypes, which must
            // already be filled.
            LoadParams();
        }


        //
        // GETTERS/SETTERS

        public bool InvertValue
        {
            get => _bInvertValue;
            set => SetProperty(ref _bInvertValue, value);
        }

        // Source Settings
        public SelectableEnum<TelemetryValueTypes> SelectedValueType
        {
            get => _selectedValueType;
            set
            {
                // SampleText is computed from this selection, so its change is raised here as
                // well.
                SetProperty(ref _selectedValueType, value);
                OnPropertyChanged(nameof(SampleText));
            }
        }

        public TextValueAlertViewModel SelectedAlert { get => _selectedAlert; set => SetProperty(ref _selectedAlert, value); }


        // Text Styles
        public Color BackgroundColor { get => _bgColor; set => SetProperty(ref _bgColor, value); }

        public Color TextColor { get => _textColor; set => SetProperty(ref _textColor, value); }

        public Color BorderColor { get => _borderColor; set => SetProperty(ref _borderColor, value); }

        public int BorderWidth { get => _borderWidth; set => SetProperty(ref _borderWidth, value); }

        public Color BarColor { get => _barColor; set => SetProperty(ref _barColor, value); }


        // Alignment
        public AlignmentMethods TextAlignment
        {
            get => _textAlignment;
            set
            {
                // All nine highlight properties below are computed from _textAlignment, so each is
                // re-announced whenever the alignment changes.
                SetProperty(ref _textAlignment, value);
                OnPropertyChanged(nameof(TextAlignmentOuterTopBGColor));
                OnPropertyChanged(nameof(TextAlignmentTopBGColor));
                OnPropertyChanged(nameof(TextAlignmentOuterLeftBGColor));
                OnPropertyChanged(nameof(TextAlignmentLeftBGColor));
                OnPropertyChanged(nameof(TextAlignmentCenterBGColor));
                OnPropertyChanged(nameof(TextAlignmentRightBGColor));
                OnPropertyChanged(nameof(TextAlignmentOuterRightBGColor));
                OnPropertyChanged(nameof(TextAlignmentBottomBGColor));
                OnPropertyChanged(nameof(TextAlignmentOuterBottomBGColor));
            }
        }

        /// <summary>
        /// At most one of the nine highlight getters returns LightSteelBlue: the one whose case
        /// equals the current alignment. With Center, only TextAlignmentCenterBGColor is
        /// LightSteelBlue and the other eight return LightGray.
        /// </summary>
        public Color TextAlignmentOuterTopBGColor
        {
            get
            {
                if (_textAlignment == AlignmentMethods.OuterTop)
                    return Color.LightSteelBlue;
                else return Color.LightGray;
            }
        }

        public Color TextAlignmentTopBGColor
        {
            get
            {
                if (_textAlignment == AlignmentMethods.Top)
                    return Color.LightSteelBlue;
                else return Color.LightGray;
            }
        }

        public Color TextAlignmentOuterLeftBGColor
        {
            get
            {
                if (_textAlignment == AlignmentMethods.OuterLeft)
                    return Color.LightSteelBlue;
                else return Color.LightGray;
            }
        }

        public Color TextAlignmentLeftBGColor
        {
            get
            {
                if (_textAlignment == AlignmentMethods.Left)
                    return Color.LightSteelBlue;
                else return Color.LightGray;
            }
        }

        public Color TextAlignmentCenterBGColor
        {
            get
            {
                if (_textAlignment == AlignmentMethods.Center)
                    return Color.LightSteelBlue;
                else return Color.LightGray;
            }
        }

        public Color TextAlignmentRightBGColor
        {
            get
            {
                if (_textAlignment == AlignmentMethods.Right)
                    return Color.LightSteelBlue;
                else return Color.LightGray;
            }
        }

        public Color TextAlignmentOuterRightBGColor
        {
            get
            {
                if (_textAlignment == AlignmentMethods.OuterRight)
                    return Color.LightSteelBlue;
                else return Color.LightGray;
            }
        }

        public Color TextAlignmentBottomBGColor
        {
            get
            {
                if (_textAlignment == AlignmentMethods.Bottom)
                    return Color.LightSteelBlue;
                else return Color.LightGray;
            }
        }

        public Color TextAlignmentOuterBottomBGColor
        {
            get
            {
                if (_textAlignment == AlignmentMethods.OuterBottom)
                    return Color.LightSteelBlue;
                else return Color.LightGray;
            }
        }

        public string AlertNote { get => Strings.Editor_Message_RulesAppliedInOrder; }
        /// <summary>
        /// Empty when nothing is selected or None is chosen. Otherwise it is the prefix plus the
        /// sample text for the chosen type.
        /// </summary>
        public string SampleText => (SelectedValueType is not null && SelectedValueType.EnumValue != TelemetryValueTypes.None) ? "Sample: " + TelemetryRendering.Components.Text.Editor_GetSampleValueText(SelectedValueType.EnumValue) : string.Empty;

        public string ActionTitle_ValueTypes { get => LanteTor.Shared.Strings.Editor_Title_SelectValueType; }


        //
        // FUNCTIONS

        public override void LoadParams()
        {
            // A saved type that has no entry, for example one that IsSupported rejects, falls back
            // to the first entry, which is None whenever None is supported. First throws if
            // ValueTypes is empty.
            SelectedValueType = ValueTypes.Where(e => e.EnumValue == _componentParams.ValueType).FirstOrDefault() ?? ValueTypes.First();

            // A missing color gets a fallback. The border falls back to #333333, not to the
            // Transparent the field starts with.
            BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            TextColor = ToColor(_componentParams.TextColor) ?? Color.White;
            BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            BorderWidth = _componentParams.BorderWidth;
            BarColor = ToColor(_componentParams.BarColor) ?? Color.Green;
            
            InvertValue = _componentParams.InvertValue;
            // Assigning through the property also raises change notifications for the nine
            // alignment highlights.
            TextAlignment = _componentParams.TextAlignment;

            // Cleared first so that calling LoadParams again replaces the alerts instead of
            // appending to them. A null Alerts list leaves the editor with no alerts, and each
            // saved alert gets a new TextValueAlertViewModel.
            _sortableAlerts.Clear();
            if (_componentParams.Alerts is not null)
            {
                foreach(TextValueAlertParams alert in _componentParams.Alerts)
                    _sortableAlerts.Add(new TextValueAlertViewModel(alert));
            }

            // Publishes the loaded alerts to the bound Alerts collection.
            UpdateView();
        }

        public override ValidationResult ValidateParams()
        {
            // A null selection is rejected before the base checks run.
            if (SelectedValueType is null)
                return new ValidationResult(LanteTor.Shared.Strings.Editor_Validation_Value_MustSelectValueType);

            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // The None fallback only matters when SaveParams runs without a passing ValidateParams
            // first.
            _componentParams.ValueType = SelectedValueType?.EnumValue ?? TelemetryValueTypes.None;

            // Transparent is stored as null, and LoadParams maps null back to Transparent, so the
            // background survives a load and save unchanged. Text, border and bar colors are
            // always written.
            _componentParams.BackgroundColor = (BackgroundColor == Color.Transparent) ? null : ToSKColorEx(BackgroundColor);
            _componentParams.TextColor = ToSKColorEx(TextColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
            _componentParams.BarColor = ToSKColorEx(BarColor);

            _componentParams.InvertValue = InvertValue;
            _componentParams.TextAlignment = TextAlignment;

            // A new list is built on every save, so alerts removed in the editor drop out of the
            // saved params.
            _componentParams.Alerts = new List<TextValueAlertParams>();
            foreach (TextValueAlertViewModel alert in Alerts)
            {
                // Each alert first writes its own edits into its ComponentParams. That object is
                // then collected, so the saved order follows Alerts.
                alert.SaveParams();
                _componentParams.Alerts.Add(alert.ComponentParams);
            }
        }


        // Internal

        private void UpdateView()
        {
            // Rebuilding the ObservableCollection is what tells the view that something changed,
            // because _sortableAlerts is a plain List and raises no notifications.
            Alerts.Clear();
            foreach (TextValueAlertViewModel alert in _sortableAlerts)
                Alerts.Add(alert);
        }


        // Alert Operations

        public void AddAlert(TextValueAlertViewModel alert)
        {
            // There is no duplicate check: the same instance added twice appears twice.
            _sortableAlerts.Add(alert);
            UpdateView();
        }

        public void RemoveAlert(TextValueAlertViewModel alert)
        {
            // Removing an alert that is not in the list leaves it unchanged, but the view is still
            // rebuilt.
            _sortableAlerts.Remove(alert);
            UpdateView();
        }

        // Alert Sorting

        public void MoveSelectedUp()
        {
            // Without a selection there is nothing to move.
            if (SelectedAlert is null) return;

            var sorter = new SortHelper<TextValueAlertViewModel>();
            // SortHelper is given _sortableAlerts and the selected alert. UpdateView then
            // republishes whatever order that list now has.
            sorter.MoveUp(_sortableAlerts, SelectedAlert);
            UpdateView();
        }

        public void MoveSelectedDown()
        {
            if (SelectedAlert is null) return;

            var sorter = new SortHelper<TextValueAlertViewModel>();
            // Same pattern as MoveSelectedUp, moving in the other direction.
            sorter.MoveDown(_sortableAlerts, SelectedAlert);
            UpdateView();
        }
    }
}
