/*
 * Backs the editor page for a text component: it lists the choices for value type, font and
 * alignment, holds the text's style settings and keeps an ordered list of alert rules. It can be
 * built over a TextParams object or over another TextViewModel. LoadParams copies values from
 * whichever source it has, and SaveParams writes them back to it, so a second view model can edit
 * a working copy and then push the result into the first. Alerts live in a private list that the
 * add, remove and move methods change, and UpdateView copies that list into the bound Alerts
 * collection after each change.
 */
using LanteTor.Helpers;
using LanteTor.Models;
using LanteTor.Shared;
using TelemetryRendering;
using TelemetryRendering.Components;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;
using Strings = TelemetryRendering.Strings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using LanteTor.ViewModels.Editor.Common;

namespace LanteTor.ViewModels.Editor.Text
{
    public class TextViewModel : ComponentBaseViewModel
    {
        #region Public Data Members

        public ObservableCollection<SelectableEnum<TelemetryValueTypes>> ValueTypes { get; set; }
            = new ObservableCollection<SelectableEnum<TelemetryValueTypes>>();

        public ObservableCollection<SelectableEnum<TextFontTypes>> Fonts { get; set; }
            = new ObservableCollection<SelectableEnum<TextFontTypes>>();

        public ObservableCollection<SelectableEnum<AlignmentMethods>> AlignmentMethods { get; set; }
            = new ObservableCollection<SelectableEnum<AlignmentMethods>>();

        /// <summary>
        /// _sortableAlerts holds the real order of the alerts; Alerts is only a mirror that
        /// UpdateView rebuilds from it, so items added straight to Alerts are lost on the next
        /// rebuild.
        /// </summary>
        private List<TextValueAlertViewModel> _sortableAlerts = new List<TextValueAlertViewModel>();
        public ObservableCollection<TextValueAlertViewModel> Alerts { get; set; }
            = new ObservableCollection<TextValueAlertViewModel>();

        #endregion

        #region Private Members

        /// <summary>
        /// Holds either a TextParams or a TextViewModel; LoadParams and SaveParams branch on its
        /// runtime type and copy nothing for any other type.
        /// </summary>
        private object _dataSource;

        private int _fontSize;
        private bool _bBold;
        private bool _bItalic;
        private bool _bShrinkToFit;
        private string _customText;

        #endregion

        #region Constructors

        public TextViewModel(TextParams componentParams)
        {
            _dataSource = componentParams;
            Initialise();
        }

        /// <summary>
        /// With this constructor the new instance reads from the given view model, and SaveParams
        /// later writes the edits back into that view model.
        /// </summary>
        public TextViewModel(TextViewModel viewModel)
        {
            _dataSource = viewModel;
            Initialise();
        }

        /// <summary>
        /// The three option lists are filled before LoadParams runs, because LoadParams looks up
        /// the selected items in them and falls back to First(), which throws on an empty list.
        /// </summary>
        private void Initialise()
        {
            List<SelectableEnum<TelemetryValueTypes>> enumerateValueTypes = new List<SelectableEnum<TelemetryValueTypes>>();
            foreach (TelemetryValueTypes enumVal in Enum.GetValues(typeof(TelemetryValueTypes)))
                enumerateValueTypes.Add(new SelectableEnum<TelemetryValueTypes>(enumVal));

            // Ordering by a bool puts false first, so None is listed at the top and every other
            // value type follows sorted by name.
            enumerateValueTypes
                .OrderBy(e => e.EnumValue != TelemetryValueTypes.None)
                .ThenBy(e => e.Name)
                .ToList()
                .ForEach(e => ValueTypes.Add(e));

            foreach (TextFontTypes enumVal in Enum.GetValues(typeof(TextFontTypes)))
                Fonts.Add(new SelectableEnum<TextFontTypes>(enumVal));

            // Top, Center and Bottom are skipped, so they never appear in the alignment list and
            // cannot be picked.
            foreach (AlignmentMethods enumVal in Enum.GetValues(typeof(AlignmentMethods)))
            {
                switch (enumVal)
                {
                    case TelemetryRendering.AlignmentMethods.Top:
                    case TelemetryRendering.AlignmentMethods.Center:
                    case TelemetryRendering.AlignmentMethods.Bottom:
                        continue;
                }

                AlignmentMethods.Add(new SelectableEnum<AlignmentMethods>(enumVal));
            }

            PageTitle = "Text Properties";
            LoadParams();
        }

