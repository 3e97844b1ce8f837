/*
 * Backs the property page for a single data grid cell, on top of the text editing in
 * TextViewModel. The edit source is either the cell's params object or another cell view model,
 * and LoadParams and SaveParams branch on which one was passed. The constructors fill a fixed list
 * of column spans and then call LoadParams, which picks the matching span and exposes the text
 * params. The Preview properties turn those params into colours, font attributes and alignments
 * for a live preview. SaveParams writes the chosen span back to the source before handing over to
 * the base class.
 */
namespace LanteTor.ViewModels.Editor.DataGrid
{
    using LanteTor.Models;
    using LanteTor.Shared;
    using LanteTor.ViewModels.Editor.Common;
    using LanteTor.ViewModels.Editor.Text;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using TelemetryEngine;
    using TelemetryInterfaces;
    using TelemetryRendering;
    using TelemetryRendering.Editor;
    using TelemetryRendering.Layouts.ComponentParams;
    using Xamarin.CommunityToolkit.ObjectModel;
    using Xamarin.Forms;

    public class DataGridCellViewModel : TextViewModel
    {
        #region Fields

        /// <summary>
        /// Either a DataGridCellParams or a DataGridCellViewModel. Its runtime type decides which
        /// branch LoadParams and SaveParams take, and any other type leaves both doing only the
        /// base work.
        /// </summary>
        private object _dataSource;
        private TextParams _textParams;

        #endregion Fields
        /// <summary>
        /// Offered spans are 1 through 16, filled once by Initialise. A stored span outside that
        /// range has no entry and loads as the first one.
        /// </summary>
        public ObservableCollection<SelectableObject<int>> ColumnSpanSizes { get; set; } = new ObservableCollection<SelectableObject<int>>();

        #region Constructors

        public DataGridCellViewModel(DataGridCellParams componentParams, Color dataGridBackgroundColor) :
            base(componentParams)
        {
            _dataSource = componentParams;
            _dataGridBackgroundColor = dataGridBackgroundColor;
            Initialise();
        }

        /// <summary>
        /// Copy constructor used to edit against another view model. The grid background colour is
        /// not passed along, so PreviewBackgroundColor uses the field's black default when the cell
        /// has no colour of its own.
        /// </summary>
        public DataGridCellViewModel(DataGridCellViewModel viewModel) :
            base(viewModel)
        {
            _dataSource = viewModel;
            Initialise();
        }

        private void Initialise()
        { 
            for (int i = 1; i <= 16; i++)
            {
                ColumnSpanSizes.Add(new SelectableObject<int>(i, i.ToString()));
            }

            PageTitle = "Data Grid Cell Properties";
            LoadParams();
        }

        #endregion Constructors


        private SelectableObject<int> _selectedColumnSpan;
        public SelectableObject<int> SelectedColumnSpan
        {
            get => _selectedColumnSpan;
            set
            {
                _selectedColumnSpan = value;
            }
        }


        public TextParams TextParams
        {
            get => _textParams;
            set => SetProperty(ref _textParams, value);
        }

        public string WidgetText
        {
            get
            {
                if (TextParams == null)
                    return "";
                if (TextParams.ValueType == TelemetryValueTypes.None)
                    return TextParams.Text ?? "";
                else
                    return new SelectableEnum<TelemetryValueTypes>(TextParams.ValueType).Name;
            }
        }

        private Color _dataGridBackgroundColor = Color.Black;
        public Color PreviewTextColor      => ToColor(TextParams.TextColor, Color.Black);
        /// <summary>
        /// ToColor is handed the grid's background as the fallback, so a cell without its own
        /// background previews in the grid's colour.
        /// </summary>
        public Color PreviewBackgroundColor => ToColor(TextParams.BackgroundColor, _dataGridBackgroundColor);
        public FontAttributes PreviewFontAttributes =>
            (TextParams.IsBold ? FontAttributes.Bold : FontAttributes.None) |
            (TextParams.IsItalic ? FontAttributes.Italic : FontAttributes.None);
        public TextAlignment PreviewHorizontalTextAlignment
        {
            get
            {
                // Left is tested before Right, so an alignment carrying both flags previews as
                // Start, and one with neither is centred. The vertical getter below follows the
                // same order with Top and Bottom.
                if (TextParams.TextAlignment.HasFlag(TelemetryRendering.AlignmentMethods.Left))
                    return TextAlignment.Start;
                else if (TextParams.TextAlignment.HasFlag(TelemetryRendering.AlignmentMethods.Right))
                    return TextAlignment.End;
                else
                    return TextAlignment.Center;
            }
        }
        public TextAlignment PreviewVerticalTextAlignment
        {
            get
            {
                if (TextParams.TextAlignment.HasFlag(TelemetryRendering.AlignmentMethods.Top))
                    return TextAlignment.Start;
                else if (TextParams.TextAlignment.HasFlag(TelemetryRendering.AlignmentMethods.Bottom))
                    return TextAlignment.End;
                else
                    return TextAlignment.Center;
            }
        }


        #region Methods

        public void LoadParams()
        {
            if (_dataSource is DataGridCellParams)
            {
                var ds = _dataSource as DataGridCellParams;
                // Finds the entry whose value equals the stored span, e.g. ColumnSpan 3 selects
                // the entry "3". A span of 0 or 20 matches nothing, so the first entry (span 1) is
                // chosen.
                SelectedColumnSpan = ColumnSpanSizes.Where(e => e.Value == ds.ColumnSpan).FirstOrDefault() ?? ColumnSpanSizes.First();
                // TextParams becomes the cell params object itself, so SaveParams can later cast
                // it back to DataGridCellParams to set the span.
                TextParams = ds;

            }
            else if (_dataSource is DataGridCellViewModel)
            {
                var ds = _dataSource as DataGridCellViewModel;
                // A source with no selection compares against null, matches nothing and also falls
                // back to span 1.
                SelectedColumnSpan = ColumnSpanSizes.Where(e => e.Value == ds.SelectedColumnSpan?.Value).FirstOrDefault() ?? ColumnSpanSizes.First();
                TextParams = ds.TextParams;
            }

            // Base loading runs last, once the span and TextParams are in place.
            base.LoadParams();
        }

        public ValidationResult ValidateParams()
        {
            // A null span fails validation before any base check runs.
            if (SelectedColumnSpan == null)
                return new ValidationResult(LanteTor.Shared.Strings.Editor_Validation_Value_MustSelectValueType);

            return base.ValidateParams();
        }

        public void SaveParams()
        {
            if (_dataSource is DataGridCellParams)
            {
                // The span is written through TextParams, which LoadParams set to this same params
                // object. A missing selection is stored as 0.
                var ds = _dataSource as DataGridCellParams;
                (TextParams as DataGridCellParams).ColumnSpan = SelectedColumnSpan?.Value ?? 0;
            }
            else if (_dataSource is DataGridCellViewModel)
            {
                var ds = _dataSource as DataGridCellViewModel;
                // For a view model source, both the text params and the span selection are copied
                // onto the source view model.
                ds.TextParams = TextParams;
                ds.SelectedColumnSpan = SelectedColumnSpan;
            }
            base.SaveParams();

        }

        #endregion Methods
    }
}
