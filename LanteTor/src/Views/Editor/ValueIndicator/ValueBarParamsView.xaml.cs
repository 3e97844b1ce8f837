/*
 * A Xamarin.Forms editor panel for the parameters of a value bar component, which hands all edited
 * state to a ValueBarViewModel set as its binding context. Validation and saving pass straight
 * through to that view model. The rest of the code handles button clicks. One group edits an
 * ordered list of alerts: add, delete after confirmation, and move the selected alert up or down.
 * The other group picks one of nine text alignments.
 */
using System;
using System.Linq;

using LanteTor.Models;
using LanteTor.Services;
using LanteTor.ViewModels.Editor.Text;
using LanteTor.ViewModels.Editor.ValueIndicator;
using LanteTor.Views.Editor.Common;

using SkiaSharp;

using TelemetryInterfaces;

using TelemetryRendering;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

using Xamarin.Essentials;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.ValueIndicator {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValueBarParamsView : ContentView, IComponentParamsEditor {
        /// <summary>
        /// The `as` cast yields null when ComponentParams is some other type, and that null goes to
        /// the view model unchanged. InitializeComponent runs before BindingContext is set, so the
        /// XAML controls exist when the bindings attach.
        /// </summary>
        public ValueBarParamsView(EditableComponentProperties props) {
            _viewModel = new ValueBarViewModel(props.ComponentParams as ValueBarParams);

            InitializeComponent();
            BindingContext = _viewModel;
        }

        ValueBarViewModel _viewModel;

        /// <summary>
        /// Holds no logic of its own, because the view model owns every edited value.
        /// </summary>
        public ValidationResult ValidateParams() {
            return _viewModel.ValidateParams();
        }

        public void SaveParams() {
            _viewModel.SaveParams();
        }

        void AddAlert_Clicked(object sender, EventArgs e) {
            // A new alert is seeded from the last alert in the list. With an empty list, prevAlert
            // is null, so the new alert gets transparent colors, the default comparer and a value
            // of 0.
            var prevAlert = _viewModel.Alerts.LastOrDefault();

            // Lock scroll to prevent auto scroll after adding item
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepLastItemInView;

            // Forms colors become SkiaSharp colors through a hex-string round trip, because the
            // alert params store SKColorEx.
            var prevBgColor = prevAlert?.BackgroundColor ?? Color.Transparent;
            var prevTextColor = prevAlert?.TextColor ?? Color.Transparent;
            var newAlert = new TextValueAlertViewModel(new TextValueAlertParams() {
                BackgroundColor = (SKColorEx)SKColor.Parse(prevBgColor.ToHex()),
                TextColor = (SKColorEx)SKColor.Parse(prevTextColor.ToHex()),
                CompareMethod = prevAlert?.SelectedAlertComparer?.EnumValue ?? default(TelemetryValueAlertComparer),
                Value = prevAlert?.Value ?? decimal.Zero
            });
            _viewModel.AddAlert(newAlert);
            // The new alert is selected so that the move buttons act on it straight away.
            _viewModel.SelectedAlert = newAlert;

            // Restore default scroll behavior after binding update
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
        }

        async void DeleteAlert_Clicked(object sender, EventArgs e) {
            // The row's BindingContext identifies which alert to delete. The casts throw if the
            // sender is not a Button bound to a TextValueAlertViewModel.
            Button btn = (Button)sender;
            TextValueAlertViewModel alertItem = (TextValueAlertViewModel)btn.BindingContext;

            // If the user cancels the prompt, the list is left untouched.
            bool confirmed = await PopupManager.ShowAlert(this,
                                                          Strings.Editor_Prompt_Delete_Header,
                                                          Shared.Strings.Editor_Description_DeleteEntry,
                                                          Shared.Strings.Message_Button_Ok,
                                                          Shared.Strings.Message_Button_Cancel);
            if (!confirmed) {
                return;
            }

            _viewModel.RemoveAlert(alertItem);
        }

        void MoveUp_Clicked(object sender, EventArgs e) {
            // Without a selected alert there is nothing to move, so the click is ignored.
            if (_viewModel.SelectedAlert == null) {
                return;
            }

            _viewModel.MoveSelectedUp();
        }

        void MoveDown_Clicked(object sender, EventArgs e) {
            // Same guard as MoveUp_Clicked, for the opposite direction.
            if (_viewModel.SelectedAlert == null) {
                return;
            }

            _viewModel.MoveSelectedDown();
        }

        /// <summary>
        /// Each alignment handler sets exactly one AlignmentMethods value and changes nothing else.
        /// </summary>
        void TextAlignmentOuterTop_Clicked(object sender, EventArgs e) {
            _viewModel.TextAlignment = AlignmentMethods.OuterTop;
        }

        void TextAlignmentTop_Clicked(object sender, EventArgs e) {
            _viewModel.TextAlignment = AlignmentMethods.Top;
        }

        void TextAlignmentOuterLeft_Clicked(object sender, EventArgs e) {
            _viewModel.TextAlignment = AlignmentMethods.OuterLeft;
        }

        void TextAlignmentLeft_Clicked(object sender, EventArgs e) {
            _viewModel.TextAlignment = AlignmentMethods.Left;
        }

        void TextAlignmentCenter_Clicked(object sender, EventArgs e) {
            _viewModel.TextAlignment = AlignmentMethods.Center;
        }

        void TextAlignmentRight_Clicked(object sender, EventArgs e) {
            _viewModel.TextAlignment = AlignmentMethods.Right;
        }

        void TextAlignmentOuterRight_Clicked(object sender, EventArgs e) {
            _viewModel.TextAlignment = AlignmentMethods.OuterRight;
        }

        void TextAlignmentBottom_Clicked(object sender, EventArgs e) {
            _viewModel.TextAlignment = AlignmentMethods.Bottom;
        }

        void TextAlignmentOuterBottom_Clicked(object sender, EventArgs e) {
            _viewModel.TextAlignment = AlignmentMethods.OuterBottom;
        }
    }
}
