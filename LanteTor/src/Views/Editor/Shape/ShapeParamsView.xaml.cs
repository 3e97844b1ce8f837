/*
 * Edits a shape component's parameters: the constructor wraps them in a ShapeViewModel used as the
 * binding context, and the editor's validate and save calls are forwarded to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LanteTor.Views.Editor.Common;

using LanteTor.ViewModels.Editor.Shape;

using LanteTor.Models;
using TelemetryRendering.Components;
using TelemetryRendering.Layouts.ComponentParams;

namespace LanteTor.Views.Editor.Shape
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShapeParamsView : ContentView, IComponentParamsEditor
    {

        #region Private Variables

        private ShapeViewModel _viewModel;

        #endregion

        #region Constructor

        public ShapeParamsView(EditableComponentProperties props)
        {
            // The as cast gives the view model null when ComponentParams is not a ShapeParams.
            this._viewModel = new ShapeViewModel(props.ComponentParams as ShapeParams);

            InitializeComponent();

            // Bindings in the XAML loaded by InitializeComponent read from this view model.
            BindingContext = _viewModel;
        }

        #endregion

        #region Public Functions

        public ValidationResult ValidateParams()
        {
            return _viewModel.ValidateParams();
        }

        public void SaveParams()
        {
            _viewModel.SaveParams();
        }

        #endregion

    }

}
