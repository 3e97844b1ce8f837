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
        }
    //-------------------------------------------------------------------------------

    }
