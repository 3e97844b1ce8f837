/*
 * Edits a steering indicator's parameters through a view model that backs the XAML bindings and
 * handles the validate and save calls.
 */
using System.ComponentModel;
using LanteTor.ViewModels.Editor.Driver;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SteeringIndicatorParamsView : ContentView, IComponentParamsEditor
    {
        private SteeringIndicatorViewModel _viewModel;

        public SteeringIndicatorParamsView(EditableComponentProperties props)
        {
            // The as cast passes null on when the parameters are another type.
            _viewModel = new SteeringIndicatorViewModel(props.ComponentParams as SteeringIndicatorParams);

            InitializeComponent();

            // Set once the XAML elements exist, so they bind to the view model.
            BindingContext = _viewModel;
        }

        public Models.ValidationResult ValidateParams() => _viewModel.ValidateParams();

        public void SaveParams() => _viewModel.SaveParams();
    }
}
