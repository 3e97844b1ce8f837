/*
 * Edits a lap timing layout's name and ordered column list, either directly over a
 * LapTimingLayoutParams or as a working copy over another LapTimingLayoutViewModel. The column
 * order lives in the private _sortableColumns list. Every load, add, remove or move changes that
 * list, and then UpdateView clears and refills the bound Columns collection from it in the same
 * order. SaveParams pushes the result back to whichever source was given. For params, each column
 * saves into its own params and a new column list is built; for a view model, the source's list is
 * replaced and its collection is rebuilt. In the view-model case the column view models are shared
 * by reference, so property edits on a column reach the source at once, while additions, removals
 * and reordering wait for SaveParams.
 */
using Newtonsoft.Json;
using LanteTor.Helpers;
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TelemetryRendering.Components.LapTiming;
using TelemetryRendering.Layouts.ComponentParams;

namespace LanteTor.ViewModels.Editor.LapTiming
{
    /*
     * A different approach to view model is required here because the ObservableCollection causes navigation issues for ContentPage
     * A complete replacement of the collection might not cause the issue, so it is only the modifications that do.
     * We therefore need another level of indirection since we cannot completely replace the collection because the VM must act as the data context throughout the lifetime.
     */

    public class LapTimingLayoutViewModel : ComponentBaseViewModel
    {
        #region properties

        /// <summary>
        /// Set once in a constructor and never reassigned; LoadParams and SaveParams choose their
        /// branch by its runtime type.
        /// </summary>
        private object _dataSource; //this will either be LapTimingLayoutParams or LapTimingLayoutViewModel depending on construction

        /// <summary>
        /// Returns null when this view model was built from another view model.
        /// </summary>
        public LapTimingLayoutParams ComponentParams
        {
            get
            {
                if(_dataSource is LapTimingLayoutParams)
                { return _dataSource as LapTimingLayoutParams; }

                return null;
            }
        }

        /// <summary>
        /// Only LoadParams sets this, and it has no public setter, so the ID passes from the source
        /// unchanged and SaveParams never writes it.
        /// </summary>
        private Guid _lapTimingLayoutID;

        private string _layoutName;

        private ObservableCollection<LapTimingColumnViewModel> _columnsCollection = new ObservableCollection<LapTimingColumnViewModel>();
        /// <summary>
        /// The authoritative column order; Columns is only ever a copy of it made by UpdateView.
        /// </summary>
        private List<LapTimingColumnViewModel> _sortableColumns = new List<LapTimingColumnViewModel>();
        public ObservableCollection<LapTimingColumnViewModel> Columns
        {
            get { return _columnsCollection; }
            // Replaces the reference without raising a change notice.
            set { _columnsCollection = value; }
        }

        private LapTimingColumnViewModel _selectedColumn;

        #endregion properties

        #region constructor

        public LapTimingLayoutViewModel(LapTimingLayoutParams componentParams)
        {
            _dataSource = componentParams;

            Initialise();            
        }

        /// <summary>
        /// The source's columns are read through its public Columns collection during LoadParams.
        /// </summary>
        public LapTimingLayoutViewModel(LapTimingLayoutViewModel viewModel)
        {
            _dataSource = viewModel;

            Initialise();
        }

        private void Initialise()
        {
            PageTitle = "LapTiming Layout Properties";

            LoadParams();
        }

        #endregion constructor

        #region getter/setter methods

        public Guid LapTimingLayoutID
        {
            get { return _lapTimingLayoutID; }
        }

        public string LayoutName
        {
            get { return _layoutName; }
            set { SetProperty(ref _layoutName, value); }
        }

        public LapTimingColumnViewModel SelectedColumn
        {
            get { return _selectedColumn; }
            set { SetProperty(ref _selectedColumn, value); }
        }

        #endregion getter/setter methods

        #region methods