        #endregion

        #region Public Properties

        private SelectableEnum<TelemetryValueTypes> _selectedValueType;
        public SelectableEnum<TelemetryValueTypes> SelectedValueType
        {
            get => _selectedValueType;
            // SampleText, IsCustomText and IsValueType are all computed from this selection, so
            // their change notices are raised here as well.
            set
            {
                SetProperty(ref _selectedValueType, value);
                OnPropertyChanged(nameof(SampleText));
                OnPropertyChanged(nameof(IsCustomText));
                OnPropertyChanged(nameof(IsValueType));
            }
        }

        public string CustomText
        {
            get => _customText;
            set => SetProperty(ref _customText, value);
        }

        private SelectableEnum<TextFontTypes> _selectedFont;
        public SelectableEnum<TextFontTypes> SelectedFont
        {
            get => _selectedFont;
            set => SetProperty(ref _selectedFont, value);
        }

        private TextValueAlertViewModel _selectedAlert;
        public TextValueAlertViewModel SelectedAlert
        {
            get => _selectedAlert;
            set => SetProperty(ref _selectedAlert, value);
        }

        private Color _bgColor = Color.Transparent;
        public Color BackgroundColor
        {
            get => _bgColor;
            set => SetProperty(ref _bgColor, value);
        }

        private Color _textColor = Color.Transparent;
        public Color TextColor
        {
            get => _textColor;
            set => SetProperty(ref _textColor, value);
        }

        public int FontSize
        {
            get => _fontSize;
            set => SetProperty(ref _fontSize, value);
        }

        public bool IsBold
        {
            get => _bBold;
            set { SetProperty(ref _bBold, value); OnPropertyChanged(nameof(BoldColor)); }
        }

        public bool IsItalic
        {
            get => _bItalic;
            set { SetProperty(ref _bItalic, value); OnPropertyChanged(nameof(ItalicColor)); }
        }

        public bool ShrinkToFit
        {
            get => _bShrinkToFit;
            set { SetProperty(ref _bShrinkToFit, value); OnPropertyChanged(nameof(ShrinkToFitColor)); }
        }

        private SelectableEnum<AlignmentMethods> _selectedAlignmentMethod;
        public SelectableEnum<AlignmentMethods> SelectedAlignmentMethod
        {
            get => _selectedAlignmentMethod;
            set => SetProperty(ref _selectedAlignmentMethod, value);
        }

        private TelemetryValueSources _valueSource;
        public TelemetryValueSources ValueSource
        {
            get => _valueSource;
            set
            {
                SetProperty(ref _valueSource, value);
                OnPropertyChanged(nameof(ValueSourceCurrentColor));
                OnPropertyChanged(nameof(ValueSourceMinimumColor));
                OnPropertyChanged(nameof(ValueSourceMaximumColor));
            }
        }

        /// <summary>
        /// These colors highlight the toggle buttons: LightSteelBlue while the option is on,
        /// transparent while it is off.
        /// </summary>
        public Color BoldColor => IsBold ? Color.LightSteelBlue : Color.Transparent;

        public Color ItalicColor => IsItalic ? Color.LightSteelBlue : Color.Transparent;

        public Color ShrinkToFitColor => ShrinkToFit ? Color.LightSteelBlue : Color.Transparent;

        /// <summary>
        /// Only the button that matches the current ValueSource is highlighted; the ValueSource
        /// setter raises change notices for all three colors.
        /// </summary>
        public Color ValueSourceCurrentColor => ValueSource == TelemetryValueSources.CurrentValue ? Color.LightSteelBlue : Color.Transparent;

        public Color ValueSourceMinimumColor => ValueSource == TelemetryValueSources.SessionMinimumValue ? Color.LightSteelBlue : Color.Transparent;

        public Color ValueSourceMaximumColor => ValueSource == TelemetryValueSources.SessionMaximumValue ? Color.LightSteelBlue : Color.Transparent;

        /// <summary>
        /// A null selection counts as custom text, the same as None.
        /// </summary>
        public bool IsCustomText => SelectedValueType == null || SelectedValueType.EnumValue == TelemetryValueTypes.None;

        public bool IsValueType => !IsCustomText;

        public string ActionTitle_ValueTypes => LanteTor.Shared.Strings.Editor_Title_SelectValueType;

