/*
 * Lists the shift alert choices; the values are implicit, so None is 0 and the default.
 */
namespace LanteTor.Shared.Enums
{
    public enum ShiftAlertOptions
    {
        None,
        All,
        BeepOnly,
        BackgroundOnly,
    }
}