        public override void LoadParams()
        {
            if(_dataSource is LapTimingLayoutParams)
            {
                LapTimingLayoutParams paramsSource = _dataSource as LapTimingLayoutParams;

                _lapTimingLayoutID = paramsSource.LapTimingLayoutID;

                LayoutName = paramsSource.LayoutName;

                //columns
                _sortableColumns.Clear();

                // A null column list leaves the layout with no columns rather than failing.
                if (paramsSource.Columns != null)
                {
                    foreach (LapTimingColumnParams column in paramsSource.Columns)
                    {
                        // Each new column view model holds the same params instance that sits in
                        // the source list, so a later column SaveParams writes into that object.
                        _sortableColumns.Add(new LapTimingColumnViewModel(column));
                    }
                }
            }
            else if (_dataSource is LapTimingLayoutViewModel)
            {
                LapTimingLayoutViewModel viewModelSource = _dataSource as LapTimingLayoutViewModel;

                _lapTimingLayoutID = viewModelSource.LapTimingLayoutID;

                LayoutName = viewModelSource.LayoutName;

                //columns
                _sortableColumns.Clear();

                if (viewModelSource.Columns != null)
                {
                    // The same column view model instances are added, not copies.
                    foreach (LapTimingColumnViewModel column in viewModelSource.Columns)
                    {
                        _sortableColumns.Add(column);
                    }
                }

            }

            // Rebuilds the bound collection once after the working list is complete.
            UpdateView();
        }

        public override ValidationResult ValidateParams()
        {            
            // Checks run in order, so a layout with neither a name nor columns reports only the
            // name error; a whitespace-only name also fails.
            if(string.IsNullOrWhiteSpace(LayoutName))
            {
                return new ValidationResult(LanteTor.Shared.Strings.Editor_Validation_Common_MustSpecifyLayoutName);
            }

            // Counts the bound collection, which UpdateView keeps equal to _sortableColumns.
            if(Columns.Count == 0)
            {
                return new ValidationResult(LanteTor.Shared.Strings.Editor_Validation_Common_MustSpecifyAtLeastOneColumn);
            }

            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            if(_dataSource is LapTimingLayoutParams)
            {
                LapTimingLayoutParams paramsSource = _dataSource as LapTimingLayoutParams;

                paramsSource.LayoutName = LayoutName;

                // A fresh list replaces the old one, so removed columns drop out of the params and
                // the order follows Columns.
                paramsSource.Columns = new List<LapTimingColumnParams>();

                foreach (LapTimingColumnViewModel column in Columns)
                {
                    // Each column writes its edited type and sort ID into its own params before
                    // that object is added.
                    column.SaveParams();

                    paramsSource.Columns.Add(column.ComponentParams);
                }
            }
            else if (_dataSource is LapTimingLayoutViewModel)
            {
                LapTimingLayoutViewModel viewModelSource = _dataSource as LapTimingLayoutViewModel;

                viewModelSource.LayoutName = LayoutName;
                // The source's working list takes this column order, and the source refills its own
                // collection from it.
                viewModelSource._sortableColumns.Clear();
                // Only references are copied, so both view models then hold the same column
                // objects.
                viewModelSource._sortableColumns.AddRange(_sortableColumns);
                viewModelSource.UpdateView();
            }
        }

        public void AddColumn(LapTimingColumnViewModel column)
        {
            _sortableColumns.Add(column);

            UpdateView();
        }

        public void RemoveColumn(LapTimingColumnViewModel column)
        {
            // Removing a column that is not in the list changes nothing, but the view is still
            // rebuilt.
            _sortableColumns.Remove(column);

            UpdateView();
        }

        /// <summary>
        /// Clears and refills the existing collection instead of assigning a new one; each Clear
        /// and Add raises its own collection change.
        /// </summary>
        private void UpdateView()
        {
            Columns.Clear();

            foreach (LapTimingColumnViewModel column in _sortableColumns)
            {
                Columns.Add(column);
            }

            // The notice carries the name UpdateView, which is not a property of this class.
            OnPropertyChanged("UpdateView");
        }

        public void MoveSelectedUp()
        {
            // Does nothing when no column is selected.
            if(SelectedColumn == null) { return; }

            SortHelper<LapTimingColumnViewModel> sortHelper = new SortHelper<LapTimingColumnViewModel>();

            // The move acts on the working list; Columns changes only through the rebuild that
            // follows.
            sortHelper.MoveUp(_sortableColumns, SelectedColumn);

            UpdateView();
        }

        public void MoveSelectedDown()
        {
            // Same as MoveSelectedUp: no selection, no change, and the bound collection is
            // refreshed from the working list.
            if (SelectedColumn == null) { return; }

            SortHelper<LapTimingColumnViewModel> sortHelper = new SortHelper<LapTimingColumnViewModel>();

            sortHelper.MoveDown(_sortableColumns, SelectedColumn);

            UpdateView();
        }

        #endregion methods
    }
}
