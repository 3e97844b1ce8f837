/*
 * Edits a component's common properties through a CommonPropertiesViewModel built from the given
 * data, with the XAML bound to that view model. Validation and saving pass straight through to it.
 * Four click handlers each step one edge's anchor through three states: none, anchored, locked,
 * then back to none.
 */
using LanteTor.Models;
using LanteTor.ViewModels.Editor.Common;
using System;
using TelemetryRendering.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.Common
{
    /// <summary>
    /// Common properties editor
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonParamsView : ContentView, IComponentParamsEditor
    {
        /// <summary>
        /// View model
        /// </summary>
        private CommonPropertiesViewModel _viewModel;

        /// <summary>
        /// View model
        /// </summary>
        public CommonPropertiesViewModel ViewModel { get { return _viewModel; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="props">Data to edit</param>
        public CommonParamsView(EditableComponentProperties props)
        {
            // The view model is created before the XAML loads, and BindingContext is set only
            // after InitializeComponent, so the bindings declared in the XAML attach to this view
            // model.
            _viewModel = new CommonPropertiesViewModel(props);
            InitializeComponent();
            BindingContext = _viewModel;
        }

        /// <summary>
        /// Validate params
        /// </summary>
        /// <returns>Null for valid, else validation message</returns>
        public ValidationResult ValidateParams()
        {
            // Returns the view model's result unchanged; this view adds no checks of its own.
            return _viewModel.ValidateParams();
        }

        /// <summary>
        /// Save updated params to component
        /// </summary>
        public void SaveParams()
        {
            // Delegates entirely to the view model and does not call ValidateParams first.
            _viewModel.SaveParams();
        }

        /// <summary>
        /// clicked anchor top button
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void AnchorTop_Clicked(System.Object sender, EventArgs e)
        {
            // Three-state cycle for the top edge: locked goes to cleared, anchored goes to locked,
            // and neither goes to anchored. Each branch sets both flags, so after any click at
            // most one of them is true. Example: starting from false/false, three clicks give
            // anchored, then locked, then none again.
            if (_viewModel.AnchorLockTop)
            {
                _viewModel.AnchorTop = false;
                _viewModel.AnchorLockTop = false;
            }
            else if(_viewModel.AnchorTop)
            {
                // The anchor flag is cleared when locking, so the locked state is marked by
                // AnchorLockTop alone.
                _viewModel.AnchorTop = false;
                _viewModel.AnchorLockTop = true;
            }
            else
            {
                _viewModel.AnchorTop = true;
                _viewModel.AnchorLockTop = false;
            }
        }

        /// <summary>
        /// clicked anchopr left button
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void AnchorLeft_Clicked(Object sender, EventArgs e)
        {
            // Same three-state cycle as the top edge, applied to the left anchor flags.
            if (_viewModel.AnchorLockLeft)
            {
                _viewModel.AnchorLeft = false;
                _viewModel.AnchorLockLeft = false;
            }
            else if (_viewModel.AnchorLeft)
            {
                _viewModel.AnchorLeft = false;
                _viewModel.AnchorLockLeft = true;
            }
            else
            {
                _viewModel.AnchorLeft = true;
                _viewModel.AnchorLockLeft = false;
            }
        }

        /// <summary>
        /// clicked anchopr right button
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void AnchorRight_Clicked(Object sender, EventArgs e)
        {
            // Same three-state cycle as the top edge, applied to the right anchor flags.
            if (_viewModel.AnchorLockRight)
            {
                _viewModel.AnchorRight = false;
                _viewModel.AnchorLockRight = false;
            }
            else if (_viewModel.AnchorRight)
            {
                _viewModel.AnchorRight = false;
                _viewModel.AnchorLockRight = true;
            }
            else
            {
                _viewModel.AnchorRight = true;
                _viewModel.AnchorLockRight = false;
            }
        }

        /// <summary>
        /// clicked anchopr bottom button
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void AnchorBottom_Clicked(Object sender, EventArgs e)
        {
            // Same three-state cycle as the top edge, applied to the bottom anchor flags.
            if (_viewModel.AnchorLockBottom)
            {
                _viewModel.AnchorBottom = false;
                _viewModel.AnchorLockBottom = false;
            }
            else if (_viewModel.AnchorBottom)
            {
                _viewModel.AnchorBottom = false;
                _viewModel.AnchorLockBottom = true;
            }
            else
            {
                _viewModel.AnchorBottom = true;
                _viewModel.AnchorLockBottom = false;
            }
        }
    }
}
