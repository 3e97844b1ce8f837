/*
 * Provides the editing form for G-meter component parameters by wrapping them in a view model,
 * which becomes the binding context, and passing validate and save requests on to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanteTor.ViewModels.Editor.GMeter;
using LanteTor.Views.Editor.Common;
using LanteTor.Models;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;

namespace LanteTor.Views.Editor.GMeter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GMeterParamsView : ContentView, IComponentParamsEditor
    {
        GMeterViewModel _viewModel;
        public GMeterParamsView(EditableComponentProperties props)
        {
            // If the params are not a GMeterParams, the as cast gives the view model null rather
            // than throwing here.
            _viewModel = new GMeterViewModel(props.ComponentParams as GMeterParams);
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