        public string ActionTitle_Fonts => LanteTor.Shared.Strings.Editor_Title_SelectAnOption;

        public string ActionTitle_Alignment => LanteTor.Shared.Strings.Editor_Title_SelectAnOption;

        public string AlertNote => Strings.Editor_Message_RulesAppliedInOrder;

        public string SampleText
        {
            get
            {
                // For any value type other than None, the sample value comes from the Text
                // component's editor helper; custom text shows an empty string.
                if (SelectedValueType != null && SelectedValueType.EnumValue != TelemetryValueTypes.None)
                    return "Sample: " + TelemetryRendering.Components.Text.Editor_GetSampleValueText(SelectedValueType.EnumValue);
                else
                    return string.Empty;
            }
        }
        #endregion

        #region Public Methods


        public override void LoadParams()
        {
            if (_dataSource is TextParams)
            {
                TextParams ds = _dataSource as TextParams;

                // Picks the list item whose enum value matches the stored one; if none matches,
                // the first item is used, which for ValueTypes is None because of the sort order.
                SelectedValueType = ValueTypes.Where(e => e.EnumValue == ds.ValueType).FirstOrDefault()
                    ?? ValueTypes.First();

                SelectedFont = Fonts.Where(e => e.EnumValue == ds.FontType).FirstOrDefault()
                    ?? Fonts.First();

                SelectedAlignmentMethod = AlignmentMethods.Where(e => e.EnumValue == ds.TextAlignment).FirstOrDefault()
                    ?? AlignmentMethods.First();

                CustomText = ds.Text;
                // Missing stored colors load as a transparent background and yellow text.
                BackgroundColor = ToColor(ds.BackgroundColor) ?? Color.Transparent;
                TextColor = ToColor(ds.TextColor) ?? Color.Yellow;
                FontSize = ds.FontSize;
                IsBold = ds.IsBold;
                IsItalic = ds.IsItalic;
                ShrinkToFit = ds.ShrinkToFit;
                ValueSource = ds.ValueSource;

                // The list is cleared first so that a repeated load does not duplicate alerts;
                // each stored alert gets its own TextValueAlertViewModel.
                _sortableAlerts.Clear();
                if (ds.Alerts != null)
                {
                    foreach (TextValueAlertParams a in ds.Alerts)
                        _sortableAlerts.Add(new TextValueAlertViewModel(a));
                }
            }
            else if (_dataSource is TextViewModel)
            {
                TextViewModel ds = _dataSource as TextViewModel;

                // The source's selections are matched by enum value, because this instance built
                // its own SelectableEnum items and the source's objects are not in these lists.
                SelectedValueType = ValueTypes.Where(e => e.EnumValue == ds.SelectedValueType?.EnumValue).FirstOrDefault()
                    ?? ValueTypes.First();

                SelectedFont = Fonts.Where(e => e.EnumValue == ds.SelectedFont?.EnumValue).FirstOrDefault()
                    ?? Fonts.First();

                SelectedAlignmentMethod = AlignmentMethods.Where(e => e.EnumValue == ds.SelectedAlignmentMethod.EnumValue).FirstOrDefault()
                    ?? AlignmentMethods.First();

                CustomText = ds.CustomText;
                BackgroundColor = ds.BackgroundColor;
                TextColor = ds.TextColor;
                FontSize = ds.FontSize;
                IsBold = ds.IsBold;
                IsItalic = ds.IsItalic;
                ShrinkToFit = ds.ShrinkToFit;
                ValueSource = ds.ValueSource;

                _sortableAlerts.Clear();
                if (ds.Alerts != null)
                {
                    // Each alert is wrapped in a new TextValueAlertViewModel built from the
                    // source's alert, rather than the source's object being added directly.
                    foreach (TextValueAlertViewModel a in ds.Alerts)
                        _sortableAlerts.Add(new TextValueAlertViewModel(a));
                }
            }

            // Mirrors the freshly loaded alert list into the bound Alerts collection.
            UpdateView();
        }

