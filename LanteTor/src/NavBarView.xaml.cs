/*
 * Provides a navigation bar control whose four buttons move to the home, launch, analysis and
 * account pages through AppNav, each skipping navigation when the current main page already has
 * the target's class name. Four bindable colors, all defaulting to light gray, let a host tint
 * each button, and the view binds to itself so its XAML can read them. The launch button and its
 * color also depend on App.IsAppLicensed.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavBarView : ContentView
    {
        #region Bindable Properties
        public static readonly BindableProperty HomeColorProperty =
            BindableProperty.Create(nameof(HomeColor), typeof(Color), typeof(NavBarView), Color.LightGray,
                BindingMode.OneWay);

        public Color HomeColor
        {
            get { return (Color) GetValue(HomeColorProperty); }
            set { SetValue(HomeColorProperty, value); }
        }

        public static readonly BindableProperty LaunchColorProperty =
            BindableProperty.Create(nameof(LaunchColor), typeof(Color), typeof(NavBarView), Color.LightGray,
                BindingMode.OneWay);

        public Color LaunchColor
        {
            // While App.IsAppLicensed is false the getter ignores the stored value and returns a
            // fixed dark gray, so a launch color set by the host only appears once the app is
            // licensed.
            get
            {
                if (!App.IsAppLicensed)
                    return Color.FromHex("#666666");
                else
                    return (Color) GetValue(LaunchColorProperty);
            }
            set { SetValue(LaunchColorProperty, value); }
        }

        public static readonly BindableProperty AnalysisColorProperty =
            BindableProperty.Create(nameof(AnalysisColor), typeof(Color), typeof(NavBarView), Color.LightGray,
                BindingMode.OneWay);

        public Color AnalysisColor
        {
            get { return (Color) GetValue(AnalysisColorProperty); }
            set { SetValue(AnalysisColorProperty, value); }
        }

        public static readonly BindableProperty AccountColorProperty =
            BindableProperty.Create(nameof(AccountColor), typeof(Color), typeof(NavBarView), Color.LightGray,
                BindingMode.OneWay);

        public Color AccountColor
        {
            get { return (Color) GetValue(AccountColorProperty); }
            set { SetValue(AccountColorProperty, value); }
        }

        #endregion

        #region private fields

        private Color _selectedColor = Color.LightSalmon;
        private Color _defaultColor = Color.White;

        #endregion


        #region constructor

        public NavBarView()
        {
            InitializeComponent();
            // With the view as its own binding context, bindings in the XAML resolve against
            // HomeColor, LaunchColor and the other properties here.
            BindingContext = this;
        }

        #endregion

        #region public methods

        public void Refresh()
        {
            // Raises PropertyChanged under the name Refresh rather than any color property's name,
            // so only handlers that watch that name or react to every change will see it.
            OnPropertyChanged("Refresh");
        }

        #endregion

        #region button event handlers

        /// <summary>
        /// The handler is async void because it is an event handler, so exceptions from the awaited
        /// navigation are not returned to the button that raised the event.
        /// </summary>
        private async void btnHome_Clicked(object sender, EventArgs e)
        {
            // Compares only the short class name of the current main page, so tapping the button
            // for the page already shown does nothing.
            if (Application.Current.MainPage.GetType().Name == "MainPage") return;
            await AppNav.Home();
        }

        private async void btnLaunch_Clicked(object sender, EventArgs e)
        {
            // Unlicensed taps are dropped before any page check, matching the gray LaunchColor
            // shown in that state.
            if (!App.IsAppLicensed) return;

            if (Application.Current.MainPage.GetType().Name == "LaunchPage") return;
            await AppNav.GoToAsync_LaunchPage();
        }

        private async void btnAnalyse_Clicked(object sender, EventArgs e)
        {
            if (Application.Current.MainPage.GetType().Name == "AnalysePage") return;
            await AppNav.Analyse();

        }

        private async void btnAccount_Clicked(object sender, EventArgs e)
        {
            if (Application.Current.MainPage.GetType().Name == "AccountPage") return;
            await AppNav.GoToAsync_AccountPage();
        }
        #endregion
    }
}
