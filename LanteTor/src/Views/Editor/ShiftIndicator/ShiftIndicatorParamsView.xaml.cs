/*
 * Xamarin.Forms editor panel for a shift indicator's settings, bound to a view model built from
 * the component's parameters. Validation and saving go straight to that view model, and the button
 * handlers add lights, delete them after confirmation, and move the selected light up or down.
 */
using System;
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.ViewModels.Editor.ShiftIndicator;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanteTor.Shared;

namespace LanteTor.Views.Editor.ShiftIndicator
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShiftIndicatorParamsView : ContentView, IComponentParamsEditor
    {
        private ShiftIndicatorViewModel _viewModel;

        public ShiftIndicatorParamsView(EditableComponentProperties props)
        {
            // A params object that is not a ShiftIndicatorParams reaches the view model as null.
            _viewModel = new ShiftIndicatorViewModel(props.ComponentParams as ShiftIndicatorParams);
            InitializeComponent();
            BindingContext = _viewModel;
        }

        public ValidationResult ValidateParams()
        {
            return _viewModel.ValidateParams();
        }

        public void SaveParams()
        {
            _viewModel.SaveParams();
        }

        private void AddLight_Clicked(object sender, EventArgs e)
        {
            // The loop keeps the values of the last light, so a new light copies it (last offset
            // 1000 gives 1000). With no lights it gets 0 and teal.
            int rpmOffset = 0;
            var color = (SKColorEx)SkiaSharp.SKColors.Teal;

            foreach (var light in _viewModel.Lights)
            {
                rpmOffset = light.RPMOffset;
                color = light.AsLightSkColorEx;
            }

            // Switched only while adding, so the list scrolls to the appended light, then
            // restored.
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepLastItemInView;
            var newLight = new ShiftIndicatorLightViewModel(new ShiftIndicatorLightParams { RPMOffset = rpmOffset, Color = color });
            _viewModel.AddLight(newLight);
            // Selecting the new light lets the move buttons act on it at once.
            _viewModel.SelectedLight = newLight;
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
        }

        private async void DeleteLight_Clicked(object sender, EventArgs e)
        {
            var btn = sender as Button;
            // Each delete button's binding context is the light of its own row.
            var lightStateViewModel = btn.BindingContext as ShiftIndicatorLightViewModel;

            // Cancel leaves the list unchanged.
            if (!await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header,
                        Shared.Strings.Editor_Description_DeleteEntry, Shared.Strings.Message_Button_Ok, Shared.Strings.Message_Button_Cancel))
                return;

            _viewModel.RemoveLight(lightStateViewModel);
        }

        private void MoveUp_Clicked(object sender, EventArgs e)
        {
            // Moving needs a selection; without one the click does nothing.
            if (_viewModel.SelectedLight == null)
                return;

            _viewModel.MoveSelectedUp();
        }

        private void MoveDown_Clicked(object sender, EventArgs e)
        {
            if (_viewModel.SelectedLight == null)
                return;

            _viewModel.MoveSelectedDown();
        }

    }
}
