/*
 * Backs a color picker page that holds a working SKColor and exposes its channels, hex text and
 * preview color for binding. The constructor maps the incoming Xamarin color to SkiaSharp,
 * treating a null result as transparent, and seeds PaletteColor with the same value. Load,
 * validate and save do nothing here, so callers have to read PickerColor themselves.
 */
using LanteTor.Models;
using SkiaSharp;

using TelemetryRendering.Layouts;

using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.Common
{
    public class ColorPickerViewModel : ComponentBaseViewModel
    {
        #region Properties / Fields

        /// <summary>
        /// Backing field of PickerColor; Red, Green, Blue, Alpha, ColorHex and PreviewColor all
        /// read it directly.
        /// </summary>
        private SKColor _selectedColor;
        private SKColor _paletteColor;

        private bool _bAdvancedMode;

        public bool AllowNone { get; }
        public bool AllowAlpha { get; }

        #endregion

        #region Constructors

        public ColorPickerViewModel(Color color, bool bAllowNone, bool bAllowAlpha)
        {
            PageTitle = "Color Picker";

            AllowNone = bAllowNone;
            AllowAlpha = bAllowAlpha;

            // Transparent becomes null in ToSKColorEx, so a null result is taken as a
            // transparent SKColor (none).
            this.PickerColor = ToSKColorEx(color) is SKColorEx skColor ? (SKColor)skColor : SKColors.Transparent;
            // PaletteColor starts equal to the picker color but has its own setter that notifies
            // nothing else, so it can differ from PickerColor afterwards.
            this.PaletteColor = this.PickerColor;

            LoadParams();
        }

        #endregion

        public bool IsAdvancedMode
        {
            get => _bAdvancedMode;
            set
            {
                SetProperty(ref _bAdvancedMode, value);
                OnPropertyChanged(nameof(IsSimpleMode)); //reverse lookup property
            }
        }
        public bool IsSimpleMode => !IsAdvancedMode;

        public SKColor PickerColor
        {
            get => _selectedColor;
            set
            {
                // Every derived property reads _selectedColor, so each needs its own change notice
                // here or bound channel values and the preview would show stale values.
                SetProperty(ref _selectedColor, value);
                OnPropertyChanged(nameof(Red));
                OnPropertyChanged(nameof(Green));
                OnPropertyChanged(nameof(Blue));
                OnPropertyChanged(nameof(Alpha));
                OnPropertyChanged(nameof(ColorHex));
                OnPropertyChanged(nameof(PreviewColor));
            }
        }
        public SKColor PaletteColor
        {
            get => _paletteColor;
            set => SetProperty(ref _paletteColor, value);
        }

        public byte Red => _selectedColor.Red;
        public byte Green => _selectedColor.Green;
        public byte Blue => _selectedColor.Blue;
        public byte Alpha => _selectedColor.Alpha;

        public string ColorHex => _selectedColor.ToString();

        //we want to preview none as WHITE
        public Color PreviewColor => ToColor((SKColorEx)_selectedColor) ?? Color.White;

        public override void LoadParams()
        {
            //nothing to do
        }

        public override ValidationResult ValidateParams()
        {
            //no validation here
            return base.ValidateParams();
        }

        public override void SaveParams()
        {
            //do it in the parent
        }
    }
}
