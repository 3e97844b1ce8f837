namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

    public enum UOM_Method_Temperature
        {
        /// <summary>
        /// Celsius is 0, so it is the default when no value is set.
        /// </summary>
        Celcius     = 0,
        Farenheit   = 1,
        /// <summary>
        /// Names the dashboards use for the same units.
        /// </summary>
        Metric_C    = Celcius,
        Celsius     = Celcius,
        Imperial    = Farenheit,
        Fahrenheit  = Farenheit,
        /// Tyre temperatures in degrees Fahrenheit
        Standard    = Farenheit,
        }
    //-------------------------------------------------------------------------------

    }
