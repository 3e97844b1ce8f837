/*
 * Hosts the suspension wear parameter editor as a content view: it builds a view model from the
 * component's parameters, binds the XAML to it and hands validation and saving to it.
 */
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Suspension;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.Suspension
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuspensionWearParamsView : ContentView, IComponentParamsEditor
    {
        private SuspensionWearViewModel _viewModel;

        public SuspensionWearParamsView(EditableComponentProperties props)
        {
            // The as cast gives null when the parameters are of another type, and that null is
            // passed on to the view model.
            _viewModel = new SuspensionWearViewModel(props.ComponentParams as SuspensionWearParams);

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
    }
}
