/*
 * Holds the column and row counts for the data grid size page. Both counts are clamped to at least
 * one as they are set. The load, save and validate steps add nothing of their own, so the counts
 * live only in these two properties.
 */
namespace LanteTor.ViewModels.Editor.DataGrid
{
    using LanteTor.Shared;
    using LanteTor.Models;
    using LanteTor.ViewModels.Editor.Common;
    using System;
    using System.Linq;
    using System.ComponentModel;
    using TelemetryEngine;
    using TelemetryInterfaces;
    using TelemetryRendering;
    using TelemetryRendering.Editor;
    using TelemetryRendering.Layouts.ComponentParams;
    using Xamarin.Forms;
    using Xamarin.CommunityToolkit.ObjectModel;

    public class DataGridLayoutSizeViewModel : ComponentBaseViewModel
    {
        #region Constructors

        public DataGridLayoutSizeViewModel(int columns, int rows)
        {
            PageTitle = "Data Grid Size Properties";
            Columns = columns;
            Rows = rows;
            LoadParams();

        }

        #endregion Constructors

        private int _columns;
        public int Columns
        {
            get => _columns;
            // Math.Max keeps the grid at least one wide: setting 0 or -3 stores 1, while 4 stays
            // 4. Rows below is clamped the same way.
            set => SetProperty(ref _columns, Math.Max(1, value));
        }

        private int _rows;
        public int Rows
        {
            get => _rows;
            set => SetProperty(ref _rows, Math.Max(1, value));
        }

        public int ColumnIndex { get; private set; }

        #region Methods


        public override void LoadParams()
        {
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
        }

        #endregion Methods
    }
}
