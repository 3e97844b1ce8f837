/*
 * Shows a modal popup with a header, body text, an optional OK button, a cancel button and an
 * optional "don't show again" row. Result is true after OK and false after cancel or back.
 * Completed becomes true once the popup is popped or disappears, so a caller can wait on Completed
 * and then read Result.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RGPopupPage : PopupPage
    {
        public bool bDontShowAgain { get; set; }
        public bool Result { get; set; }
        public bool Completed { get; private set; }
        public RGPopupPage() : this("", "",null, true, 0, Color.SteelBlue)
        {
        }
        /// <summary>
        /// The single button text goes to the cancel button while OK stays hidden, so this is a
        /// one-button notice that always ends with Result false.
        /// </summary>
        public RGPopupPage(string header, string message, string buttonText, bool bHasDontShowOption, int width, Color btnColor) : this(header, message, null, buttonText, bHasDontShowOption, width, btnColor)
        {
        }
        public RGPopupPage(string header, string message,string buttonOkText, string buttonCancelText, bool bHasDontShowOption, int width, Color btnColor)
        {
            InitializeComponent();
            // Bindings in the page's markup resolve against this page's own properties.
            this.BindingContext = this;
            // A width of zero or less keeps the layout's default width.
            if (width > 0)
            {
                layoutPopup.WidthRequest = width;
            }
            lblHeader.Text = header ?? "";
            lblBody.Text = message ?? "";
            if (!string.IsNullOrEmpty(buttonOkText))
                btnOk.Text = buttonOkText;
            if (!string.IsNullOrEmpty(buttonCancelText))
                btnCancel.Text = buttonCancelText;
            btnOk.IsVisible = !string.IsNullOrEmpty(buttonOkText);
            btnOk.BackgroundColor = btnColor;
            btnCancel.BackgroundColor = btnColor;
            gridDontShowAgain.IsVisible = bHasDontShowOption;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The Width > 0 check skips buttons that have not been measured yet.
            if (btnOk.Width > 0 && btnOk.Width < btnOk.MinimumWidthRequest)
            {
                btnOk.WidthRequest = btnOk.MinimumWidthRequest;
            }
            if (btnCancel.Width > 0 && btnCancel.Width < btnCancel.MinimumWidthRequest)
            {
                btnCancel.WidthRequest = btnCancel.MinimumWidthRequest;
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Completed = true;
        }
        protected override bool OnBackButtonPressed()
        {
            // Back is treated as cancel, and returning true stops the platform's default back
            // handling.
            btnCancel_Clicked(this, EventArgs.Empty);
            return true;
        }

        async private void btnCancel_Clicked(object sender, EventArgs e)
        {
            Result = false;
            // Completed is set only after the pop finishes.
            await PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        async private void btnOk_Clicked(object sender, EventArgs e)
        {
            Result = true;
            await PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }
    }
}
