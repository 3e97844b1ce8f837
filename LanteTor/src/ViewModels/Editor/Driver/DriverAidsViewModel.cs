/*
 * Edits a list of driver aids together with their shared colors and border. LoadParams copies the
 * colors from the params object, using fixed defaults where ToColor yields null. It also wraps
 * each stored aid in a DriverAidViewModel and holds them in a private list. UpdateView mirrors
 * that private list into the bindable DriverAids collection, and the move methods reorder the
 * private list before mirroring it again. SaveParams writes the colors back and rebuilds the
 * params' aid list in the current display order, asking each child to save first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

using LanteTor.Models;
using LanteTor.Helpers;
using LanteTor.Shared;
using LanteTor.ViewModels.Editor.Common;
using LanteTor.Views.Editor.Driver;

using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.Components.Driver;

namespace LanteTor.ViewModels.Editor.Driver
{
    public class DriverAidsViewModel : ComponentBaseViewModel
    {
        /// <summary>
        /// This collection is a bound copy of _sortableDriverAids that UpdateView refills. A change
        /// made to it alone is lost the next time the view is rebuilt.
        /// </summary>
        public ObservableCollection<DriverAidViewModel> DriverAids { get; set; } = new ObservableCollection<DriverAidViewModel>();

        public DriverAidsViewModel(DriverAidsParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "Driver Aids Properties";

            LoadParams();
        }

        private DriverAidsParams _componentParams;

        private DriverAidViewModel _selectedDriverAid;
        public DriverAidViewModel SelectedDriverAid
        {
            get => _selectedDriverAid;
            set { SetProperty(ref _selectedDriverAid, value); }
        }

        private Color _textColorInactive = Color.Gray;
        public Color TextColorInactive
        {
            get => _textColorInactive;
            set { SetProperty(ref _textColorInactive, value); }
        }

        private Color _textColorActive = Color.Green;
        public Color TextColorActive
        {
            get => _textColorActive;
            set { SetProperty(ref _textColorActive, value); }
        }

        private Color _textColorAvailable = Color.YellowGreen;
        public Color TextColorAvailable
        {
            get => _textColorAvailable;
            set { SetProperty(ref _textColorAvailable, value); }
        }

        private Color _bgColorInactive = Color.Black;
        public Color BackgroundColorInactive
        {
            get => _bgColorInactive;
            set { SetProperty(ref _bgColorInactive, value); }
        }

        private Color _bgColorActive = Color.LimeGreen;
        public Color BackgroundColorActive
        {
            get => _bgColorActive;
            set { SetProperty(ref _bgColorActive, value); }
        }

        private Color _bgColorAvailable = Color.Transparent;
        public Color BackgroundColorAvailable
        {
            get => _bgColorAvailable;
            set { SetProperty(ref _bgColorAvailable, value); }
        }

        private Color _borderColor = Color.Transparent;
        public Color BorderColor
        {
            get => _borderColor;
            set { SetProperty(ref _borderColor, value); }
        }

        private int _borderWidth;
        public int BorderWidth
        {
            get => _borderWidth;
            set { SetProperty(ref _borderWidth, value); }
        }

        public override void LoadParams()
        {
            // Each color falls back to a fixed value when ToColor returns null. The fallbacks
            // match the field initializers except for BorderColor, whose field starts as
            // Transparent but loads as #333333.
            BackgroundColorInactive = ToColor(_componentParams.InactiveBackgroundColor) ?? Color.Black;
            BackgroundColorActive = ToColor(_componentParams.ActiveBackgroundColor) ?? Color.LimeGreen;
            BackgroundColorAvailable = ToColor(_componentParams.AvailableBackgroundColor) ?? Color.Transparent;
            TextColorInactive = ToColor(_componentParams.InactiveTextColor) ?? Color.Gray;
            TextColorActive = ToColor(_componentParams.ActiveTextColor) ?? Color.Green;
            TextColorAvailable = ToColor(_componentParams.AvailableTextColor) ?? Color.YellowGreen;
            BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            BorderWidth = _componentParams.BorderWidth;

            // Clearing first lets LoadParams run again without duplicating entries, and a null
            // DriverAids list leaves the list empty.
            _sortableDriverAids.Clear();
            if (_componentParams.DriverAids != null)
            {
                foreach (var driverAidParams in _componentParams.DriverAids)
                {
                    _sortableDriverAids.Add(new DriverAidViewModel(driverAidParams));
                }
            }

            UpdateView();
        }

        /// <summary>
        /// Fails when no aid is visible, and an empty list fails too because Any returns false when
        /// there are no elements. The base checks run only when at least one aid is visible.
        /// </summary>
        public override ValidationResult ValidateParams()
        {
            // At least one driver aid must be visible
            if (!DriverAids.Any(e => e.Visible))
            {
                return new ValidationResult()
                {
                    Errors = new List<string>() { Strings.Editor_Validation_DriverAids_MustHaveOneVisible },
                };
            }

            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // A Transparent background is stored as null, the reverse of the fallback in
            // LoadParams, so an unset background stays unset. Text and border colors are always
            // converted, even when Transparent.
            _componentParams.InactiveBackgroundColor = BackgroundColorInactive == Color.Transparent ? null : ToSKColorEx(BackgroundColorInactive);
            _componentParams.ActiveBackgroundColor = BackgroundColorActive == Color.Transparent ? null : ToSKColorEx(BackgroundColorActive);
            _componentParams.AvailableBackgroundColor = BackgroundColorAvailable == Color.Transparent ? null : ToSKColorEx(BackgroundColorAvailable);
            _componentParams.InactiveTextColor = ToSKColorEx(TextColorInactive);
            _componentParams.ActiveTextColor = ToSKColorEx(TextColorActive);
            _componentParams.AvailableTextColor = ToSKColorEx(TextColorAvailable);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;

            // A fresh list replaces the stored one so the saved order follows DriverAids. Each
            // child's SaveParams runs first, so its Visible value is in the params object before
            // that object is added.
            _componentParams.DriverAids = new List<DriverAidParams>();
            foreach (var driverAid in DriverAids)
            {
                driverAid.SaveParams();
                _componentParams.DriverAids.Add(driverAid.ComponentParams);
            }
        }

        /// <summary>
        /// The order of the aids is kept here. As a field initializer it is created before the
        /// constructor body calls LoadParams, even though it is declared further down.
        /// </summary>
        private List<DriverAidViewModel> _sortableDriverAids = new List<DriverAidViewModel>();

        // Methods
        #region Methods

        private void UpdateView()
        {
            // Rebuilds the bound collection from scratch so it matches the current order of
            // _sortableDriverAids.
            DriverAids.Clear();

            foreach (var driverAid in _sortableDriverAids)
            {
                DriverAids.Add(driverAid);
            }
        }

        public void MoveSelectedUp()
        {
            // With nothing selected there is nothing to move, so the list and the view stay
            // unchanged.
            if (SelectedDriverAid == null)
                return;

            new SortHelper<DriverAidViewModel>().MoveUp(_sortableDriverAids, SelectedDriverAid);

            UpdateView();
        }

        public void MoveSelectedDown()
        {
            if (SelectedDriverAid == null)
                return;

            // Follows the same steps as MoveSelectedUp: reorder the private list through
            // SortHelper, then refresh DriverAids to show the new order.
            new SortHelper<DriverAidViewModel>().MoveDown(_sortableDriverAids, SelectedDriverAid);

            UpdateView();
        }

        #endregion
    }
}
