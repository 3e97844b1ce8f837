/*
 * Backs the driver input property page, editing only its background colour, border colour and
 * border width. LoadParams copies these from the DriverInputParams given to the constructor, and
 * SaveParams writes them back onto the same object.
 */
namespace LanteTor.ViewModels.Editor.Driver
{
    using LanteTor.Models;
    using LanteTor.Shared;
    using LanteTor.ViewModels.Editor.Common;
    using TelemetryEngine;
    using TelemetryInterfaces;
    using TelemetryRendering;
    using TelemetryRendering.Components.SteeringIndicator;
    using TelemetryRendering.Editor;
    using TelemetryRendering.Layouts.ComponentParams;
    using Xamarin.Forms;

    public class DriverInputViewModel : ComponentBaseViewModel
    {
        #region Fields

        private DriverInputParams _componentParams;

        #endregion Fields

        #region Constructors

        public DriverInputViewModel(DriverInputParams componentParams)
        {
            _componentParams = componentParams;
            PageTitle = "Driver Input Properties";
            LoadParams();
        }

        #endregion Constructors

        private Color _bgColor = Color.Transparent;
        public Color BackgroundColor
        {
            get => _bgColor;
            set => SetProperty(ref _bgColor, value);
        }

        private Color _borderColor = Color.Transparent;
        public Color BorderColor
        {
            get => _borderColor;
            set => SetProperty(ref _borderColor, value);
        }

        private int _borderWidth;
        public int BorderWidth
        {
            get => _borderWidth;
            set => SetProperty(ref _borderWidth, value);
        }


        #region Methods

        public override void LoadParams()
        {
            BackgroundColor = ToColor(_componentParams.BackgroundColor) ?? Color.Transparent;
            // A missing border colour loads as #333333 rather than the transparent field default,
            // and a missing background loads as transparent.
            BorderColor = ToColor(_componentParams.BorderColor) ?? Color.FromHex("#333333");
            BorderWidth = _componentParams.BorderWidth;

        }

        public override ValidationResult ValidateParams()
        {
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            // A transparent background is stored as null, so the background can be cleared. The
            // border colour is always stored, even when transparent.
            _componentParams.BackgroundColor = BackgroundColor == Color.Transparent ? null : ToSKColorEx(BackgroundColor);
            _componentParams.BorderColor = ToSKColorEx(BorderColor);
            _componentParams.BorderWidth = BorderWidth;
        }

        #endregion Methods
    }
}
