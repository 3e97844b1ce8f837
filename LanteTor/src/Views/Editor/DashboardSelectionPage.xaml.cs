/*
 * Lets the user pick, add, duplicate, edit and delete telemetry dashboards, and sizes the page
 * body to fit the screen. Button handlers read the view model's selected dashboard, check it, and
 * either open a CreateOrUpdateDashboard popup or ask for a yes/no confirmation. They then persist
 * the change through the shared editor sync helper with Save or Remove. Every handler catches its
 * own exceptions, logs them and shows an alert, so no error leaves an async void handler. While
 * the page is visible it listens for the helper's refresh-completed event and sends it back into
 * the view model.
 */
using LanteTor.Services;
using LanteTor.Shared;
using SelroLix.Shared.Logging;
using LanteTor.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using LanteTor.Views.Editor;

namespace LanteTor.Views.Editor
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DashboardSelectionPage
    {
        /// <summary>
        /// Created once in the constructor and also set as BindingContext, so the bindings and the
        /// handlers below share the same SelectedDashboard.
        /// </summary>
        private DashboardSelectionViewModel _viewModel = null;
        private ILog _log = LogFactory.CreateLogger(SyreBex.AppLogging.LogCategory.General, "DashboardSelectionPage");
        /// <summary>
        /// Obtained from ServiceFactory; every update and delete goes through it, as does the
        /// refresh-completed event this page subscribes to.
        /// </summary>
        private TelemetryRendering.Editor.EditorSyncHelper _editorHelper = null;
        /// <summary>
        /// Gets or sets the page title.
        /// </summary>
        public string PageTitle { get; set; } = "Dashboards";

        #region Constructors

        public DashboardSelectionPage()
        {
            _editorHelper = ServiceFactory.Factory.GetEditorSyncHelper();
             
            InitializeComponent();
            // The view model is assigned to the field and the BindingContext in one statement, so
            // both refer to the same instance.
            BindingContext = _viewModel = new DashboardSelectionViewModel();
        }
        #endregion Constructors

        #region Events

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The view model runs its appearing step before the refresh subscription exists, so
            // that first run cannot be triggered twice by the event.
            _viewModel.OnAppearing();

            // Subscribing here and unsubscribing in OnDisappearing keeps exactly one handler
            // attached per visible period. Repeated appearances therefore do not stack duplicate
            // handlers.
            _editorHelper.OnRefreshCompleted += EditorHelper_OnRefreshCompleted;
        }
        /// <summary>
        /// Called when the user is leaving the page.
        /// </summary>
        protected override void OnDisappearing()
        {
            // This detaches the handler so refreshes on the helper no longer reach this page's
            // view model while it is hidden.
            _editorHelper.OnRefreshCompleted -= EditorHelper_OnRefreshCompleted;

            base.OnDisappearing();
        }

        /// <summary>
        /// Called when the page is allocated a size, e.g. when its orientation changes.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Layout passes can report zero sizes before the page or body is measured; skipping
            // them avoids requesting a zero or negative body height.
            if (Height > 0 && body.Height > 0)
            {
                // The longer screen side is taken, so the cap does not depend on orientation.
                // NonBodyHeight sums the header, footer, the stack and frame margins and padding,
                // plus imgBackground.Height cast to int and then integer-divided by 32. For
                // example, a 100 high image adds 3.
                var maxHeight = (int)(Math.Max(Width, Height) / layout.Scale - NonBodyHeight);

                //Correct for screen sizes not being the right proportions
                if (Xamarin.Essentials.DeviceInfo.Idiom != Xamarin.Essentials.DeviceIdiom.Phone
                    && Xamarin.Essentials.DeviceInfo.Idiom != Xamarin.Essentials.DeviceIdiom.Watch)
                {
                    // On tablets, desktops and other non-phone, non-watch idioms the cap is cut to
                    // 70 percent. For example, with Width 1024, Scale 1 and NonBodyHeight 200, the
                    // cap is (int)(824 * 0.7) = 576.
                    maxHeight = (int)(maxHeight * 0.7);
                }

                // The body gets the smaller of the cap and the space actually left. For example,
                // with Height 768 the remaining space is 768 - 200 = 568, so min(576, 568) = 568.
                body.HeightRequest = Math.Min(maxHeight, (int)(Height / layout.Scale) - NonBodyHeight);
            }
        }
        /// <summary>
        /// Height of Non-Body elements of the page.
        /// </summary>
        private double NonBodyHeight => header.Height + footer.Height +           // header footer height
                                                    pageStackLayout.Margin.Top + +pageStackLayout.Margin.Bottom            // stack layout margin
                                                    + pageStackLayout.Padding.Top + pageStackLayout.Padding.Bottom       // stack layout padding
                                                    + frame.Margin.Top + frame.Margin.Bottom                    // frame margin
                                                    + frame.Padding.Top + frame.Padding.Bottom                  // frame padding
                                                    + (int)imgBackground.Height / 32;                           // Vector image header..
        /// <summary>
        /// Returning true tells Xamarin.Forms the press was handled, so its default pop is
        /// suppressed and navigation happens only through Back_Clicked. Back_Clicked is async void
        /// and is not awaited here.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Back_Clicked(this, EventArgs.Empty);

            return true;
        }
        #endregion Events

        #region Methods

        private async void Back_Clicked(object sender, EventArgs e)
        {
            await AppNav.ReturnFromAsync_DashboardPageSelectionPage();
        }

        /// <summary>
        /// After the helper finishes a refresh, the view model's appearing step is rerun, as when
        /// the page appears.
        /// </summary>
        private void EditorHelper_OnRefreshCompleted(object sender, EventArgs e)
        {
            _viewModel.OnAppearing();
        }

        /// <summary>
        /// Inbuilt dashboards (bIsUserDashboard false) only get an alert. User dashboards are
        /// wrapped, edited in a popup opened in update mode (false), and saved.
        /// </summary>
        private async Task EditDashboard(TelemetryRendering.Layouts.Dashboard editableDashboard, bool bIsUserDashboard = true)
        {
            try
            {
                if (!bIsUserDashboard)
                {
                    //Show message that it is not allowed to edit factory dashboards (they are static, locked and don't have pages. Only user dashboards contain pages..)
                    await Services.PopupManager.ShowAlert(this, Shared.Strings.Editor_Dashboard_UpdateDashboard
                        , Shared.Strings.Editor_Dashboard_NotAllowedToEditInbuiltDashboard
                        , Shared.Strings.Message_Button_Ok);
                    return;
                }

                // A fresh SelectableDashboard wraps the passed dashboard. This same object is
                // handed to the popup and then to Save.
                var dashboardData = new TelemetryRendering.Editor.SelectableDashboard(editableDashboard, bIsUserDashboard);

                CreateOrUpdateDashboard page = new CreateOrUpdateDashboard(_editorHelper, dashboardData, false);

                // A false result from the popup manager ends the edit without saving.
                if (!await Services.PopupManager.ShowPageAsPopup(page))
                {
                    return;
                }

                // Saving requires the popup to report both Result and Completed with non-null
                // DashboardProperties. DashboardProperties is only checked here; Save receives
                // dashboardData, not this value.
                if (!page.Result
                    || !page.Completed
                    || page.DashboardProperties == null)
                {
                    return;
                }

                //Update the dashboard data
                if (!await Save(dashboardData))
                {
                    return;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and its message is formatted into the generic
                // unexpected-error text shown to the user.
                _log.AddExceptionLog("EditDashboard Exception", e);

                await Services.PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UnexpectedError, string.Format(Shared.Strings.Message_Description_UnexpectedError, e.Message), Shared.Strings.Message_Button_Ok);
                return;
            }
        }
        /// <summary>
        /// Returns true only when the helper's Update reports success in Item1. On failure it
        /// alerts with Item2, or a fixed fallback text when Item2 is null. Exceptions are logged,
        /// alerted and turned into false, so callers only branch on the bool.
        /// </summary>
        private async Task<bool> Save(TelemetryRendering.Editor.SelectableDashboard dashboardData)
        {
            try
            {
                var update = await _editorHelper.Update(dashboardData);

                if (!update.Item1)
                {
                    await Services.PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UnexpectedError
                        , update.Item2 ?? "An unexpected error occured saving!"
                        , Shared.Strings.Message_Button_Close);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                _log.AddExceptionLog("Save Exception", e);

                await Services.PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UnexpectedError, string.Format(Shared.Strings.Message_Description_UnexpectedError, e.Message), Shared.Strings.Message_Button_Ok);
                return false;
            }
        }
        /// <summary>
        /// This runs in a fixed order: inbuilt dashboards are refused, then a null inner dashboard
        /// returns false, then the user must confirm, and only then does the helper delete. Any
        /// refusal, cancel, failure or exception returns false.
        /// </summary>
        private async Task<bool> Remove(TelemetryRendering.Editor.SelectableDashboard dashboardData)
        {
            try
            {
                if (!dashboardData.IsUserDashboard)
                {
                    //Show message that it is not allowed to edit factory dashboards (they are static, locked and don't have pages. Only user dashboards contain pages..)
                    await Services.PopupManager.ShowAlert(this, Shared.Strings.Editor_Dashboard_UpdateDashboard
                        , Shared.Strings.Editor_Dashboard_NotAllowedToEditInbuiltDashboard
                        , Shared.Strings.Message_Button_Ok);
                    return false;
                }

                if (dashboardData?.Dashboard == null)
                {
                    return false;
                }

                // The prompt names the dashboard. Any answer other than Yes (a false result) ends
                // without deleting.
                if (!await Services.PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header
                    , string.Format(TelemetryRendering.Strings.Editor_Prompt_Delete_DashboardDescription, dashboardData.Name)
                    , Shared.Strings.Message_Button_Yes, Shared.Strings.Message_Button_No))
                {
                    return false;
                }

                var delete = await _editorHelper.Delete(dashboardData);

                // A delete failure alerts with the helper's message in Item2, or a fallback text
                // when it is null.
                if (!delete.Item1)
                {
                    await Services.PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UnexpectedError
                        , delete.Item2 ?? "An unexpected error occured removing the dashboard!"
                        , Shared.Strings.Message_Button_Close);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                _log.AddExceptionLog("Remove Exception", e);

                await Services.PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UnexpectedError, string.Format(Shared.Strings.Message_Description_UnexpectedError, e.Message), Shared.Strings.Message_Button_Ok);
                return false;
            }
        }
        /// <summary>
        /// The duplicate handler confirms, copies the selected dashboard under a new name, saves it
        /// as a user dashboard and selects it in the list.
        /// </summary>
        private async void Duplicate_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_viewModel.SelectedDashboard == null)
                {
                    await Services.PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_DuplicatePage_Header,
                        TelemetryRendering.Strings.Editor_Prompt_DuplicatePage_SelectAPage, Shared.Strings.Message_Button_Ok);
                    return;
                }
                // SelectedDashboard.Dashboard is the SelectableDashboard wrapper, and its own
                // Dashboard is the layout dashboard that gets copied.
                var dashboard = _viewModel.SelectedDashboard.Dashboard.Dashboard;
                if (dashboard == null)
                {
                    return;
                }
                if (!await Services.PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_DuplicatePage_Header,
                    string.Format(TelemetryRendering.Strings.Editor_Prompt_DuplicateDashboard_Description, dashboard.DashboardName), Shared.Strings.Message_Button_Yes, Shared.Strings.Message_Button_No))
                {
                    return;
                }

                var copy = dashboard.CreateCopy();

                // The suffix marks the copy; for example "Track" becomes "Track (Copy)".
                copy.DashboardName += " (Copy)";

                // The copy is wrapped with true, so it is stored as a user dashboard even when the
                // source was inbuilt.
                var dashboardData = new TelemetryRendering.Editor.SelectableDashboard(copy, true);

                await Save(dashboardData);

                // The collectionViewPermanent control is passed to the view model so it can select
                // the copy by its DashboardID and scroll to it. This runs whatever Save returned.
                await _viewModel.SelectAndScrollToPage(copy.DashboardID, collectionViewPermanent);
            }
            catch (Exception ae)
            {
                _log.AddExceptionLog("Duplicate Exception", ae);

                await Services.PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UnexpectedError, string.Format(Shared.Strings.Message_Description_UnexpectedError, ae.Message), Shared.Strings.Message_Button_Ok);
            }
        }
        private async void Add_Clicked(object sender, System.EventArgs ea)
        {
            try
            {
                // A new dashboard gets a freshly generated Guid as its ID and a default name that
                // the popup can change.
                var dashboard = new TelemetryRendering.Layouts.Dashboard { DashboardID = Guid.NewGuid(), DashboardName = "New Dashboard" };

                var dashboardData = new TelemetryRendering.Editor.SelectableDashboard(dashboard, true);

                // The true flag opens the popup in create mode, unlike the false passed by
                // EditDashboard.
                CreateOrUpdateDashboard editPage = new CreateOrUpdateDashboard(_editorHelper, dashboardData, true);

                if (!await Services.PopupManager.ShowPageAsPopup(editPage))
                {
                    return;
                }

                // The same three popup conditions as in EditDashboard must all hold before the new
                // dashboard is saved.
                if (!editPage.Result
                    || !editPage.Completed
                    || editPage.DashboardProperties == null)
                {
                    return;
                }

                if (!await Save(dashboardData))
                {
                    return;
                }

            }
            catch (Exception e)
            {
                _log.AddExceptionLog("Add Exception", e);

                await Services.PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UnexpectedError, string.Format(Shared.Strings.Message_Description_UnexpectedError, e.Message), Shared.Strings.Message_Button_Ok);
                return;
            }
        }
        private async void Delete_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_viewModel.SelectedDashboard == null)
                {
                    await Services.PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header,
                        TelemetryRendering.Strings.Editor_Prompt_DuplicateDashboard_SelectADashboard, Shared.Strings.Message_Button_Ok);
                    return;
                }
                // The SelectableDashboard wrapper is passed on whole, so Remove can check
                // IsUserDashboard and refuse inbuilt dashboards.
                var dashboard = _viewModel.SelectedDashboard.Dashboard;
                if (dashboard == null)
                {
                    return;
                }

                // Remove shows its own alerts, so its bool result is not needed here.
                await Remove(dashboard);
            }
            catch (Exception ex)
            {
                _log.AddExceptionLog("Delete Exception", ex);

                await Services.PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UnexpectedError, string.Format(Shared.Strings.Message_Description_UnexpectedError, ex.Message), Shared.Strings.Message_Button_Ok);
                return;
            }
        }
        /// <summary>
        /// Edits the selected dashboard.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void Edit_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                if (_viewModel.SelectedDashboard == null)
                {
                    await Services.PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_Delete_Header,
                        TelemetryRendering.Strings.Editor_Prompt_DuplicateDashboard_SelectADashboard, Shared.Strings.Message_Button_Ok);
                    return;
                }
                var dashboard = _viewModel.SelectedDashboard.Dashboard;
                if (dashboard == null)
                {
                    return;
                }

                // The wrapper is split into its dashboard and its user flag, and EditDashboard
                // builds a new wrapper from them.
                await EditDashboard(dashboard.Dashboard, dashboard.IsUserDashboard);
            }
            catch (Exception ex)
            {
                _log.AddExceptionLog("Edit Exception", ex);

                await Services.PopupManager.ShowAlert(this, Shared.Strings.Message_Title_UnexpectedError, string.Format(Shared.Strings.Message_Description_UnexpectedError, ex.Message), Shared.Strings.Message_Button_Ok);
                return;
            }
        }
        #endregion Methods
    }

}
