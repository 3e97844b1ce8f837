/*
 * Edits a component's DriverInputParams by wrapping them in a DriverInputViewModel that the XAML
 * binds to, and passes validate and save requests through to it.
 */
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Driver;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.Driver
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DriverInputParamsView : ContentView, IComponentParamsEditor
	{
		private DriverInputViewModel _viewModel;

		public DriverInputParamsView (EditableComponentProperties props)
		{
			// The as cast yields null when ComponentParams is some other parameter type.
			_viewModel = new DriverInputViewModel(props.ComponentParams as DriverInputParams);

			InitializeComponent ();

			// The XAML bindings resolve against this view model.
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
