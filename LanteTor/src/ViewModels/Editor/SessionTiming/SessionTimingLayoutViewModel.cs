/*
 * Edits a session timing layout: its name and an ordered list of column view models that can be
 * added, removed and moved. Data comes either from a SessionTimingLayoutParams object or from
 * another layout view model, so a copy can be edited and then pushed back. The private
 * _sortableColumns list holds the working order. Adds, removals and moves go into it first, and
 * UpdateView then rebuilds the bound Columns collection to match. SaveParams writes the name and
 * columns back to whichever source was used.
 */
using LanteTor.Helpers;
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using LanteTor.ViewModels.Editor.SessionTiming;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.Editor;
using LanteTor.Shared;

namespace LanteTor.ViewModels.Editor.SessionTiming
{
    public class SessionTimingLayoutViewModel : ComponentBaseViewModel
    {
        /// <summary>
        /// Holds either a SessionTimingLayoutParams or a SessionTimingLayoutViewModel, and
        /// LoadParams and SaveParams branch on which one it is. ComponentParams is null when the
        /// source is a view model.
        /// </summary>
        private object _dataSource;
        private Guid _sessionTimingLayoutID;
        private string _layoutName;

        public SessionTimingLayoutParams ComponentParams
        {
            get
            {
                if (_dataSource is SessionTimingLayoutParams)
                    return _dataSource as SessionTimingLayoutParams;
                else
                    return null;
            }
        }

        public ObservableCollection<SessionTimingColumnViewModel> Columns { get; set; } = new ObservableCollection<SessionTimingColumnViewModel>();
        /// <summary>
        /// Holds the working order of the columns. UpdateView copies it into Columns after each
        /// change.
        /// </summary>
        private List<SessionTimingColumnViewModel> _sortableColumns = new List<SessionTimingColumnViewModel>();
        private SessionTimingColumnViewModel _selectedColumn;
        
        public SessionTimingLayoutViewModel(SessionTimingLayoutParams componentParams)
        {
            _dataSource = componentParams;
            Initialise();
        }
        /// <summary>
        /// Builds an editable copy of another layout view model. The column view models are shared
        /// by reference, not cloned, so edits to a column's own properties reach the source at
        /// once, while name and order changes wait for SaveParams.
        /// </summary>
        public SessionTimingLayoutViewModel(SessionTimingLayoutViewModel viewModel)
        {
            _dataSource = viewModel;
            Initialise();
        }

        void Initialise()
        {
            PageTitle = "SessionTiming Layout Properties";
            LoadParams();
        }

        public Guid SessionTimingLayoutID
        {
            get { return _sessionTimingLayoutID; }
        }
        public string LayoutName
        {
            get
            {
                return _layoutName;
            }
            set
            {
                SetProperty(ref _layoutName, value);
            }
        }
        
        public SessionTimingColumnViewModel SelectedColumn
        {
            get
            {
                return _selectedColumn;
            }
            set
            {
                SetProperty(ref _selectedColumn, value);
            }
        }

        public override void LoadParams()
        {
            if (_dataSource is SessionTimingLayoutParams)
            {
                var p = _dataSource as SessionTimingLayoutParams;
                _sessionTimingLayoutID = p.SessionTimingLayoutID;
                LayoutName = p.LayoutName;

                // Clearing first keeps a repeated call from appending duplicates of the columns
                // already loaded.
                _sortableColumns.Clear();
                if (p.Columns != null)
                {
                    foreach (var column in p.Columns)
                    {
                        // Each stored column gets a new view model that wraps its params object,
                        // so a later save of that column writes into the same object.
                        _sortableColumns.Add(new SessionTimingColumnViewModel(column));
                    }
                }
            }
            else if (_dataSource is SessionTimingLayoutViewModel)
            {
                var p = _dataSource as SessionTimingLayoutViewModel;
                _sessionTimingLayoutID = p.SessionTimingLayoutID;
                LayoutName = p.LayoutName;

                _sortableColumns.Clear();
                if (p.Columns != null)
                {
                    foreach (var column in p.Columns)
                    {
                        _sortableColumns.Add(column);
                    }
                }
            }
            
            // This runs even when the source is neither type; in that case the existing list is
            // shown unchanged.
            UpdateView();
        }

        public override ValidationResult ValidateParams()
        {
            // A name made only of spaces, such as "  ", counts as missing.
            if (String.IsNullOrWhiteSpace(LayoutName))
            {
                return new ValidationResult(Strings.Editor_Validation_Common_MustSpecifyLayoutName);
            }

            // This checks the bound Columns, which mirrors _sortableColumns after each UpdateView.
            if (Columns.Count == 0)
            {
                return new ValidationResult(Strings.Editor_Validation_Common_MustSpecifyAtLeastOneColumn);
            }

            return base.ValidateParams();
        }
        public override void SaveParams()
        {
            if (_dataSource is SessionTimingLayoutParams)
            {
                var target = _dataSource as SessionTimingLayoutParams;
                target.LayoutName = LayoutName;
                // A fresh list is built so that removed columns drop out. Each column saves its
                // own fields first, then its params object is added in on-screen order.
                target.Columns = new List<SessionTimingColumnParams>();
                foreach (var column in Columns)
                {
                    column.SaveParams();
                    target.Columns.Add(column.ComponentParams);
                }
            }
            else if (_dataSource is SessionTimingLayoutViewModel)
            {
                var target = _dataSource as SessionTimingLayoutViewModel;
                target.LayoutName = LayoutName;
                // The target then holds this very collection object, not a copy. Its
                // _sortableColumns gets a new list with the same entries, so a later UpdateView on
                // the target clears and refills the collection it now shares with this instance.
                target.Columns = Columns;
                target._sortableColumns = new List<SessionTimingColumnViewModel>(Columns);
            }
        }

        public void AddColumn(SessionTimingColumnViewModel column)
        {
            _sortableColumns.Add(column);
            
            UpdateView();
        }
        public void RemoveColumn(SessionTimingColumnViewModel column)
        {
            _sortableColumns.Remove(column);
            
            UpdateView();
        }

        void UpdateView()
        {
            Columns.Clear();
            foreach (var column in _sortableColumns)
            {
                Columns.Add(column);
            }

            OnPropertyChanged(nameof(UpdateView));
        }

        public void MoveSelectedUp()
        {
            // With no selection, moving does nothing and the view is left as it is.
            if (SelectedColumn == null)
                return;

            var helper = new SortHelper<SessionTimingColumnViewModel>();

            helper.MoveUp(_sortableColumns, SelectedColumn);

            UpdateView();
        }
        public void MoveSelectedDown()
        {
            if (SelectedColumn == null)
                return;

            var helper = new SortHelper<SessionTimingColumnViewModel>();

            helper.MoveDown(_sortableColumns, SelectedColumn);

            UpdateView();
        }
    }
}
