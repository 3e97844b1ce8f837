/*
 * Edits a shift indicator bar: its light style, background, border and ordered list of lights. The
 * constructor lists every ShiftIndicatorLightStyle as a SelectableEnum. LoadParams then copies the
 * params into bindable properties and wraps each stored light in a ShiftIndicatorLightViewModel,
 * keeping the stored order. Adding, removing and moving work on the private _sortableLights list,
 * and UpdateView mirrors it into the bound Lights collection. SaveParams writes every field back
 * into the same params object and rebuilds its light list from Lights, with each light saving
 * itself first.
 */
using LanteTor.Helpers;
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using System;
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
    public class ShiftIndicatorViewModel : ComponentBaseViewModel
    {
        private ShiftIndicatorParams _componentParams;
        public ObservableCollection<SelectableEnum<ShiftIndicatorLightStyle>> LightStyles { get; set; } = new ObservableCollection<SelectableEnum<ShiftIndicatorLightStyle>>();
        private SelectableEnum<ShiftIndicatorLightStyle> _selectedLightStyle;

        public ObservableCollection<ShiftIndicatorLightViewModel> Lights { get; set; } = new ObservableCollection<ShiftIndicatorLightViewModel>();

        private ShiftIndicatorLightViewModel _selectedLight;

        private Color _bgColor = Color.Transparent;

        private Color _borderColor = Color.Transparent;
        private int _borderWidth;

        /// <summary>
        /// Holds the working order of the lights. UpdateView rebuilds Lights from it after each
        /// add, remove, move or load.
        /// </summary>
        private List<ShiftIndicatorLightViewModel> _sortableLights = new List<ShiftIndicatorLightViewModel>();

        public ShiftIndicatorViewModel(ShiftIndicatorParams componentParams)
        {
            _componentParams = componentParams;

            // The list is filled before LoadParams so the stored style can be matched to one of
            // these instances.
            foreach (ShiftIndicatorLightStyle en in Enum.GetValues(typeof(ShiftIndicatorLightStyle)))
                LightStyles.Add(new SelectableEnum<ShiftIndicatorLightStyle>(en));

            PageTitle = "ShiftIndicator Properties";
            LoadParams();
        }
        public SelectableEnum<ShiftIndicatorLightStyle> SelectedLightStyle
        {
            get
            {
                return _selectedLightStyle;
            }
            set
            {
                SetProperty(ref _selectedLightStyle, value);
            }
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

        public Color BackgroundColor
        {
            get
            {
                return _bgColor;
            }
            set
            {
                SetProperty(ref _bgColor, value);
            }
        }

        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                SetProperty(ref _borderColor, value);
            }
        }
        public int BorderWidth
        {
            get
            {
                return _borderWidth;
            }
            set
            {
                SetProperty(ref _borderWidth, value);
            }
        }

        public override void LoadParams()
        {
            // Falls back to the first listed style when the stored LightStyle matches no entry.
            SelectedLightStyle = LightStyles.Where(e => e.EnumValue == _componentParams.LightStyle).FirstOrDefault() ?? LightStyles.First();
            // A missing background loads as Transparent, which SaveParams turns back into null, so
            // the absence is kept.
            BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            // A missing border loads as #333333. SaveParams converts the border colour with no
            // null step, so the colour is stored as a value after a save.
            BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            BorderWidth = _componentParams.BorderWidth;

            // Cleared first so that a repeated load does not append duplicates.
            _sortableLights.Clear();
            if (_componentParams.Lights != null)
            {
                // Lights keep their stored order here, unlike
                // PageBackgroundShiftIndicatorViewModel, which sorts them by RPMOffset on load.
                foreach (var light in _componentParams.Lights)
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
            // With no style selected, LEDRectangle is saved.
            _componentParams.LightStyle = SelectedLightStyle?.EnumValue ?? ShiftIndicatorLightStyle.LEDRectangle;
            _componentParams.BackgroundColor = BackgroundColor == Color.Transparent ? null : ToSKColorEx(BackgroundColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
            // A new list replaces the old one so removed lights drop out. Lights are saved in the
            // on-screen order of Lights.
            _componentParams.Lights = new List<ShiftIndicatorLightParams>();

            foreach (var light in Lights)
            {
                // Each light writes its own edits into its params object before that object is
                // added.
                light.SaveParams();
                _componentParams.Lights.Add(light.ComponentParams);
            }
        }

        void UpdateView()
        {
            // Clearing and re-adding makes the bound collection match _sortableLights exactly
            // after every change.
            Lights.Clear();
            foreach (var light in _sortableLights)
            {
                Lights.Add(light);
            }
        }

        public void AddLight(ShiftIndicatorLightViewModel light)
        {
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
