// Stand-in for Rg.Plugins.Popup's PopupPage (package Rg.Plugins.Popup, not served here), written
// from LanteTor's use: a ContentPage shown above the current page through PopupNavigation, with the
// three bindable settings the XAML and code set. The host reads them when it shows the popup and
// when the user taps its background.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// Whether a tap on the background around the popup closes it (default true).
        /// </summary>
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>
        /// Whether taps on the background pass through to the page below (default false).
        /// </summary>
        public static readonly BindableProperty BackgroundInputTransparentProperty =
            BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);

        /// <summary>
        /// Whether the popup moves up by the keyboard's height while a keyboard shows (default true).
        /// </summary>
        public static readonly BindableProperty HasKeyboardOffsetProperty =
            BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);

        /// <summary>
        /// Whether a tap on the background around the popup closes it.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }

        /// <summary>
        /// Whether taps on the background pass through to the page below.
        /// </summary>
        public bool BackgroundInputTransparent
        {
            get { return (bool)GetValue(BackgroundInputTransparentProperty); }
            set { SetValue(BackgroundInputTransparentProperty, value); }
        }

        /// <summary>
        /// Whether the popup moves up by the keyboard's height while a keyboard shows.
        /// </summary>
        public bool HasKeyboardOffset
        {
            get { return (bool)GetValue(HasKeyboardOffsetProperty); }
            set { SetValue(HasKeyboardOffsetProperty, value); }
        }
    }
}
