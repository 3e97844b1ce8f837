/*
 * Edits one brake temperature threshold and its color, keeping the temperature in Celsius while
 * showing it as a whole number in the account's temperature unit. The constructor reads the unit
 * once, and the BrakeTemp setter converts every edit back to Celsius, so _brakeTempC follows the
 * last value shown or entered.
 */
using System;

using Xamarin.Forms;

namespace LanteTor.ViewModels.Editor.BrakeTemp
{
    public class BrakeTempColorRangeViewModel : LanteTor.Shared.ViewModels.BaseViewModel
    {
        #region Properties / Fields

        decimal _brakeTempC; //this is ALWAYS C. We convert when showing to the user
        int _brakeTemp;

        SyreBex.Enums.UOM_Method_Temperature _tempUOM;

        private Color _brakeColor = Color.Coral;

        #endregion

        public BrakeTempColorRangeViewModel(decimal brakeTempC, Color brakeColor)
        {
            // Without an account or settings, the enum's default value is used as the unit;
            // display and conversion only branch on Fahrenheit, so any other unit is treated as
            // Celsius.
            _tempUOM = App.Account?.Settings?.UOM_Temperature ?? default(SyreBex.Enums.UOM_Method_Temperature);

            PageTitle = "BrakeTemp Color Range Properties";

            //store
            _brakeTempC = brakeTempC;
            BrakeColor = brakeColor;

            //convert for actual display
            if (_tempUOM == SyreBex.Enums.UOM_Method_Temperature.Fahrenheit)
                this.BrakeTemp = (int)TelemetryEngine.Extensions.ValueExtensions.ToDegF(_brakeTempC, 0);
            else
                this.BrakeTemp = (int)_brakeTempC;
        }


        #region Properties

        public decimal BrakeTempC => _brakeTempC;

        public int BrakeTemp
        {
            get => _brakeTemp;
            set
            {
                SetProperty(ref _brakeTemp, value);

                //now convert to C
                _brakeTempC = (_tempUOM == SyreBex.Enums.UOM_Method_Temperature.Fahrenheit ? TelemetryEngine.Extensions.ValueExtensions.FromDegF(value, 0) : value);
            }
        }
        public string TempUOM
        {
            get
            {
                if (_tempUOM == SyreBex.Enums.UOM_Method_Temperature.Fahrenheit)
                    return "°F";
                else
                    return "°C";
            }
        }

        public Color BrakeColor
        {
            get => _brakeColor;
            set => SetProperty(ref _brakeColor, value);
        }

        #endregion
    }
}
