/*
 * Editor panel for an RPM indicator's parameters, which wraps the component's params in a view
 * model, binds the XAML to it and forwards validate and save calls there.
 */
using LanteTor.Models;
using LanteTor.ViewModels.Editor.RPMIndicator;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components;
using TelemetryRendering.Components.RPMIndicator;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.RPMIndicator
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RPMIndicatorParamsView : ContentView, IComponentParamsEditor
    {
        private RPMIndicatorViewModel _viewModel;

        public RPMIndicatorParamsView(EditableComponentProperties props)
        {
            // The as-cast yields null instead of throwing when the params are another type.
            _viewModel = new RPMIndicatorViewModel(props.ComponentParams as RPMIndicatorParams);
            InitializeComponent();
            BindingContext = _viewModel;
        }

        public ValidationResult ValidateParams()
        {
            // Validation and saving share the view model instance built in the constructor.
            return _viewModel.ValidateParams();
        }

        public void SaveParams()
        {
            _viewModel.SaveParams();
        }
    }
}
