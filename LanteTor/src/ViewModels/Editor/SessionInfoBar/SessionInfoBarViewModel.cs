/*
 * Gives the session info bar editor page its title and holds no other state.
 */
using LanteTor.Shared.ViewModels;

namespace LanteTor.ViewModels.Editor.SessionInfoBar
{
    public class SessionInfoBarViewModel : BaseViewModel
    {
        public SessionInfoBarViewModel() : base()
        {
            PageTitle = "Session Info Bar";
        }
    }
}
