/*
 * Provides the editor panel for session timing parameters, built on a view model that is also the
 * XAML binding context. The host calls ValidateParams and SaveParams through
 * IComponentParamsEditor, and both pass straight to the view model. Button handlers open popups to
 * add, edit or delete layouts. Another set of handlers assigns a chosen layout to each running or
 * finished slot for the default, practice, qualifying, race and time-trial sessions. Every handler
 * reads or changes the single view model created in the constructor.
 */
namespace LanteTor.Views.Editor.SessionTiming
{
    using LanteTor.Shared;
    using LanteTor.ViewModels.Editor.SessionTiming;
    using LanteTor.Views.Editor.Common;
    using LanteTor.Models;
    using LanteTor.Services;
    using TelemetryRendering;
    using TelemetryRendering.Components;
    using TelemetryRendering.Components.SessionTiming;
    using TelemetryRendering.Layouts.ComponentParams;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionTimingParamsView : ContentView, IComponentParamsEditor
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so the bindings and all handlers act
        /// on the same instance for the life of the view.
        /// </summary>
        private SessionTimingViewModel _viewModel;

        public SessionTimingParamsView(EditableComponentProperties props)
        {
            // The as cast gives null instead of throwing when ComponentParams holds some other
            // params type, and that null is what the view model receives.
            _viewModel = new SessionTimingViewModel(props.ComponentParams as SessionTimingParams);

            // InitializeComponent must run first so the named controls, such as listLayouts, exist
            // before the binding context is set and bindings resolve.
            this.InitializeComponent();
            this.BindingContext = _viewModel;
        }

        /// <summary>
        /// Validation is left entirely to the view model; this view adds no checks of its own.
        /// </summary>
        public ValidationResult ValidateParams()
        {
            return _viewModel.ValidateParams();
        }
        public void SaveParams()
        {
            _viewModel.SaveParams();
        }

        private async void AddLayout_Clicked(object sender, System.EventArgs e)
        {
            // The new layout gets a fresh Guid and a preset column list, but it is only a
            // candidate: it joins the view model only if the popup below is confirmed.
            SessionTimingLayoutViewModel newLayout = new SessionTimingLayoutViewModel(new SessionTimingLayoutParams()
            {
                SessionTimingLayoutID = System.Guid.NewGuid(),
                LayoutName = "New Layout",
                Columns = new List<SessionTimingColumnParams>
                {
                    new SessionTimingColumnParams{ SortID = 0, ColumnType = SessionTimingColumnType.Position_Overall },
                    new SessionTimingColumnParams{ SortID = 1, ColumnType = SessionTimingColumnType.CarRaceNumber },
                    new SessionTimingColumnParams{ SortID = 2, ColumnType = SessionTimingColumnType.DriverName },
                    new SessionTimingColumnParams{ SortID = 2, ColumnType = SessionTimingColumnType.DriverNameShort  },
                    new SessionTimingColumnParams{ SortID = 2, ColumnType = SessionTimingColumnType.DriverNameShort  },
                    new SessionTimingColumnParams{ SortID = 2, ColumnType = SessionTimingColumnType.DriverName },
                    new SessionTimingColumnParams{ SortID = 2, ColumnType = SessionTimingColumnType.CarName },
                    new SessionTimingColumnParams{ SortID = 2, ColumnType = SessionTimingColumnType.CarClass_Full },
                    new SessionTimingColumnParams{ SortID = 2, ColumnType = SessionTimingColumnType.CarClass_Short },
                }
            });

            var layoutsView = new SessionTimingLayoutParamsView(newLayout);
            var page = new ComponentPropertiesPage(new List<ContentView> { layoutsView });
            // The popup can fail to show, or be dismissed without confirming, so the new layout is
            // added only when success, Result and Completed are all true.
            bool success = await Services.PopupManager.ShowPageAsPopup(page);
            if (success == false)
                return;

            if (page.Result == false || page.Completed == false)
                return;

            // The list is told to keep its last item in view while the layout is added and
            // selected, then set back to KeepItemsInView so later updates don't jump the scroll
            // position.
            listLayouts.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepLastItemInView;

            _viewModel.AddLayout(newLayout);
            _viewModel.SelectedLayout = newLayout;

            listLayouts.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;

        }

