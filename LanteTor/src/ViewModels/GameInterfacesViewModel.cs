using LanteTor.Shared.ViewModels;

namespace LanteTor.ViewModels
{
    /// <summary>
    /// The game interfaces, marked licensed or not from the signed-in account's licence.
    /// </summary>
    public class GameInterfacesViewModel : GameInterfacesViewModelBase
    {
        public GameInterfacesViewModel(bool bIncludeUnsupported) : base(App.RSDL, bIncludeUnsupported)
        {
        }
    }
}
