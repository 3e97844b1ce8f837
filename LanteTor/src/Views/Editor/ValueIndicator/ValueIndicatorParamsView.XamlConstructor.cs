/*
 * Code-behind for a compiled XAML editor view whose delete handler asks the bound value indicator
 * view model to remove the alert attached to the clicked button.
 */
using System;
using LanteTor.ViewModels.Editor.Text;
using LanteTor.ViewModels.Editor.ValueIndicator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.ValueIndicator;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ValueIndicatorParamsView : ContentView, LanteTor.Views.Editor.Common.IComponentParamsEditor
{
    public ValueIndicatorParamsView()
    {
        InitializeComponent();
    }

    void DeleteAlert_Clicked(object sender, EventArgs e)
    {
        ValueIndicatorViewModel viewModel = BindingContext as ValueIndicatorViewModel;

        // The handler does nothing unless the view is bound to a ValueIndicatorViewModel and a
        // Button raised the event. The button's own binding context is passed as the alert, and it
        // becomes null if it is not a TextValueAlertViewModel.
        if (viewModel is not null && sender is Button button)
        {
            viewModel.DeleteAlert(button.BindingContext as TextValueAlertViewModel);
        }
    }
}
