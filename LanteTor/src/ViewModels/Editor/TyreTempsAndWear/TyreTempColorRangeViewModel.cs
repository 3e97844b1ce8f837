/*
 * Holds one colour band for tyre temperature. The key is kept in Celsius for saving, while
 * TyreTemp exposes it as a whole number in the account's unit, falling back to the enum default
 * when no account or settings exist. The constructor sets TyreTemp, and each set converts the
 * display value back to Celsius.
 */
using SyreBex.Enums;
using LanteTor.Shared.ViewModels;
using TelemetryEngine.Extensions;
using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.TyreTempsAndWear
{
    public class TyreTempColorRangeViewModel : BaseViewModel
    {
        decimal _tyreTempC;
        int _tyreTemp;
        UOM_Method_Temperature _tempUOM;

        Color _tyreColor = Color.Coral;
       
        public TyreTempColorRangeViewModel(decimal tyreTempC, Color tyreColor)
        {
            _tempUOM = (App.Account?.Settings?.UOM_Temperature).GetValueOrDefault();

            PageTitle = "TyreTemp Color Range Properties";

            _tyreTempC = tyreTempC;
            TyreColor = tyreColor;

            if (_tempUOM == UOM_Method_Temperature.Fahrenheit)
                TyreTemp = (int)_tyreTempC.ToDegF();
            else
                TyreTemp = (int)_tyreTempC;
        }

        public decimal TyreTempC => _tyreTempC;
        public int TyreTemp
        {
            get => _tyreTemp;
            set
            {
                SetProperty(ref _tyreTemp, value);
                // Because the constructor goes through this setter, any fractional part of the
                // incoming key is dropped at construction. With Fahrenheit, only the whole-degree
                // Fahrenheit value converts back to Celsius.
                _tyreTempC = (_tempUOM == UOM_Method_Temperature.Fahrenheit ? ((decimal)value).FromDegF() : (decimal)value);
            }
        }

        public string TempUOM => _tempUOM == UOM_Method_Temperature.Fahrenheit ? "°F" : "°C";
        public Color TyreColor { get => _tyreColor; set => SetProperty(ref _tyreColor, value); }
    }
}
