using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanteTor.Services;
using LanteTor.ViewModels.Editor.BrakeTemp;
using LanteTor.Models;
using TelemetryRendering.Layouts.ComponentParams;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components;

namespace LanteTor.Views.Editor.BrakeTemp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrakeTempParamsView : ContentView, IComponentParamsEditor
    {
        BrakeTempViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrakeTempParamsView"/> class.
        /// </summary>
        /// <param name="props">Component properties.</param>
        public BrakeTempParamsView(EditableComponentProperties props)
        {
            // The as cast passes null to the view model when the params are not BrakeTempParams.
            _viewModel = new BrakeTempViewModel(props.ComponentParams as BrakeTempParams);

            InitializeComponent();

            // The context is set after InitializeComponent, so the compiled bindings attach to
            // this view model.
            BindingContext = _viewModel;
        }

        /// <summary>
        /// Validates the params.
        /// </summary>
        /// <returns>The params.</returns>
        public ValidationResult ValidateParams()
        {
            return _viewModel.ValidateParams();
        }

        /// <summary>
        /// Saves the params.
        /// </summary>
        public void SaveParams()
        {
            _viewModel.SaveParams();
        }

        /// <summary>
        /// Click Event for color range add button
        /// </summary>
        private void AddColorRange_Clicked(object sender, EventArgs e)
        {
            // Get highest brake temp color range
            var colorMaxTemp = 0;
            var colorMaxRange = Color.Teal;
            foreach (var range in _viewModel.ColorRanges)
            {
                // Strict > keeps the first of tied maxima. With no ranges, or all at 0 or below,
                // the new range starts at 50 in Teal; with 300 and 450, it becomes 500 in the 450
                // range's color.
                if (range.BrakeTemp > colorMaxTemp)
                {
                    colorMaxTemp = range.BrakeTemp;
                    colorMaxRange = range.BrakeColor;
                }
            }

            // Keep the last item in view while adding
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepLastItemInView;

            // Create the new color range
            var newRange = new BrakeTempColorRangeViewModel(colorMaxTemp + 50, colorMaxRange);
            _viewModel.AddColorRange(newRange);
            // Selecting the new range highlights it while the KeepLastItemInView mode set above is
            // still in effect.
            _viewModel.SelectedColorRange = newRange;

            // Restore scroll mode
            listColorRanges.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
        }

        /// <summary>
        /// Click Event for color range delete button
        /// </summary>
        private async void DeleteColorRange_Clicked(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            // The sender is the delete button in the row template, so its inherited BindingContext
            // is that row's range.
            var colorToDelete = (BrakeTempColorRangeViewModel)btn.BindingContext;

            // Confirm delete action
            bool okCancel = await PopupManager.ShowAlert(this,
                                                  TelemetryRendering.Strings.Editor_Prompt_Delete_Header,
                                                  LanteTor.Shared.Strings.Editor_Description_DeleteEntry,
                                                  LanteTor.Shared.Strings.Message_Button_Ok,
                                                  LanteTor.Shared.Strings.Message_Button_Cancel);
            // A false result means Cancel was chosen, so the range stays.
            if (!okCancel)
                return;

            // Delete the color range
            _viewModel.RemoveColorRange(colorToDelete);
        }
    }
}
