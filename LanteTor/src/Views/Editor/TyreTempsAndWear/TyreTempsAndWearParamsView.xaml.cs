/*
 * Edits the parameters of a tyre temperature and wear component through a view model built from
 * the component's params, which is also the binding context for the XAML. Validation and saving
 * are passed straight to that view model. Button handlers add a new temperature or
 * surface-temperature colour range above the current highest one, or remove a range once the user
 * confirms.
 */
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.Shared;
using LanteTor.ViewModels.Editor.TyreTempsAndWear;
using LanteTor.Views.Editor.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using TelemetryRendering;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.TyreTempsAndWear
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TyreTempsAndWearParamsView : ContentView, IComponentParamsEditor
    {
        private TyreTempsAndWearViewModel _viewModel;

        public TyreTempsAndWearParamsView(EditableComponentProperties props)
        {
            _viewModel = new TyreTempsAndWearViewModel(props.ComponentParams as TyreTempsAndWearParams);
            
            InitializeComponent();

            // Set after InitializeComponent, so the bindings declared in the XAML resolve against
            // the view model.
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

        private void AddTempColorRange_Clicked(object sender, EventArgs e)
        {
            // Finds the highest existing temperature and its colour. For example, ranges at 60 and
            // 90 give a new range at 190 with the colour of the 90 range. An empty list, or one
            // with no temperature above 0, gives 100 with Teal. With equal maxima, the strict
            // comparison keeps the first one.
            var maxValue = 0m;
            var maxColor = Xamarin.Forms.Color.Teal;
            foreach (var tempColor in _viewModel.TyreTempColorRanges)
            {
                if (tempColor.TyreTempC > maxValue)
                {
                    maxValue = tempColor.TyreTempC;
                    maxColor = tempColor.TyreColor;
                }
            }

            // Switched to KeepLastItemInView only while the range is added and selected, so the
            // list shows its end. It is then restored so later updates don't scroll.
            listTyreTemps.ItemsUpdatingScrollMode = Xamarin.Forms.ItemsUpdatingScrollMode.KeepLastItemInView;
            var tyreTempColor = new TyreTempColorRangeViewModel(maxValue + 100, maxColor);
            _viewModel.AddTempColorRange(tyreTempColor);
            _viewModel.SelectedTyreTempColorRange = tyreTempColor;
            listTyreTemps.ItemsUpdatingScrollMode = Xamarin.Forms.ItemsUpdatingScrollMode.KeepItemsInView;
        }

        private async void DeleteTempColorRange_Clicked(object sender, EventArgs e)
        {
            // The sender is the delete button of a list row, and that row's range is its
            // BindingContext. The casts throw if either type differs.
            var but = (Xamarin.Forms.Button)sender;
            var range = (TyreTempColorRangeViewModel)but.BindingContext;

            // Awaits the confirm popup. Cancel returns before anything is removed.
            var response = await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, Shared.Strings.Editor_Description_DeleteEntry, Shared.Strings.Message_Button_Ok, Shared.Strings.Message_Button_Cancel);
            if (!response)
                return;

            _viewModel.RemoveTempColorRange(range);
        }

        private void AddSurfaceTempColorRange_Clicked(object sender, EventArgs e)
        {
            // Works like the temperature handler, using the surface temperature list and its own
            // CollectionView.
            var maxValue = 0m;
            var maxColor = Xamarin.Forms.Color.Teal;
            foreach (var tempColor in _viewModel.SurfaceTempColorRanges)
            {
                if (tempColor.TyreSurfaceTempC > maxValue)
                {
                    maxValue = tempColor.TyreSurfaceTempC;
                    maxColor = tempColor.TyreColor;
                }
            }
            
            listSurfaceTemps.ItemsUpdatingScrollMode = Xamarin.Forms.ItemsUpdatingScrollMode.KeepLastItemInView;
            var surfaceTyreTempColor = new TyreSurfaceTempColorRangeViewModel(maxValue + 100, maxColor);
            _viewModel.AddSurfaceTempColorRange(surfaceTyreTempColor);
            _viewModel.SelectedTyreSurfaceTempColorRange = surfaceTyreTempColor;
            listSurfaceTemps.ItemsUpdatingScrollMode = Xamarin.Forms.ItemsUpdatingScrollMode.KeepItemsInView;
        }

        private async void DeleteSurfaceTempColorRange_Clicked(object sender, EventArgs e)
        {
            var but = (Xamarin.Forms.Button)sender;
            var range = (TyreSurfaceTempColorRangeViewModel)but.BindingContext;

            var response = await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, Shared.Strings.Editor_Description_DeleteEntry, Shared.Strings.Message_Button_Ok, Shared.Strings.Message_Button_Cancel);
            if (!response)
                return;

            _viewModel.RemoveSurfaceTempColorRange(range);
        }
    }
}
