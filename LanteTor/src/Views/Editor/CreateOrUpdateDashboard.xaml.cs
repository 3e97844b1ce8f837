/*
 * A popup page for creating or updating a dashboard. The constructor sets the header and button
 * text from the create flag and binds a CreateDashboardViewModel built from the same sync helper
 * and dashboard. Button handlers check their input, hand the work to the view model (save, move
 * the selected page, set the orientation filter), and then pop the popup through PopupNavigation.
 * Result and Completed let a caller read the outcome. OnSizeAllocated resizes the body so the
 * whole popup fits the screen.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Pages;
using SelroLix.Shared.Logging;
using LanteTor.Services;
using LanteTor.Shared;
using LanteTor.ViewModels;
using TelemetryRendering;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace LanteTor.Views.Editor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateOrUpdateDashboard : PopUpBase, IPopupPage
    {
        private readonly ILog _log = LogFactory.CreateLogger(SyreBex.AppLogging.LogCategory.General, "CreatePage", "", 16);

        /// <summary>
        /// Fields are assigned before InitializeComponent. bIsCreate only chooses the header and
        /// button text; the view model receives the helper and dashboard either way.
        /// </summary>
        public CreateOrUpdateDashboard(EditorSyncHelper? editorSyncHelper, SelectableDashboard? dashboardInfo, bool bIsCreate)
        {
            _editorSyncHelper = editorSyncHelper;
            _dashboard = dashboardInfo;

            InitializeComponent();

            lblHeader.Text = bIsCreate ?  Shared.Strings.Editor_Dashboard_CreateDashboard :  Shared.Strings.Editor_Dashboard_UpdateDashboard;
            btnCreateOrSave.Text = bIsCreate ? Shared.Strings.Editor_Button_Create : Shared.Strings.Editor_Button_Save;
            BindingContext = _viewModel = new CreateDashboardViewModel(editorSyncHelper, dashboardInfo);
        }

        /// <summary>
        /// Opens in create mode with no sync helper and no dashboard.
        /// </summary>
        public CreateOrUpdateDashboard() : this(null, null, true)
        {
        }
       
        CreateDashboardViewModel _viewModel;
        EditorSyncHelper? _editorSyncHelper;
        SelectableDashboard? _dashboard;

        /// <summary>
        /// Set to true only after a successful Create/Save. Back sets it to false before popping.
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// Set to true when the page disappears and again after each handler's PopAsync finishes.
        /// </summary>
        public bool Completed { get; private set; }
        public string? PageTitle { get; set; } = "Create Dashboard";
        /// <summary>
        /// Returns the instance passed to the constructor, not a copy.
        /// </summary>
        public SelectableDashboard? DashboardProperties => _dashboard;

        /// <summary>
        /// Return the required height of everything aside from Body.
        /// Note: Consider padding and margins apart from thickness!
        /// </summary>
        private double NonBodyHeight =>
            header.Height + footer.Height +
            pageStackLayout.Margin.Top + pageStackLayout.Margin.Bottom + pageStackLayout.Padding.Top + pageStackLayout.Padding.Bottom + 
            frame.Margin.Top + frame.Margin.Bottom + frame.Padding.Top + frame.Padding.Bottom + 
            (int) Height / 32; // Give a little bit of extra height, just in case.

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Completed = true;
        }

        /// <summary>
        /// On size allocated, we adjust the height of the body, to make the entire popup window fit proportional to
        /// the screen.  We make it so that there will be a gap above and below the popup window.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Skips layout passes where the page or body has no positive height yet, because the
            // sizes below would be meaningless then.
            if (Height > 0 && body.Height > 0)
            {
                // Uses the longer screen side and removes the non-body height, which already
                // includes an extra Height/32. Example: Width 800, Height 1200, Scale 1,
                // NonBodyHeight 300 gives 900.
                var current = (int) (Math.Max(Width, Height) / layout.Scale - NonBodyHeight);

                if (DeviceInfo.Idiom != DeviceIdiom.Phone && DeviceInfo.Idiom != DeviceIdiom.Watch)
                {
                    // On tablets and desktops the body shrinks to 70%, so 900 becomes 630, leaving
                    // a gap above and below the popup.
                    current =  (int) (current * 0.7);
                }

                // Clamps to the height actually available. In the example, Min(630, 1200 - 300 =
                // 900) gives 630. On a phone in landscape, the clamp stops the longer-side
                // estimate from overflowing.
                body.HeightRequest = Math.Min(current, (int) (Height / layout.Scale) - NonBodyHeight);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The hardware back button takes the same path as the Back button. Returning true
            // marks the press as handled, so the popup closes only through PopAsync.
            Back_Clicked(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Triggered when user presses back button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Back_Clicked(object sender, EventArgs e)
        {
            Result = false;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }
        /// <summary>
        /// Triggered when user presses create or save button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CreateOrSave_Clicked(object sender, EventArgs e)
        {
            // A blank or whitespace-only name shows an alert and leaves the popup open with Result
            // unchanged.
            if (string.IsNullOrWhiteSpace(_viewModel.DashboardName))
            {
                await PopupManager.ShowAlert(this, Shared.Strings.Editor_Dashboard_UpdateDashboard, Shared.Strings.Editor_Validation_Common_MustSpecifyDashboardName, Shared.Strings.Popup_Button_Close);
                return;
            }
            // Parameters are saved before Result is set and the popup is popped, so a caller that
            // sees Result true gets the saved values.
            _viewModel.SaveParams();

            Result = true;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            Completed = true;
        }

        private async void MoveUp_Clicked(object sender, EventArgs e)
        {
            // Moving a page needs a selected page. Without one, an alert is shown and nothing
            // moves.
            if (_viewModel.SelectedDashboardPage == null)
            {
                await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_SortColumn_Header, TelemetryRendering.Strings.Editor_Prompt_SortColumns_SelectAColumn, Shared.Strings.Message_Button_Ok);
                return;
            }
                
            _viewModel.MoveSelectedUp();
        }

        private async void MoveDown_Clicked(object sender, EventArgs e)
        {
            if (_viewModel.SelectedDashboardPage == null)
            {
                await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_SortColumn_Header, TelemetryRendering.Strings.Editor_Prompt_SortColumns_SelectAColumn, Shared.Strings.Message_Button_Ok);
                return;
            }

            _viewModel.MoveSelectedDown();
        }

        private void FilterAll_Clicked(object sender, EventArgs e)
        {
            // A null Filter is the "all" choice; the two handlers below pick a single orientation.
            _viewModel.Filter = null;
        }

        private void FilterLandscape_Clicked(object sender, EventArgs e)
        {
            _viewModel.Filter = PageOrientation.Landscape;
        }

        private void FilterPortrait_Clicked(object sender, EventArgs e)
        {
            _viewModel.Filter = PageOrientation.Portrait;
        }
    }
}
