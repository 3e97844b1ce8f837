/*
 * Lets the editor change the background color, border color and border width of a suspension wear
 * component. The constructor holds the given params object and fills the bound properties from it
 * through LoadParams. SaveParams later writes the edited values back into that same object, so the
 * params keep their old values until it is called.
 */
using LanteTor.Models;
using LanteTor.Shared;
using TelemetryRendering;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using LanteTor.ViewModels.Editor.Common;

namespace LanteTor.ViewModels.Editor.Suspension
{
    public class SuspensionWearViewModel : ComponentBaseViewModel
    {
        #region Private Members

        private SuspensionWearParams _componentParams;

        private Color _bgColor = Color.Transparent;
        private Color _borderColor = Color.Transparent;
        private int _borderWidth;

        #endregion

        #region Constructors

        public SuspensionWearViewModel(SuspensionWearParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "Suspension Wear Properties";
            LoadParams();
        }

        #endregion

        #region Public Properties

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

        #region Public Methods

        public override void LoadParams()
        {
            // When ToColor gives null, the background falls back to transparent and the border
            // falls back to dark grey (#333333).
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
            // A transparent background is saved as null, so a background picked as transparent and
            // a missing one end up stored the same way; the border color is always saved as a
            // value.
            _componentParams.BackgroundColor = (BackgroundColor == Color.Transparent) ? (SkiaSharp.SKColor?)null : ToSKColorEx(BackgroundColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
        }

        #endregion
    }
}
