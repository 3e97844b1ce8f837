using System;
using Rg.Plugins.Popup.Extensions;
using LanteTor.Models.Editor;
using LanteTor.ViewModels.Editor;
using LanteTor.ViewModels.Editor.Common;
using LanteTor.ViewModels.Editor.Text;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components;
using TelemetryRendering.Functions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.Text
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextParamsView : ContentView, IComponentParamsEditor
    {

        #region " ALERTS "


        //ALERT TEXT COLOR
        /// <summary>
        /// Handles the Clicked event of the AlertTextColorButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void AlertTextColorButton_Clicked(object sender, EventArgs e)
        {
            // A click is ignored unless the sender is a Button bound to a TextValueAlertViewModel,
            // so the picker only opens with an alert to edit. As async void, any exception from
            // ShowPage is not caught here and reaches the UI thread's context.
            if ((sender is Button selectedBtn) && (selectedBtn.BindingContext is TextValueAlertViewModel textValueAlert))
                await ColorSettingsView.ShowPage(selectedBtn, textValueAlert, "TextColor");

        }



        //Alert Background

        /// <summary>
        /// Handles the Clicked event of the AlertBackgroundColorButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void AlertBackgroundColorButton_Clicked(object sender, EventArgs e)
        {
            // Same guard as the text colour handler; only the string passed to ShowPage differs,
            // here for the background colour.
            if ((sender is Button selectedBtn) && (selectedBtn.BindingContext is TextValueAlertViewModel textValueAlert))
                await ColorSettingsView.ShowPage(selectedBtn, textValueAlert, "BackgroundColor");

        }



        //ALERT WARNING


        /// <summary>
        /// Handles the Clicked event of the AlertWarningColorButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private async void AlertWarningColorButton_Clicked(object sender, EventArgs e)
        {
            // Same guard again, with the warning colour string.
            if ((sender is Button selectedBtn) && (selectedBtn.BindingContext is TextValueAlertViewModel textValueAlert))
                await ColorSettingsView.ShowPage(selectedBtn, textValueAlert, "WarningColor");


        }

        #endregion

    }
}
