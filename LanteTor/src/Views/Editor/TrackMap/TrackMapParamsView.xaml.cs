/*
 * Edits a track map component's parameters by wrapping them in a view model, building the XAML and
 * binding it to that model. Validation and saving are passed straight through to the view model.
 */
using LanteTor.ViewModels.Editor.TrackMap;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components.TrackMapping;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static LanteTor.Views.Editor.Common.ActionButtonView;

namespace LanteTor.Views.Editor.TrackMap
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TrackMapParamsView : ContentView, IComponentParamsEditor
	{
		private TrackMapViewModel _viewModel = null;

		public TrackMapParamsView(TelemetryRendering.Components.EditableComponentProperties props)
		{
			// The as cast passes null when the params are not TrackMapParams.
			_viewModel = new TrackMapViewModel(props.ComponentParams as TrackMapParams);
			InitializeComponent();
			// Set after InitializeComponent so the built controls bind to this view model.
			BindingContext = _viewModel;
		}

		public Models.ValidationResult ValidateParams()
		{
			return _viewModel.ValidateParams();
		}

		public void SaveParams()
		{
			_viewModel.SaveParams();
		}
	}
}
