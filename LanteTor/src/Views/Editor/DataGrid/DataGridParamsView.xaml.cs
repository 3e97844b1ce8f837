using LanteTor.Models;
using LanteTor.ViewModels.Editor.DataGrid;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.DataGrid
{
	/// <summary>
	/// Data grid properties editor
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DataGridParamsView : ContentView, IComponentParamsEditor
	{
		private DataGridViewModel _viewModel;

		public DataGridParamsView(EditableComponentProperties props)
		{
			// The as cast passes null to the view model when props.ComponentParams is not
			// DataGridParams.
			_viewModel = new DataGridViewModel(props.ComponentParams as DataGridParams);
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
