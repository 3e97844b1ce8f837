/*
 * Edits a text component's parameters by binding a TextViewModel and passing validation and saving
 * on to it. The view model is built before InitializeComponent and set as BindingContext after it,
 * so the XAML bindings resolve against that instance. Button handlers change the view model
 * directly. Alerts are added as copies of the last alert, deleted after a confirmation popup, or
 * moved around the selected alert. The value source is set from three buttons, and bold, italic
 * and shrink-to-fit are flipped.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanteTor.Models;
using System.Linq;
using LanteTor.ViewModels.Editor.Text;
using SkiaSharp;
using LanteTor.Services;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.Components;
using LanteTor.Shared;
using TelemetryRendering;
using TelemetryRendering.Layouts;

namespace LanteTor.Views.Editor.Text
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextParamsView : ContentView, IComponentParamsEditor
    {
        #region Members
        private TextViewModel _viewModel;
        #endregion

        #region Constructors
        public TextParamsView(EditableComponentProperties props)
        {
            // The as cast hands null to TextViewModel when ComponentParams holds some other params
            // type.
            _viewModel = new TextViewModel(props.ComponentParams as TextParams);

            InitializeComponent();

            BindingContext = _viewModel;
        }
        public TextParamsView(TextViewModel viewModel)
        {
            // Binds a new TextViewModel constructed from the given one, not the given instance
            // itself.
            _viewModel = new TextViewModel(viewModel);

            InitializeComponent();

            BindingContext = _viewModel;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The host calls this through IComponentParamsEditor, and the view model decides the
        /// result.
        /// </summary>
        public ValidationResult ValidateParams()
        {
            return _viewModel.ValidateParams();
        }
        public void SaveParams()
        {
            _viewModel.SaveParams();
        }
        #endregion

        #region Event Handlers
        private void AddAlert_Clicked(object sender, EventArgs e)
        {
            // Reduce screen jank when manipulating list layout.
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepLastItemInView;

            // Get last item.
            TextValueAlertViewModel lastAlert = _viewModel.Alerts.LastOrDefault();
            // With no alerts yet, LastOrDefault gives null, so the new alert gets transparent
            // colours, the default comparer and a value of 0. Otherwise it copies the last alert's
            // colours, comparer and value.
            Color lastAlertBackgroundColor = lastAlert?.BackgroundColor ?? Color.Transparent;
            Color lastAlertTextColor = lastAlert?.TextColor ?? Color.Transparent;

            // Create the new alert based on the properties of the last alert.
            TextValueAlertViewModel newAlertViewModel = new TextValueAlertViewModel(
                new TextValueAlertParams
                {
                    BackgroundColor = SKColor.Parse(lastAlertBackgroundColor.ToHex()),
                    TextColor = SKColor.Parse(lastAlertTextColor.ToHex()),
                    CompareMethod = lastAlert?.SelectedAlertComparer?.EnumValue ?? default(TelemetryValueAlertComparer),
                    Value = lastAlert?.Value ?? 0m
                });
            // Selecting the new alert right after adding it lets MoveUp and MoveDown act on it at
            // once.
            _viewModel.AddAlert(newAlertViewModel);
            _viewModel.SelectedAlert = newAlertViewModel;

            // Return the list layout back to normal.
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
        }
        private async void DeleteAlert_Clicked(object sender, EventArgs e)
        {
            // Get the view model from the button's binding context.
            Button button = (Button)sender;
            // Each delete button sits in an alert row, so its BindingContext is taken to be that
            // row's alert view model. The cast throws if it is anything else.
            TextValueAlertViewModel alertViewModel = (TextValueAlertViewModel)button.BindingContext;

            // Confirm the delete with the user.
            bool isOk = await PopupManager.ShowAlert(this,
                                                     TelemetryRendering.Strings.Editor_Prompt_Delete_Header,
                                                     Shared.Strings.Editor_Description_DeleteEntry,
                                                     Shared.Strings.Message_Button_Ok,
                                                     Shared.Strings.Message_Button_Cancel);

            // If the use didn't confirm then exit.
            if (isOk == false)
                return;

            // Only reached when the user confirmed the popup.
            _viewModel.RemoveAlert(alertViewModel);
        }
        private void MoveUp_Clicked(object sender, EventArgs e)
        {
            // The move buttons do nothing while no alert is selected.
            if (_viewModel.SelectedAlert == null)
                return;

            _viewModel.MoveSelectedUp();
        }
        private void MoveDown_Clicked(object sender, EventArgs e)
        {
            if (_viewModel.SelectedAlert == null)
                return;

            _viewModel.MoveSelectedDown();
        }

        private void ValueSourceCurrent_Clicked(object sender, EventArgs e)
        {
            // Each value source button sets one fixed source rather than toggling.
            _viewModel.ValueSource = TelemetryValueSources.CurrentValue;
        }
        private void ValueSourceMinimum_Clicked(object sender, EventArgs e)
        {
            _viewModel.ValueSource = TelemetryValueSources.SessionMinimumValue;
        }
        private void ValueSourceMaximum_Clicked(object sender, EventArgs e)
        {
            _viewModel.ValueSource = TelemetryValueSources.SessionMaximumValue;
        }
        private void Bold_Clicked(object sender, EventArgs e)
        {
            // Each click flips the current flag, so a second click undoes the first.
            _viewModel.IsBold = !_viewModel.IsBold;
        }

        private void Italic_Clicked(object sender, EventArgs e)
        {
            _viewModel.IsItalic = !_viewModel.IsItalic;
        }
        private void ShrinkToFit_Clicked(object sender, EventArgs e)
        {
            _viewModel.ShrinkToFit = !_viewModel.ShrinkToFit;
        }
        #endregion
    }
}
