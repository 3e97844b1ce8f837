namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

    public enum UOM_Method_Pressure
        {
        /// Pounds per square inch
        PSI     = 0,
        /// Atmospheric pressure
        /// 1 bar = 14.5038 pound-force per square inch
        Bar     = 1,
        /// <summary>
        /// Names the dashboards use for the same units.
        /// </summary>
        Imperial    = PSI,
        Metric_Bar  = Bar,
        /// Tyre pressures in bar
        Standard    = Bar,
        }

    //-------------------------------------------------------------------------------

    }
