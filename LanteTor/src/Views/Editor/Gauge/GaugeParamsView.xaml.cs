/*
 * Edits a gauge component's parameters: it wraps the component's params in a GaugeViewModel, binds
 * the XAML to it, and hands validation and saving to that view model.
 */
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.ViewModels.Editor.Gauge;
using LanteTor.Views.Editor.Common;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.Gauge
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GaugeParamsView : ContentView, IComponentParamsEditor
    {
        #region - Member Variables -

        private GaugeViewModel _viewModel;

        #endregion

        #region - Construction -
        public GaugeParamsView(EditableComponentProperties props)
        {
            // The cast yields null when the params are not GaugeParams, and that null is what the
            // view model receives.
            _viewModel = new GaugeViewModel(props.ComponentParams as GaugeParams);
            InitializeComponent();
            // This is set after InitializeComponent, so the XAML bindings resolve against this
            // view model.
            BindingContext = _viewModel;
        }

        #endregion

        #region - IComponentParamsEditor Methods -

        public ValidationResult ValidateParams() => _viewModel.ValidateParams();

        /// <summary>
        /// Writing the edits back is left entirely to the view model.
        /// </summary>
        public void SaveParams()
        {
            _viewModel.SaveParams();
        }

        #endregion
    }
}
