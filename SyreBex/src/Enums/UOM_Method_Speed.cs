namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

    public enum UOM_Method_Speed
        {
        /// KM per hour
        KPH     = 0,
        /// Miles per hour
        MPH     = 1,
        /// <summary>
        /// Names the dashboards use for the same units.
        /// </summary>
        Kmh         = KPH,
        Imperial    = MPH,
        }

    //-------------------------------------------------------------------------------

    }
