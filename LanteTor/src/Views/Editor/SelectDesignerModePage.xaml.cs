using LanteTor.Services;
using LanteTor.Shared;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;


namespace LanteTor.Views.Editor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDesignerModePage : ContentPage
    {
        public SelectDesignerModePage()
        {
            InitializeComponent();

            // Allow binding property path to work
            this.BindingContext = this;

        }
        /// <summary>
        /// Returning true consumes the hardware back press, so only the on-screen back button
        /// leaves this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // This method overrides the Android back button behavior
            // on this page

            // Do nothing - this will disable the normal back button behavior

            return true;
        }

        /// <summary>
        /// Async void is needed for the event handler signature; an exception thrown by AppNav.Back
        /// is not caught here.
        /// </summary>
        private async void btnBack_Clicked(object sender, EventArgs e)
        {

            await AppNav.Back();
        }

        private async void btnEditPages_Clicked(object sender, EventArgs e)
        {
            // Phones and watches get a warning first, but it only informs: once the alert is
            // dismissed, navigation to the page editor goes ahead regardless.
            if (DeviceInfo.Idiom == DeviceIdiom.Watch || DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                await PopupManager.ShowAlert(this, Strings.Editor_Title_PageEditorPhoneWarning, Strings.Editor_Description_PageEditorPhoneWarning, Strings.Message_Button_Ok);
            }

            // Go to the design page manager
            await AppNav.GoToAsync_DashboardPageSelectionPage();
        }
        private async void btnEditDashboards_Clicked(object sender, EventArgs e)
        {
            // Go to the dashboard manager showing the list of dashboards
            await AppNav.GoToAsync_DashboardSelectionPage();
        }
    }
}
