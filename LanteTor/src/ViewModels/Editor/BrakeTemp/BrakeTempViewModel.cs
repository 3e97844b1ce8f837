/*
 * Edits a brake temperature component's background, border and list of temperature color
 * thresholds. The constructor loads the held params into bindable properties and a collection of
 * BrakeTempColorRangeViewModel items. AddColorRange and RemoveColorRange only change that
 * collection, and nothing reaches the params until SaveParams writes everything back.
 */
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;

using SkiaSharp;

using System.Collections.Generic;

using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.BrakeTemp
{
    public class BrakeTempViewModel : ComponentBaseViewModel
    {
        #region Properties / Fields

        BrakeTempParams _componentParams;

        Color _bgColor = Color.Transparent;
        Color _borderColor = Color.Transparent;
        int _borderWidth;

        /// <summary>
        /// LoadParams clears and refills this same instance rather than assigning a new collection.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<BrakeTempColorRangeViewModel> ColorRanges { get; set; } = new System.Collections.ObjectModel.ObservableCollection<BrakeTempColorRangeViewModel>();

        BrakeTempColorRangeViewModel _selectedColorRange;

        #endregion

        public BrakeTempViewModel(BrakeTempParams componentParams)
        {
            _componentParams = componentParams;

            PageTitle = "BrakeTemp Properties";

            LoadParams();
        }


        #region Properties
        public BrakeTempColorRangeViewModel SelectedColorRange
        {
            get => _selectedColorRange;
            set => SetProperty(ref _selectedColorRange, value);
        }
        #endregion

        #region Styling
        public Color BackgroundColor
        {
            get => _bgColor;
            set => SetProperty(ref _bgColor, value);
        }
        public Color BorderColor
        {
            get => _borderColor;
            set => SetProperty(ref _borderColor, value);
        }
        public int BorderWidth
        {
            get => _borderWidth;
            set => SetProperty(ref _borderWidth, value);
        }
        #endregion

        public override void LoadParams()
        {
            // Missing colors fall back to a transparent background and a dark gray border; ranges
            // without a color show as light blue.
            this.BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            this.BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            this.BorderWidth = _componentParams.BorderWidth;

            ColorRanges.Clear();

            if (_componentParams.ColorRangeC != null)
            {
                // Keys of ColorRangeC are Celsius temperatures, passed as-is to each range view
                // model, which converts them for display.
                foreach (var kpair in _componentParams.ColorRangeC)
                    ColorRanges.Add(new BrakeTempColorRangeViewModel(kpair.Key, ToColor(kpair.Value) ?? Color.LightBlue));
            }
        }
        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }
        public override void SaveParams()
        {
            // A transparent background is stored as null; ToSKColorEx also returns null for
            // transparent, so a transparent border is saved as null too.
            _componentParams.BackgroundColor = (this.BackgroundColor == Color.Transparent ? null : ToSKColorEx(this.BackgroundColor));
            _componentParams.BorderColor = ToSKColorEx(this.BorderColor);
            _componentParams.BorderWidth = this.BorderWidth;

            // A fresh SortedList replaces the old one, so removed ranges disappear and the saved
            // thresholds come out ordered by Celsius temperature.
            _componentParams.ColorRangeC = new System.Collections.Generic.SortedList<decimal, SKColorEx>();

            foreach (var colorRange in this.ColorRanges)
            {
                //ColorRanges can return the same key
                if (!_componentParams.ColorRangeC.ContainsKey(colorRange.BrakeTempC))
                    _componentParams.ColorRangeC.Add(colorRange.BrakeTempC, ToSKColorEx(colorRange.BrakeColor));
            }
        }


        public void AddColorRange(BrakeTempColorRangeViewModel colorRange)
        {
            this.ColorRanges.Add(colorRange);
        }

        public void RemoveColorRange(BrakeTempColorRangeViewModel colorRange)
        {
            this.ColorRanges.Remove(colorRange);
        }
    }
}
