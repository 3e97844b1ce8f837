/*
 * Backs the property page for a whole data grid: title, update rate, colours, border, and the
 * lists of column and row params. LoadParams takes clones of the title and of every column and
 * row. Edits therefore stay on the view model until SaveParams writes them back onto the
 * DataGridParams the view model was built with. SaveParams replaces the column and row
 * dictionaries with fresh ones keyed by list position.
 */
namespace LanteTor.ViewModels.Editor.DataGrid
{
    using LanteTor.Models;
    using LanteTor.ViewModels.Editor.Common;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.ComponentModel;
    using TelemetryEngine;
    using TelemetryInterfaces;
    using TelemetryRendering;
    using TelemetryRendering.Editor;
    using TelemetryRendering.Layouts.ComponentParams;
    using Xamarin.Forms;

    public class DataGridViewModel : ComponentBaseViewModel
    {
        #region Fields

        private DataGridParams _componentParams;

        #endregion Fields


        /// <summary>
        /// Fixed choices in milliseconds, from 0 up to 5000. LoadParams selects among them by
        /// UpdateRateMS.
        /// </summary>
        public ObservableCollection<SelectableUpdateRate> UpdateRates { get; set; } = new ObservableCollection<SelectableUpdateRate>();
        public List<DataGridColumnParams> ColumnParams { get; set; } = new List<DataGridColumnParams>();
        public List<DataGridRowParams> RowParams { get; set; } = new List<DataGridRowParams>();

        #region Constructors

        public DataGridViewModel(DataGridParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "Data Grid Properties";

            // The list is filled before LoadParams so that a stored interval can be matched
            // against it.
            UpdateRates.Clear();
            UpdateRates.Add(new SelectableUpdateRate(0));
            UpdateRates.Add(new SelectableUpdateRate(50));
            UpdateRates.Add(new SelectableUpdateRate(100));
            UpdateRates.Add(new SelectableUpdateRate(250));
            UpdateRates.Add(new SelectableUpdateRate(500));
            UpdateRates.Add(new SelectableUpdateRate(1000));
            UpdateRates.Add(new SelectableUpdateRate(2000));
            UpdateRates.Add(new SelectableUpdateRate(5000));

            LoadParams();
        }

        #endregion Constructors


        private SelectableUpdateRate _selectedUpdateRate;
        public SelectableUpdateRate SelectedUpdateRate
        {
            get => _selectedUpdateRate;
            set => SetProperty(ref _selectedUpdateRate, value);
        }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                SetProperty(ref _title, value);
                // Also writes into the cloned title params, so _titleParams must exist before
                // Title is set. LoadParams creates it first for that reason.
                _titleParams.Text = value;
            }
        }

        private Color _bgColor = Color.Transparent;
        public Color BackgroundColor
        {
            get => _bgColor;
            set => SetProperty(ref _bgColor, value);
        }

        private Color _rowColor = Color.Black;
        public Color RowColor
        {
            get => _rowColor;
            set => SetProperty(ref _rowColor, value);
        }


        private Color _altRowColor = Color.DarkGray;
        public Color AltRowColor
        {
            get => _altRowColor;
            set => SetProperty(ref _altRowColor, value);
        }

        private Color _borderColor = Color.Gray;
        public Color BorderColor
        {
            get => _borderColor;
            set => SetProperty(ref _borderColor, value);
        }

        private int _borderWidth;
        public int BorderWidth
        {
            get => _borderWidth;
            set => SetProperty(ref _borderWidth, value);
        }


        public string LayoutDescription
        {
            get
            {
                // Counts the edited lists, e.g. 3 columns and 10 rows give "Data Grid Layout (3 x
                // 10)".
                return $"Data Grid Layout ({ColumnParams?.Count ?? 0} x {RowParams?.Count ?? 0})";
            }
        }

        #region Methods

        private TextParams _titleParams;
        public override void LoadParams()
        {
            // The title is cloned first because the Title setter on the next line writes into
            // _titleParams. Cloning also keeps edits off the stored title until SaveParams.
            _titleParams = _componentParams.Title.Clone();
            Title = _titleParams.Text;

            // An interval not among UpdateRates, such as 300, falls back to the first entry, 0.
            SelectedUpdateRate = UpdateRates.Where(e => e.UpdateRateMS == _componentParams.UpdateIntervalMS).FirstOrDefault() ?? UpdateRates.First();
            // Missing colours load as transparent, except the border, which defaults to #333333.
            BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            BorderWidth = _componentParams.BorderWidth;
            RowColor = ToColor(_componentParams.RowColor) ?? Color.Transparent;
            AltRowColor = ToColor(_componentParams.RowColorAlternate) ?? Color.Transparent;


            ColumnParams.Clear();
            foreach(var column in _componentParams.Columns)
            {
                // Columns and rows are cloned in the dictionaries' enumeration order and their
                // keys are dropped. List position becomes the new key on save.
                ColumnParams.Add(column.Value.Clone());

            }

            RowParams.Clear();
            foreach(var row in _componentParams.Rows)
            {
                RowParams.Add(row.Value.Clone());
            }
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            _componentParams.Title = _titleParams;
            // No selected rate saves an interval of 0.
            _componentParams.UpdateIntervalMS = SelectedUpdateRate?.UpdateRateMS ?? 0;
            // A transparent background is saved as null, meaning no background. The other colours
            // are always converted and stored.
            _componentParams.BackgroundColor = BackgroundColor == Color.Transparent ? null : ToSKColorEx(BackgroundColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
            _componentParams.RowColor = ToSKColorEx(RowColor);
            _componentParams.RowColorAlternate = ToSKColorEx(AltRowColor);

            // The new dictionaries are keyed 0 to Count-1, so columns stored under keys 0, 2 and 5
            // come back under 0, 1 and 2.
            _componentParams.Columns = new Dictionary<int, DataGridColumnParams>();
            for (int c = 0; c < ColumnParams.Count; c ++)
            {
                var column = ColumnParams[c];
                _componentParams.Columns.Add(c, column);
            }

            _componentParams.Rows = new Dictionary<int, DataGridRowParams>();
            for (int r = 0; r < RowParams.Count; r ++)
            {
                var row = RowParams[r];
                _componentParams.Rows.Add(r, row);
            }
        }

        #endregion Methods
    }
}
