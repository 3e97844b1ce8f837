/*
 * Chooses the first real page when it appears: it replaces the application's main page with the
 * splash video page, or with the login page when the constructor was told to skip the intro.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartupPage : ContentPage
    {
        private bool _bSkipIntroVideo;

        public StartupPage(bool bSkipIntroVideo)
        {
            _bSkipIntroVideo = bSkipIntroVideo;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!_bSkipIntroVideo)
            {
                Application.Current.MainPage = new SplashScreenPage();
            }
            else
            {
                Application.Current.MainPage = new Views.LoginPage();
            }
        }
    }
}