        private async void DeleteLayout_Clicked(object sender, System.EventArgs e)
        {
            // The button lives in the list's item template, so its BindingContext is the layout
            // view model of that row.
            Button btn = (Button)sender;
            var layout = (SessionTimingLayoutViewModel)btn.BindingContext;
            if (layout == null)
                return;

            // Removal waits for the user to pick Ok; Cancel or dismissing the alert returns
            // without changing anything.
            if (!await PopupManager.ShowAlert(this,
                TelemetryRendering.Strings.Editor_Prompt_Delete_Header,
                Shared.Strings.Editor_Description_DeleteLayout,
                Shared.Strings.Message_Button_Ok,
                Shared.Strings.Message_Button_Cancel))
                return;

            _viewModel.RemoveLayout(layout);
        }

        private async void EditLayout_Clicked(object sender, System.EventArgs e)
        {
            Button btn = (Button)sender;
            var layout = (SessionTimingLayoutViewModel)btn.BindingContext;
            if (layout == null)
                return;

            // The popup gets the existing layout view model itself, not a copy made here, so its
            // editor works on the same object the list shows.
            var paramsView = new SessionTimingLayoutParamsView(layout);
            var page = new ComponentPropertiesPage(new List<ContentView> { paramsView });
            bool success = await Services.PopupManager.ShowPageAsPopup(page);
            if (success == false)
                return;

            if (page.Result == false || page.Completed == false)
                return;
        }

        /// <summary>
        /// Offers every assignable layout in an action sheet labelled by LayoutName. Returns null
        /// if the sheet is cancelled, otherwise the layout that was picked.
        /// </summary>
        private async Task<SessionTimingLayoutViewModel> SelectLayout()
        {
            var options = _viewModel.AssignableLayouts.Select(e => new SelectableAction(e, e.LayoutName)).ToList();
            var result = await PopupManager.ShowActionSheet(this, Shared.Strings.Editor_Title_SelectLayout, Shared.Strings.Editor_Description_SelectLayout, options);
            if (result == null)
                return null;

            // The cast to object makes this a reference comparison, matching the exact view model
            // instance that was placed into the SelectableAction.
            return _viewModel.AssignableLayouts.Where(e => (object)e == result.Value).FirstOrDefault();
        }

        /// <summary>
        /// Each of the ten slot handlers follows this pattern: a null result means the sheet was
        /// cancelled, and the slot keeps its current layout.
        /// </summary>
        private async void SessionRunningDefault_Clicked(object sender, System.EventArgs ea)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionRunningDefault = layout;
        }

        /// <summary>
        /// Running and finished slots are separate view model properties, so picking a layout for
        /// one never changes the other.
        /// </summary>
        private async void SessionFinishedDefault_Clicked(object sender, System.EventArgs e)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionFinishedDefault = layout;
        }

        private async void SessionRunningPractice_Clicked(object sender, System.EventArgs e)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionRunningPractice = layout;
        }

        private async void SessionFinishedPractice_Clicked(object sender, System.EventArgs e)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionFinishedPractice = layout;
        }

        private async void SessionRunningQualifying_Clicked(object sender, System.EventArgs e)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionRunningQualifying = layout;
        }

        private async void SessionFinishedQualifying_Clicked(object sender, System.EventArgs e)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionFinishedQualifying = layout;
        }

        private async void SessionRunningRace_Clicked(object sender, System.EventArgs e)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionRunningRace = layout;
        }

        private async void SessionFinishedRace_Clicked(object sender, System.EventArgs e)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionFinishedRace = layout;
        }

        private async void SessionRunningTimeTrial_Clicked(object sender, System.EventArgs e)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionRunningTimeTrial = layout;
        }

        private async void SessionFinishedTimeTrial_Clicked(object sender, System.EventArgs e)
        {
            var layout = await SelectLayout();
            if (layout != null)
                _viewModel.SelectedSessionFinishedTimeTrial = layout;
        }
    }
}
