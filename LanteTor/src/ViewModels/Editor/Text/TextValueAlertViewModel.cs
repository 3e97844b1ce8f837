/*
 * Edits one value alert for a text component: a comparer picked from every value of
 * TelemetryValueAlertComparer, a threshold value, and background and text colours. The source is
 * kept in one untyped field and is either a TextValueAlertParams record or another
 * TextValueAlertViewModel. LoadParams copies from that source into the bindable properties, and
 * SaveParams writes them back to it. An edit made on a view model copy therefore reaches the
 * source only when SaveParams runs. Both constructors fill the comparer list before loading,
 * because loading picks the selection out of that list.
 */
using LanteTor.ViewModels.Editor.Common;
using LanteTor.Models;
using System;
using TelemetryRendering.Layouts.ComponentParams;
using System.Collections.ObjectModel;
using System.Linq;
using TelemetryRendering.Editor;
using TelemetryRendering.Components;
using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.Text
{
    public class TextValueAlertViewModel : ComponentBaseViewModel
    {
        /// <summary>
        /// Holds either a TextValueAlertParams or a TextValueAlertViewModel, and LoadParams and
        /// SaveParams branch on its runtime type. For any other object, both methods leave
        /// everything unchanged.
        /// </summary>
        object _dataSource;

        /// <summary>
        /// Throws InvalidCastException when the instance was built from another view model rather
        /// than from params.
        /// </summary>
        public TextValueAlertParams ComponentParams
        {
            get
            {
                if (!(_dataSource is TextValueAlertParams))
                    throw new InvalidCastException();

                return _dataSource as TextValueAlertParams;
            }
        }

        Color _bgColor = Color.Transparent;
        Color _textColor = Color.Transparent;

        decimal _value;

        public ObservableCollection<SelectableEnum<TelemetryValueAlertComparer>> AlertComparers { get; set; } = new ObservableCollection<SelectableEnum<TelemetryValueAlertComparer>>();

        SelectableEnum<TelemetryValueAlertComparer> _selectedAlertComparer;

        public TextValueAlertViewModel(TextValueAlertParams componentParams)
        {
            _dataSource = componentParams;
            Initialise();
        }

        /// <summary>
        /// Wrapping another view model lets edits go to a separate instance, which SaveParams later
        /// copies back onto the original.
        /// </summary>
        public TextValueAlertViewModel(TextValueAlertViewModel viewModel)
        {
            _dataSource = viewModel;
            Initialise();
        }

        void Initialise()
        {
            PageTitle = "Text Value Alert Properties";

            // Adds one wrapper per enum value before LoadParams runs, since LoadParams looks up
            // the selected entry in this list.
            foreach (TelemetryValueAlertComparer mode in Enum.GetValues(typeof(TelemetryValueAlertComparer)))
                AlertComparers.Add(new SelectableEnum<TelemetryValueAlertComparer>(mode));

            LoadParams();
        }

        public decimal Value { get => _value; set => SetProperty(ref _value, value); }
        public SelectableEnum<TelemetryValueAlertComparer> SelectedAlertComparer { get => _selectedAlertComparer; set => SetProperty(ref _selectedAlertComparer, value); }

        public Color BackgroundColor { get => _bgColor; set => SetProperty(ref _bgColor, value); }
        public Color TextColor { get => _textColor; set => SetProperty(ref _textColor, value); }

        public override void LoadParams()
        {
            if (_dataSource is TextValueAlertParams)
            {
                TextValueAlertParams ds = _dataSource as TextValueAlertParams;
                // Matches the stored comparer against this list's own entries. If nothing matches,
                // the first enum value is selected, so the selection is null only when the enum
                // has no values.
                SelectedAlertComparer = AlertComparers.Where(e => e.EnumValue == ds.CompareMethod).FirstOrDefault() ?? AlertComparers.FirstOrDefault();
                Value = ds.Value;
                // A null stored colour loads as Transparent, and SaveParams turns Transparent back
                // into null, so an unset colour survives a load and save unchanged.
                BackgroundColor = ToColor(ds.BackgroundColor) ?? Color.Transparent;
                TextColor = ToColor(ds.TextColor) ?? Color.Transparent;
            }
            else if (_dataSource is TextValueAlertViewModel)
            {
                TextValueAlertViewModel ds = _dataSource as TextValueAlertViewModel;
                // The source's selection is a wrapper from the source's own list, so it is matched
                // here by enum value. A null selection on the source falls back to the first
                // entry.
                SelectedAlertComparer = AlertComparers.Where(e => e.EnumValue == ds.SelectedAlertComparer?.EnumValue).FirstOrDefault() ?? AlertComparers.FirstOrDefault();
                Value = ds.Value;
                BackgroundColor = ds.BackgroundColor;
                TextColor = ds.TextColor;
            }
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            if (_dataSource is TextValueAlertParams)
            {
                TextValueAlertParams ds = _dataSource as TextValueAlertParams;
                // With no selection, the comparer saves as GreaterThanOrEqual.
                ds.CompareMethod = SelectedAlertComparer?.EnumValue ?? TelemetryValueAlertComparer.GreaterThanOrEqual;
                ds.Value = Value;
                // Transparent is saved as null, so a colour the user sets to Transparent is stored
                // as no colour at all.
                ds.BackgroundColor = BackgroundColor == Color.Transparent ? null : ToSKColorEx(BackgroundColor);
                ds.TextColor = TextColor == Color.Transparent ? null : ToSKColorEx(TextColor);
            }
            else if (_dataSource is TextValueAlertViewModel)
            {
                TextValueAlertViewModel ds = _dataSource as TextValueAlertViewModel;
                // Picks the entry with the same enum value from the source's own list, so the
                // source's selection stays one of its own items.
                ds.SelectedAlertComparer = ds.AlertComparers.Where(e => e.EnumValue == SelectedAlertComparer?.EnumValue).FirstOrDefault() ?? ds.AlertComparers.FirstOrDefault();
                ds.Value = Value;
                ds.BackgroundColor = BackgroundColor;
                ds.TextColor = TextColor;
            }
        }
    }
}
