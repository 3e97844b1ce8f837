using LanteTor.Services;
using LanteTor.ViewModels.Editor.Common;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor
{
    /// <summary>
    /// Custom color picker popup with two modes:
    ///   - Advanced mode: picker canvas, palette canvas, hex, RGB and alpha inputs
    ///   - Simple mode: preset canvas with preview
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPickerPage : PopUpBase, IPopupPage
    {
        public ColorPickerPage()
        {
            InitializeComponent();

            I18NManager.I18NInstance.RefreshLocalizedTexts(Content as View, (ContentPage)this);
            AppThemeManager.AppThemeInstance.RefreshGlobalTheme(this);

            // Subscribed once here, so confirmation follows each time the page disappears.
            Disappearing += OnDisappearing;
        }

        private void OnDisappearing(object sender, EventArgs e)
        {
            // A binding context that is not a ColorPickerViewModel is skipped and nothing is
            // confirmed.
            if (BindingContext is ColorPickerViewModel vm)
            {
                // Closing the popup confirms the choice: every disappearance runs the confirm
                // command, so there is no path that closes without applying it.
                vm.ConfirmCommand.Execute(null);
            }
        }

        private void OnButtonFocused(object sender, FocusEventArgs e)
        {
        }
    }
}
