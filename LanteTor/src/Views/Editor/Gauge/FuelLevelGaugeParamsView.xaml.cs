/*
 * Edits a fuel-level gauge's parameters: the constructor wraps the component's params in a view
 * model, builds the XAML, then binds it, while validating and saving go straight to that same view
 * model.
 */
using LanteTor.ViewModels.Editor.Gauge;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.Gauge
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FuelLevelGaugeParamsView : ContentView, Common.IComponentParamsEditor
    {
        FuelLevelGaugeViewModel _viewModel;
        public FuelLevelGaugeParamsView(EditableComponentProperties props)
        {
            _viewModel = new FuelLevelGaugeViewModel(props.ComponentParams as FuelLevelGaugeParams);

            InitializeComponent();

            // Set after InitializeComponent, so the controls built from XAML pick up this view
            // model as their binding source.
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
