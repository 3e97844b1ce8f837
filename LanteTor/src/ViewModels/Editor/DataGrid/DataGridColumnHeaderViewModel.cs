/*
 * Backs the property page for one data grid column, holding its width and header text. It edits
 * either a DataGridColumnParams or another column header view model, and LoadParams and SaveParams
 * branch on which one is held. The constructors record the column index and call LoadParams.
 * ColumnWidthText and the Preview properties derive display text and styling from the loaded width
 * and TextParams. SaveParams writes the width and header back to the source.
 */
namespace LanteTor.ViewModels.Editor.DataGrid
{
    using LanteTor.Shared;
    using LanteTor.Models;
    using LanteTor.ViewModels.Editor.Common;
    using System;
    using System.ComponentModel;
    using TelemetryEngine;
    using TelemetryInterfaces;
    using TelemetryRendering;
    using TelemetryRendering.Editor;
    using TelemetryRendering.Layouts.ComponentParams;
    using Xamarin.Forms;
    using Xamarin.CommunityToolkit.ObjectModel;

    public class DataGridColumnHeaderViewModel : ComponentBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Either a DataGridColumnParams or a DataGridColumnHeaderViewModel. Any other type leaves
        /// LoadParams and SaveParams doing nothing.
        /// </summary>
        private object _dataSource;
        private int _columnWidth;
        private TextParams _textParams;

        #endregion Fields

        #region Constructors

        public DataGridColumnHeaderViewModel(DataGridColumnParams componentParams, int columnIndex, Color dataGridBackgroundColor)
        {
            _dataSource = componentParams;
            ColumnIndex = columnIndex;
            _dataGridBackgroundColor = dataGridBackgroundColor;
            Initialise();
        }

        /// <summary>
        /// Copies the index from the source view model but not the grid background colour, which
        /// stays at the black field default.
        /// </summary>
        public DataGridColumnHeaderViewModel(DataGridColumnHeaderViewModel viewModel)
        {
            _dataSource = viewModel;
            ColumnIndex = viewModel.ColumnIndex;
            Initialise();
        }

        private void Initialise()
        {
            PageTitle = "Data Grid Column Properties";
            LoadParams();
        }

        #endregion Constructors


        public int ColumnWidth
        {
            get => _columnWidth;
            set => SetProperty(ref _columnWidth, value);
        }
        /// <summary>
        /// Reads the header text straight from the backing field. WidgetText is the variant that
        /// also handles a missing TextParams and value-bound headers.
        /// </summary>
        public string Text => _textParams.Text;

        public string ColumnWidthText
        {
            get
            {
                // A width of 0 means automatic sizing and shows the Auto label instead of a
                // number. ColumnIndex is zero-based, so index 0 with width 120 formats as column 1
                // on the first line and width 120 on the second, joined by CRLF.
                string ColumnWidthString = ColumnWidth == 0 ? LanteTor.Shared.Strings.Editor_Description_Auto : ColumnWidth.ToString();
                return string.Format(LanteTor.Shared.Strings.Editor_DataGrid_Column, ColumnIndex + 1) + "\r\n" +
                    string.Format(LanteTor.Shared.Strings.Editor_DataGrid_Width, ColumnWidthString);
            }
        }

        /// <summary>
        /// Zero-based position, set only by the constructors. ColumnWidthText adds one for display.
        /// </summary>
        public int ColumnIndex { get; private set; }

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
        public Color PreviewTextColor => ToColor(TextParams.TextColor, Color.Black);
        public Color PreviewBackgroundColor => ToColor(TextParams.BackgroundColor, _dataGridBackgroundColor);
        public FontAttributes PreviewFontAttributes =>
            (TextParams.IsBold ? FontAttributes.Bold : FontAttributes.None) |
            (TextParams.IsItalic ? FontAttributes.Italic : FontAttributes.None);
        public TextAlignment PreviewHorizontalTextAlignment
        {
            get
            {
                // Left wins over Right, and Top over Bottom below, when both flags are set. With
                // neither flag the preview is centred.
                if (TextParams.TextAlignment.HasFlag(AlignmentMethods.Left))
                    return TextAlignment.Start;
                else if (TextParams.TextAlignment.HasFlag(AlignmentMethods.Right))
                    return TextAlignment.End;
                else
                    return TextAlignment.Center;
            }
        }
        public TextAlignment PreviewVerticalTextAlignment
        {
            get
            {
                if (TextParams.TextAlignment.HasFlag(AlignmentMethods.Top))
                    return TextAlignment.Start;
                else if (TextParams.TextAlignment.HasFlag(AlignmentMethods.Bottom))
                    return TextAlignment.End;
                else
                    return TextAlignment.Center;
            }
        }

        #region Methods

        public override void LoadParams()
        {
            if (_dataSource is DataGridColumnParams)
            {
                var ds = _dataSource as DataGridColumnParams;
                ColumnWidth = ds.ColumnWidth;
                // TextParams is assigned the params' ColumnHeader object itself; no copy is taken
                // here.
                TextParams = ds.ColumnHeader;

            }
            else if (_dataSource is DataGridColumnHeaderViewModel)
            {
                var ds = _dataSource as DataGridColumnHeaderViewModel;
                ColumnWidth = ds.ColumnWidth;
                TextParams = ds.TextParams;

            }
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        /// <summary>
        /// Writes the width and header back to whichever kind of source was loaded.
        /// </summary>
        public override void SaveParams()
        {
            if (_dataSource is DataGridColumnParams)
            {
                var ds = _dataSource as DataGridColumnParams;
                ds.ColumnWidth = ColumnWidth;
                ds.ColumnHeader = TextParams;
            }
            else if (_dataSource is DataGridColumnHeaderViewModel)
            {
                var ds = _dataSource as DataGridColumnHeaderViewModel;
                ds.ColumnWidth = ColumnWidth;
                ds.TextParams = TextParams;
            }
        }

        #endregion Methods
    }
}