        public override ValidationResult ValidateParams()
        {
            // A null value type blocks saving; the remaining checks come from the base class.
            if (SelectedValueType == null)
                return new ValidationResult(LanteTor.Shared.Strings.Editor_Validation_Value_MustSelectValueType);

            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            if (_dataSource is TextParams)
            {
                TextParams ds = _dataSource as TextParams;

                // A null selection is stored as CustomText, Default or TopLeft. This matches the
                // IsCustomText rule that treats null as custom text.
                ds.ValueType = SelectedValueType?.EnumValue ?? TelemetryValueTypes.None;
                ds.FontType = SelectedFont?.EnumValue ?? TextFontTypes.Default;
                ds.TextAlignment = SelectedAlignmentMethod?.EnumValue ?? TelemetryRendering.AlignmentMethods.TopLeft;
                ds.Text = CustomText;
                // A transparent background is stored as null, the same as a missing one, so
                // loading it back again gives transparent.
                ds.BackgroundColor = (BackgroundColor == Color.Transparent) ? (SkiaSharp.SKColor?)null : ToSKColorEx(BackgroundColor);
                ds.TextColor = ToSKColorEx(TextColor);
                ds.FontSize = FontSize;
                ds.IsBold = IsBold;
                ds.IsItalic = IsItalic;
                ds.ShrinkToFit = ShrinkToFit;
                ds.ValueSource = ValueSource;
                // The stored alert list is replaced, not merged; each alert first saves its own
                // fields, then its ComponentParams object is added in display order.
                ds.Alerts = new List<TextValueAlertParams>();
                foreach (TextValueAlertViewModel a in Alerts)
                {
                    a.SaveParams();
                    ds.Alerts.Add(a.ComponentParams);
                }
            }
            else if (_dataSource is TextViewModel)
            {
                TextViewModel ds = _dataSource as TextViewModel;

                // Selections are matched into the source's own option lists by enum value; with no
                // match the source's first item is used, or null if that list is empty.
                ds.SelectedValueType = ds.ValueTypes.Where(e => e.EnumValue == SelectedValueType?.EnumValue).FirstOrDefault()
                    ?? ds.ValueTypes.FirstOrDefault();

                ds.SelectedFont = ds.Fonts.Where(e => e.EnumValue == SelectedFont?.EnumValue).FirstOrDefault()
                    ?? ds.Fonts.FirstOrDefault();

                ds.SelectedAlignmentMethod = ds.AlignmentMethods.Where(e => e.EnumValue == SelectedAlignmentMethod?.EnumValue).FirstOrDefault()
                    ?? ds.AlignmentMethods.FirstOrDefault();

                ds.CustomText = CustomText;
                ds.BackgroundColor = BackgroundColor;
                ds.TextColor = TextColor;
                ds.FontSize = FontSize;
                ds.IsBold = IsBold;
                ds.IsItalic = IsItalic;
                ds.ShrinkToFit = ShrinkToFit;
                ds.ValueSource = ValueSource;
                // The source's working list is refilled with this instance's alerts, not copies, so
                // both share the same alert objects from here on.
                ds._sortableAlerts.Clear();
                ds._sortableAlerts.AddRange(Alerts);
                // Refreshes the source's bound Alerts collection so that its page shows the new
                // list.
                ds.UpdateView();
            }
        }

        /// <summary>
        /// Rebuilds Alerts from _sortableAlerts by clearing it and re-adding every item, which
        /// raises a reset notice and then one add notice per alert.
        /// </summary>
        private void UpdateView()
        {
            Alerts.Clear();
            foreach (var a in _sortableAlerts)
                Alerts.Add(a);
        }

        /// <summary>
        /// Adds to the working list and then refreshes the bound collection, so the new alert
        /// appears last.
        /// </summary>
        public void AddAlert(TextValueAlertViewModel alert)
        {
            _sortableAlerts.Add(alert);
            UpdateView();
        }

        public void RemoveAlert(TextValueAlertViewModel alert)
        {
            // Removing an alert that is not in the list leaves the list unchanged, but the bound
            // collection is still rebuilt.
            _sortableAlerts.Remove(alert);
            UpdateView();
        }

        public void MoveSelectedUp()
        {
            // With no alert selected nothing moves; otherwise SortHelper reorders _sortableAlerts
            // and the rebuild shows the new order.
            if (SelectedAlert == null) return;
            new SortHelper<TextValueAlertViewModel>().MoveUp(_sortableAlerts, SelectedAlert);
            UpdateView();
        }

        public void MoveSelectedDown()
        {
            // Works the same way as MoveSelectedUp, but moves the selected alert the other way.
            if (SelectedAlert == null) return;
            new SortHelper<TextValueAlertViewModel>().MoveDown(_sortableAlerts, SelectedAlert);
            UpdateView();
        }

        #endregion
    }
}
