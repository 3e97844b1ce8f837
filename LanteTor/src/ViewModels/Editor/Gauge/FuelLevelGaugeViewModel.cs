/*
 * Holds the background color, border color and border width of a fuel level gauge while they are
 * edited. LoadParams, called from the constructor, reads them from the params object. It uses
 * Transparent when no background is stored and #333333 when no border color is stored. SaveParams
 * copies the edited values back into that object.
 */
using Xamarin.Forms;

using LanteTor.Models;
using LanteTor.Views.Editor.Gauge;

using TelemetryRendering.Layouts.ComponentParams;

namespace LanteTor.ViewModels.Editor.Gauge
{
    public class FuelLevelGaugeViewModel : Common.ComponentBaseViewModel
    {
        public FuelLevelGaugeViewModel(FuelLevelGaugeParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "Fuel Level Gauge Properties";

            LoadParams();
        }

        private FuelLevelGaugeParams _componentParams;

        private Color _bgColor = Color.Transparent;
        public Color BackgroundColor
        {
            get => _bgColor;
            set { SetProperty(ref _bgColor, value); }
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
            BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            BorderWidth = _componentParams.BorderWidth;
        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // The background maps Transparent to null, the reverse of the load fallback, so a
            // gauge without a background keeps none after saving. The border color is always
            // converted, even when it is Transparent.
            _componentParams.BackgroundColor = BackgroundColor == Color.Transparent ? null : ToSKColorEx(BackgroundColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
        }
    }
}
