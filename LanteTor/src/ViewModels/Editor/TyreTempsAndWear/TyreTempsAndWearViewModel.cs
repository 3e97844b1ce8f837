/*
 * Edits the tyre temperatures and wear component: background and border styling, four show/hide
 * switches, and two lists of colour bands keyed by Celsius temperature, one for tyre temperature
 * and one for surface temperature. LoadParams copies the TyreTempsAndWearParams into bindable
 * properties and rebuilds both band lists as child view models. SaveParams writes everything back
 * and replaces both band maps with new sorted lists. The add and remove methods change only the
 * in-memory lists, so band edits reach the params only through SaveParams.
 */
using LanteTor.ViewModels.Editor.Common;
using LanteTor.Models;
using TelemetryRendering.Layouts.ComponentParams;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.TyreTempsAndWear
{
    public class TyreTempsAndWearViewModel : ComponentBaseViewModel
    {
        /// <summary>
        /// The caller's params object, which SaveParams modifies in place.
        /// </summary>
        TyreTempsAndWearParams _componentParams;

        public ObservableCollection<TyreTempColorRangeViewModel> TyreTempColorRanges { get; set; } = new ObservableCollection<TyreTempColorRangeViewModel>();
        public ObservableCollection<TyreSurfaceTempColorRangeViewModel> SurfaceTempColorRanges { get; set; } = new ObservableCollection<TyreSurfaceTempColorRangeViewModel>();

        TyreTempColorRangeViewModel _selectedTyreTempColorRange;
        TyreSurfaceTempColorRangeViewModel _selectedTyreSurfaceTempColorRange;

        Color _bgColor = Color.Transparent;
        Color _borderColor = Color.Transparent;
        int _borderWidth;
        bool _bShowTyreTemp;
        bool _bShowTyreSurfaceTemp;
        bool _bShowTyrePressure;
        bool _bShowTyreWear;

        public TyreTempsAndWearViewModel(TyreTempsAndWearParams componentParams)
        {
            _componentParams = componentParams;

            PageTitle = "TyreTempsAndWear Properties";
            LoadParams();
        }

        public TyreTempColorRangeViewModel SelectedTyreTempColorRange
        {
            get => _selectedTyreTempColorRange;
            set => SetProperty(ref _selectedTyreTempColorRange, value);
        }

        public TyreSurfaceTempColorRangeViewModel SelectedTyreSurfaceTempColorRange
        {
            get => _selectedTyreSurfaceTempColorRange;
            set => SetProperty(ref _selectedTyreSurfaceTempColorRange, value);
        }

        public Color BackgroundColor { get => _bgColor; set => SetProperty(ref _bgColor, value); }
        public Color BorderColor { get => _borderColor; set => SetProperty(ref _borderColor, value); }
        public int BorderWidth { get => _borderWidth; set => SetProperty(ref _borderWidth, value); }

        public bool ShowTyreTemp { get => _bShowTyreTemp; set => SetProperty(ref _bShowTyreTemp, value); }
        public bool ShowTyreSurfaceTemp { get => _bShowTyreSurfaceTemp; set => SetProperty(ref _bShowTyreSurfaceTemp, value); }
        public bool ShowTyrePressure { get => _bShowTyrePressure; set => SetProperty(ref _bShowTyrePressure, value); }
        public bool ShowTyreWear { get => _bShowTyreWear; set => SetProperty(ref _bShowTyreWear, value); }

        public override void LoadParams()
        {
            BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            // A missing border colour loads as #333333. SaveParams never maps the border back to
            // null, so after a save the border colour is always stored.
            BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            BorderWidth = _componentParams.BorderWidth;

            ShowTyrePressure = _componentParams.ShowTyrePressure;
            ShowTyreSurfaceTemp = _componentParams.ShowTyreSurfaceTemp;
            ShowTyreTemp = _componentParams.ShowTyreTemp;
            ShowTyreWear = _componentParams.ShowTyreWear;

            TyreTempColorRanges.Clear();
            // Clearing first keeps a repeated LoadParams from duplicating bands, and a null map
            // loads as an empty list. A band whose colour does not convert loads as LightBlue.
            if (_componentParams.TyreColorRangeC != null)
                foreach (KeyValuePair<decimal, TelemetryRendering.Layouts.SKColorEx> kvp in _componentParams.TyreColorRangeC)
                    TyreTempColorRanges.Add(new TyreTempColorRangeViewModel(kvp.Key, ToColor(kvp.Value) ?? Color.LightBlue));

            SurfaceTempColorRanges.Clear();
            if (_componentParams.SurfaceColorRangeC != null)
                foreach (KeyValuePair<decimal, TelemetryRendering.Layouts.SKColorEx> kvp in _componentParams.SurfaceColorRangeC)
                    SurfaceTempColorRanges.Add(new TyreSurfaceTempColorRangeViewModel(kvp.Key, ToColor(kvp.Value) ?? Color.LightBlue));
        }


        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // Transparent is stored as null, matching the Transparent default that LoadParams uses
            // for a null background.
            _componentParams.BackgroundColor = BackgroundColor == Color.Transparent ? null : ToSKColorEx(BackgroundColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
            _componentParams.ShowTyrePressure = ShowTyrePressure;
            _componentParams.ShowTyreSurfaceTemp = ShowTyreSurfaceTemp;
            _componentParams.ShowTyreTemp = ShowTyreTemp;
            _componentParams.ShowTyreWear = ShowTyreWear;

            // A fresh SortedList on each save drops removed bands and orders keys by ascending
            // Celsius temperature, whatever the list order. When two bands share a Celsius key,
            // the earlier one in the list is kept and later ones are skipped, because
            // SortedList.Add throws on a duplicate key.
            _componentParams.TyreColorRangeC = new SortedList<decimal, TelemetryRendering.Layouts.SKColorEx>();
            foreach (var item in TyreTempColorRanges)
                if (!_componentParams.TyreColorRangeC.ContainsKey(item.TyreTempC))
                   _componentParams.TyreColorRangeC.Add(item.TyreTempC, ToSKColorEx(item.TyreColor));

            // Same rebuild for surface bands. Keys come from TyreSurfaceTempC, which already holds
            // the value converted back from the whole-number display temperature.
            _componentParams.SurfaceColorRangeC = new SortedList<decimal, TelemetryRendering.Layouts.SKColorEx>();
            foreach (var item in SurfaceTempColorRanges)
                if (!_componentParams.SurfaceColorRangeC.ContainsKey(item.TyreSurfaceTempC))
                    _componentParams.SurfaceColorRangeC.Add(item.TyreSurfaceTempC, ToSKColorEx(item.TyreColor));
        }

        /// <summary>
        /// Only the bound lists change here, and nothing reaches _componentParams until SaveParams
        /// runs.
        /// </summary>
        public void AddTempColorRange(TyreTempColorRangeViewModel colorRange)
            => TyreTempColorRanges.Add(colorRange);

        public void RemoveTempColorRange(TyreTempColorRangeViewModel colorRange)
            => TyreTempColorRanges.Remove(colorRange);

        public void AddSurfaceTempColorRange(TyreSurfaceTempColorRangeViewModel colorRange)
            => SurfaceTempColorRanges.Add(colorRange);

        public void RemoveSurfaceTempColorRange(TyreSurfaceTempColorRangeViewModel colorRange)
            => SurfaceTempColorRanges.Remove(colorRange);
    }
}
