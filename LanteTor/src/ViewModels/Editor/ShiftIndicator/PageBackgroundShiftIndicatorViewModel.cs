/*
 * Edits the lights of a shift indicator that colours the whole page background. LoadParams wraps
 * each stored light in a ShiftIndicatorLightViewModel, ordered by RPMOffset from highest to
 * lowest. Lights are then added, removed and moved in the private _sortableLights list, and
 * UpdateView copies that list into the bound Lights collection. SaveParams asks each light to save
 * itself and rebuilds the params' light list in the displayed order.
 */
using LanteTor.Helpers;
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TelemetryRendering.Components.ShiftIndicator;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.ShiftIndicator
{
    public class PageBackgroundShiftIndicatorViewModel : ComponentBaseViewModel
    {
        private PageBackgroundShiftIndicatorParams _componentParams;
        public ObservableCollection<ShiftIndicatorLightViewModel> Lights { get; set; } = new ObservableCollection<ShiftIndicatorLightViewModel>();

        private ShiftIndicatorLightViewModel _selectedLight;

        private List<ShiftIndicatorLightViewModel> _sortableLights = new List<ShiftIndicatorLightViewModel>();

        public PageBackgroundShiftIndicatorViewModel(PageBackgroundShiftIndicatorParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "Page Background Shift Indicator Properties";
            LoadParams();
        }
        public ShiftIndicatorLightViewModel SelectedLight
        {
            get
            {
                return _selectedLight;
            }
            set
            {
                SetProperty(ref _selectedLight, value);
            }
        }

        public override void LoadParams()
        {
            _sortableLights.Clear();
            if (_componentParams.Lights != null)
            {
                // Sorts descending by RPMOffset, so offsets 0, 500 and 200 load as 500, 200, 0.
                // Any manual order saved later is replaced by this order on the next load.
                foreach (var light in _componentParams.Lights.OrderByDescending(e => e.RPMOffset))
                {
                    _sortableLights.Add(new ShiftIndicatorLightViewModel(light));
                }
            }

            UpdateView();
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // A new list replaces the stored one, so removed lights drop out and the saved order
            // is the order of Lights.
            _componentParams.Lights = new List<ShiftIndicatorLightParams>();
            foreach (var light in Lights)
            {
                light.SaveParams();
                _componentParams.Lights.Add(light.ComponentParams);
            }
        }

        void UpdateView()
        {
            // Lights is cleared and refilled after every change to _sortableLights, which is the
            // list the move helper works on.
            Lights.Clear();
            foreach (var light in _sortableLights)
            {
                Lights.Add(light);
            }
        }

        public void AddLight(ShiftIndicatorLightViewModel light)
        {
            // A light added here is saved into whatever params object it was built from.
            _sortableLights.Add(light);

            UpdateView();
        }
        public void RemoveLight(ShiftIndicatorLightViewModel light)
        {
            _sortableLights.Remove(light);

            UpdateView();
        }

        public void MoveSelectedUp()
        {
            // With no selected light, moving does nothing.
            if (SelectedLight == null)
                return;

            var helper = new SortHelper<ShiftIndicatorLightViewModel>();

            helper.MoveUp(_sortableLights, SelectedLight);

            UpdateView();
        }
        public void MoveSelectedDown()
        {
            if (SelectedLight == null)
                return;

            var helper = new SortHelper<ShiftIndicatorLightViewModel>();

            helper.MoveDown(_sortableLights, SelectedLight);

            UpdateView();
        }

    }
}
