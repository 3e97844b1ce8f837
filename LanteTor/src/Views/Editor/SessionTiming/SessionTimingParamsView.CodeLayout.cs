/*
 * Builds the session timing parameter editor in code: ten labels show the layout name for each
 * running or finished session type, followed by a list of custom layouts. Every element gets its
 * data through bindings resolved against a SessionTimingViewModel, which the constructor assigns
 * after the layout exists.
 */
using LanteTor.ViewModels.Editor.SessionTiming;
using LanteTor.Views.Editor.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteTor.Views.Editor.SessionTiming
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionTimingParamsView : ContentView, IComponentParamsEditor
    {
        public SessionTimingParamsView()
        {
            BuildLayout();

            // Assigned after BuildLayout, so the bindings already declared on the children pick up
            // this context as it passes down through Content.
            BindingContext = new SessionTimingViewModel();
        }

        private void BuildLayout()
        {
            listLayouts = new CollectionView();
            listLayouts.SetBinding(ItemsView.ItemsSourceProperty, nameof(SessionTimingViewModel.CustomLayouts));
            // TwoWay, so picking an item writes SelectedLayout back, and changing SelectedLayout
            // selects the item.
            listLayouts.SetBinding(SelectableItemsView.SelectedItemProperty, nameof(SessionTimingViewModel.SelectedLayout), BindingMode.TwoWay);

            Content = new StackLayout
            {
                Children =
                {
                    CreateLayoutNameLabel("SelectedSessionRunningDefault.LayoutName"),
                    CreateLayoutNameLabel("SelectedSessionFinishedDefault.LayoutName"),
                    CreateLayoutNameLabel("SelectedSessionRunningPractice.LayoutName"),
                    CreateLayoutNameLabel("SelectedSessionFinishedPractice.LayoutName"),
                    CreateLayoutNameLabel("SelectedSessionRunningQualifying.LayoutName"),
                    CreateLayoutNameLabel("SelectedSessionFinishedQualifying.LayoutName"),
                    CreateLayoutNameLabel("SelectedSessionRunningRace.LayoutName"),
                    CreateLayoutNameLabel("SelectedSessionFinishedRace.LayoutName"),
                    CreateLayoutNameLabel("SelectedSessionRunningTimeTrial.LayoutName"),
                    CreateLayoutNameLabel("SelectedSessionFinishedTimeTrial.LayoutName"),
                    listLayouts
                }
            };
        }

        private static Label CreateLayoutNameLabel(string path)
        {
            var label = new Label();
            // The path is dotted, so the label shows LayoutName from the nested object named
            // first.
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
