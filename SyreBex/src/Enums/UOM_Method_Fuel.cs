namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

    public enum UOM_Method_Fuel
        {
        /// <summary>
        /// Litre is 0, so metric is the default when no value is set.
        /// </summary>
        Litre       = 0,
        USGallon    = 1,
        /// <summary>
        /// Names the dashboards use: gallons, and fuel counted in grams or millilitres.
        /// </summary>
        Imperial    = USGallon,
        GramsOrMl   = 2,
        }

    //-------------------------------------------------------------------------------

    }
