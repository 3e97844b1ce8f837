/*
 * Holds one colour band for tyre surface temperature, keyed by a threshold that is stored in
 * Celsius but shown and edited in the account's temperature unit. The constructor converts the
 * Celsius key to the display unit and truncates it to a whole number. Every set of TyreSurfaceTemp
 * converts back, so TyreSurfaceTempC is the value that gets saved. Without an account or settings,
 * the enum's default unit is used.
 */
using SyreBex.Enums;
using LanteTor.Shared.ViewModels;
using TelemetryEngine.Extensions;
using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.TyreTempsAndWear
{
    public class TyreSurfaceTempColorRangeViewModel : BaseViewModel
    {
        decimal _tyreSurfaceTempC;
        int _tyreSurfaceTemp;
        UOM_Method_Temperature _tempUOM;

        Color _tyreColor = Color.Coral;

        public TyreSurfaceTempColorRangeViewModel(decimal tyreSurfaceTempC, Color tyreColor)
        {
            _tempUOM = (App.Account?.Settings?.UOM_Temperature).GetValueOrDefault();

            PageTitle = "TyreSurfaceTemp Color Range Properties";

            _tyreSurfaceTempC = tyreSurfaceTempC;
            TyreColor = tyreColor;

            if (_tempUOM == UOM_Method_Temperature.Fahrenheit)
                TyreSurfaceTemp = (int)_tyreSurfaceTempC.ToDegF();
            else
                TyreSurfaceTemp = (int)_tyreSurfaceTempC;
        }

        public decimal TyreSurfaceTempC => _tyreSurfaceTempC;
        public int TyreSurfaceTemp
        {
            get => _tyreSurfaceTemp;
            set
            {
                SetProperty(ref _tyreSurfaceTemp, value);
                // The constructor's own assignment runs this setter, so the Celsius key is always
                // rebuilt from the truncated display value. In Celsius mode, a key of 37.5 becomes
                // 37 as soon as the view model is built. The recomputation runs even when
                // SetProperty sees no change.
                _tyreSurfaceTempC = (_tempUOM == UOM_Method_Temperature.Fahrenheit ? ((decimal)value).FromDegF() : (decimal)value);
            }
        }

        public string TempUOM => _tempUOM == UOM_Method_Temperature.Fahrenheit ? "°F" : "°C";
        public Color TyreColor { get => _tyreColor; set => SetProperty(ref _tyreColor, value); }
    }
}
