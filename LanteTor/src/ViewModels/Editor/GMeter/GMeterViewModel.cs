/*
 * Edits the background color, border color and border width of a G-meter component. The
 * constructor calls LoadParams, which converts the stored colors with ToColor. A missing
 * background becomes Transparent and a missing border color becomes #333333. SaveParams writes the
 * three values back into the same params object.
 */
using Xamarin.Forms;

using LanteTor.Models;
using LanteTor.Views.Editor.GMeter;

using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace LanteTor.ViewModels.Editor.GMeter
{
    public class GMeterViewModel : Common.ComponentBaseViewModel
    {
        public GMeterViewModel(GMeterParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "G-Meter Properties";

            LoadParams();
        }

        private GMeterParams _componentParams;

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
            // A Transparent background is saved as null, matching the null-to-Transparent fallback
            // on load, so an unset background stays unset across a save. The border color is
            // converted even when it is Transparent.
            _componentParams.BackgroundColor = BackgroundColor == Color.Transparent ? null : ToSKColorEx(BackgroundColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
        }
    }
}
