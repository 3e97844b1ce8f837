/*
 * Chooses Imperial or Metric units for TIY values; Imperial is 0, the enum's default value.
 */
namespace SyreBex.Enums
    {
    //-------------------------------------------------------------------------------

    public enum UOM_TuneItYourself
        {
        Imperial    = 0,
        Metric      = 1,
        }
    //-------------------------------------------------------------------------------

    }
