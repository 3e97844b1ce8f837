/*
 * Holds the About page's view model, which only sets its title.
 */
namespace LanteTor.ViewModels
{
    public class AboutViewModel : LanteTor.Shared.ViewModels.BaseViewModel
    {
        public AboutViewModel()
        {
            PageTitle = "About";
        }
    }
}
