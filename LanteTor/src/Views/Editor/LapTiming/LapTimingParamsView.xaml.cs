using System;
using System.Collections.Generic;
using System.Linq;
using TelemetryRendering.Components;
using TelemetryRendering.Components.LapTiming;
using TelemetryRendering.Layouts.ComponentParams;
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.ViewModels.Editor.LapTiming;
using TelemetryRendering;
using LanteTor.Shared;

namespace LanteTor.Views.Editor.LapTiming
{
    // Edit the LapTiming parameters, passed in as EditableComponentProperties with props.ComponentParams
    // as an instance of LapTimingParams
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LapTimingParamsView : Xamarin.Forms.ContentView, Common.IComponentParamsEditor
    {
        /// <summary>
        /// Holds the working copy of the params; changes reach the component only through
        /// SaveParams.
        /// </summary>
        LapTimingViewModel _viewModel;

        // The component params are passed in
        public LapTimingParamsView(EditableComponentProperties props)
        {
            // Create the view model and set the binding context
            _viewModel = new LapTimingViewModel(props.ComponentParams as LapTimingParams);

            // The view model is created before the XAML is built, so bindings resolve against it
            // as soon as BindingContext is set.
            InitializeComponent();
            listLayouts.ItemTemplate = CreateLayoutItemTemplate();

            BindingContext = _viewModel;
        }

        // Validates the parameters being edited in the view
        public ValidationResult ValidateParams()
        {
            // Called by the host editor before SaveParams; the result decides whether saving goes
            // ahead.
            return _viewModel.ValidateParams();
        }

        // Saves the parameters being edited in the view
        public void SaveParams()
        {
            _viewModel.SaveParams();
        }



        #region UI Actions


        /// <summary>
        /// The layout object is built before the popup and only added to the view model if the
        /// editor is confirmed; a cancelled edit just discards it.
        /// </summary>
        private async void AddLayout_Clicked(object sender, EventArgs e)
        {
            // Construct a new layout, with two columns
            var newLayout = new LapTimingLayoutViewModel(new LapTimingLayoutParams()
            {
                LapTimingLayoutID = Guid.NewGuid(),
                LayoutName = "New Layout",
                Columns = new List<LapTimingColumnParams>
                {
                    new LapTimingColumnParams() { SortID = 0, ColumnType = LapTimingColumnType.LapNumber },
                    new LapTimingColumnParams() { SortID = 0, ColumnType = LapTimingColumnType.LapTime }
                }
            });

            var editPage = new LapTimingLayoutParamsView(newLayout);

            // Present a new page on top, with the editing page
            var page = new ComponentPropertiesPage(new List<Xamarin.Forms.ContentView> { editPage });
            // A false return means the popup could not be shown, so nothing is added.
            var ret = await PopupManager.ShowPageAsPopup(page);
            if (!ret)
                return;

            // Wait until the page edit is completed
            if (page.Result == false || page.Completed == false)
                return;

            // Switch the list to keep the last item visible just while the new layout is appended,
            // so the view scrolls to it; the last line restores the normal mode so later edits don't
            // jump to the end.
            listLayouts.ItemsUpdatingScrollMode = Xamarin.Forms.ItemsUpdatingScrollMode.KeepLastItemInView;

            // Add to the available collections
            _viewModel.AddLayout(newLayout);

            // And make it the selection
            _viewModel.SelectedLayout = newLayout;

            listLayouts.ItemsUpdatingScrollMode = Xamarin.Forms.ItemsUpdatingScrollMode.KeepItemsInView;
        }

        private async void DeleteLayout_Clicked(object sender, EventArgs e)
        {
            // Prompt for delete
            var vm = (LapTimingLayoutViewModel)((Xamarin.Forms.Button)sender).BindingContext;
            // The button's binding context is the row's layout; a row without one has nothing to
            // delete.
            if (vm == null)
                return;

            // Removal only happens on Ok; Cancel or a dismissed alert leaves the layout in place.
            var ret = await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header, Shared.Strings.Editor_Description_DeleteLayout, Shared.Strings.Message_Button_Ok, Shared.Strings.Message_Button_Cancel);
            if (!ret)
                return;

            // Remove it from the UI
            _viewModel.RemoveLayout(vm);
        }

        private async void EditLayout_Clicked(object sender, EventArgs e)
        {
            // Edit the layout
            var toEdit = (LapTimingLayoutViewModel)((Xamarin.Forms.Button)sender).BindingContext;

            // Same guard as delete: a row without a layout bound has nothing to edit.
            if (toEdit == null)
                return;

            // Create a new page for editing
            var editPage = new LapTimingLayoutParamsView(toEdit);

            // Present a new page on top, with the editing page
            var page = new ComponentPropertiesPage(new List<Xamarin.Forms.ContentView> { editPage });
            // Edits go straight to the existing view model instance, so a cancelled popup may
            // still leave changes on it; the early returns only skip later steps.
            var ret = await PopupManager.ShowPageAsPopup(page);
            if (!ret)
                return;

            // Wait until the page edit is completed
            if (page.Result == false || page.Completed == false)
                return;
        }



        private async System.Threading.Tasks.Task<LapTimingLayoutViewModel> SelectLayout()
        {
            // Each action carries the layout object itself as its value, so the pick can be
            // matched by reference below.
            var actions = _viewModel.AssignableLayouts.Select(e => { return new SelectableAction(e, e.LayoutName); }).ToList();

            // Allow selecting one of the assignable layouts for this session
            var result = await PopupManager.ShowActionSheet(this, LanteTor.Shared.Strings.Editor_Title_SelectLayout, LanteTor.Shared.Strings.Editor_Description_SelectLayout, actions);

            // A null result means the sheet was dismissed without a choice; callers treat null as
            // "leave the assignment unchanged".
            if (result == null)
                return null;

            // Map the chosen action back to the layout by reference; null if the list changed
            // while the sheet was open.
            return _viewModel.AssignableLayouts.Where(e => e == result.Value).FirstOrDefault();
        }

        private async void SessionRunningDefault_Clicked(object sender, EventArgs ea)
        {
            // Cancelling the picker keeps the current assignment; there is no way here to clear a
            // session's layout.
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionRunningDefault = selected;
        }

        private async void SessionFinishedDefault_Clicked(object sender, EventArgs e)
        {
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionFinishedDefault = selected;
        }

        private async void SessionRunningPractice_Clicked(object sender, EventArgs e)
        {
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionRunningPractice = selected;
        }

        private async void SessionFinishedPractice_Clicked(object sender, EventArgs e)
        {
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionFinishedPractice = selected;
        }

        private async void SessionRunningQualifying_Clicked(object sender, EventArgs e)
        {
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionRunningQualifying = selected;
        }

        private async void SessionFinishedQualifying_Clicked(object sender, EventArgs e)
        {
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionFinishedQualifying = selected;
        }

        private async void SessionRunningRace_Clicked(object sender, EventArgs e)
        {
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionRunningRace = selected;
        }

        private async void SessionFinishedRace_Clicked(object sender, EventArgs e)
        {
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionFinishedRace = selected;
        }

        private async void SessionRunningTimeTrial_Clicked(object sender, EventArgs e)
        {
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionRunningTimeTrial = selected;
        }

        private async void SessionFinishedTimeTrial_Clicked(object sender, EventArgs e)
        {
            var selected = await SelectLayout();
            if (selected == null)
                return;

            _viewModel.SelectedSessionFinishedTimeTrial = selected;
        }

        #endregion
    }
}
