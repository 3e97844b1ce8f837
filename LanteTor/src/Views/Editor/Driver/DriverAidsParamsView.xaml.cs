/*
 * Edits driver-aid component parameters: the constructor wraps the component's params in a view
 * model that becomes the binding context, validation and saving are forwarded to it, and the two
 * click handlers reorder the selected aid.
 */
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Driver;
using System;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverAidsParamsView : ContentView, LanteTor.Views.Editor.Common.IComponentParamsEditor
    {
        private DriverAidsViewModel _viewModel;

        public DriverAidsParamsView(EditableComponentProperties props)
        {
            // The as-cast gives null rather than throwing when the params are of another type, so
            // the view model then receives null.
            _viewModel = new DriverAidsViewModel(props.ComponentParams as DriverAidsParams);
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

        private void MoveUp_Clicked(Object sender, EventArgs e)
        {
            // Clicks made while no aid is selected are ignored.
            if (_viewModel.SelectedDriverAid == null)
                return;

            _viewModel.MoveSelectedUp();
        }

        private void MoveDown_Clicked(Object sender, EventArgs e)
        {
            if (_viewModel.SelectedDriverAid == null)
                return;

            _viewModel.MoveSelectedDown();
        }
    }
}
