/*
 * Runs a full-screen layout editor for a telemetry dashboard page. It loads a Page into the
 * rendering helper's editor and, when an interface reader is supplied, feeds it live telemetry so
 * components preview real values. Clicks on the editor bar become popup-driven actions: adding,
 * removing and selecting components, snapping, editing component or page properties, saving,
 * closing, undo, redo and audio. The dialog methods share _bSuspendTelemetryUpdates, setting it
 * while they are open and clearing it in finally blocks. _originalPageJSON is a serialized
 * snapshot taken on first appearance, and SaveChangesIfRequired compares against it to detect
 * changes. OnAppearing subscribes to events and starts the reader, and OnDisappearing undoes this
 * in the same pairs, so the two must stay symmetric.
 */
using SyreBex.AppLogging;
using SelroLix.Shared.Logging;
using LanteTor.Models;
using LanteTor.Services;
using LanteTor.Shared;
using LanteTor.Shared.Enums;
using LanteTor.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryRendering;
using TelemetryRendering.Components;
using TelemetryRendering.Components.Internal;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppResources = LanteTor.Shared.Strings;
using Page = TelemetryRendering.Layouts.Page;

namespace LanteTor.Views.Editor
{
    public partial class LayoutEditorPage : RenderCompatiblePageBase
    {
        /// <summary>
        /// Built in the constructor before InitializeComponent and bound as BindingContext; it
        /// tracks the editor's pixel size and the orientation the page needs, and drives the
        /// orientation warning.
        /// </summary>
        LayoutEditorPageViewModel _viewModel = null;
        /// <summary>
        /// May be null; in that case no telemetry events are subscribed and the editor shows
        /// components without live values.
        /// </summary>
        IInterfaceReader _interfaceReader = null;
        /// <summary>
        /// Used only to persist the page through Update when saving.
        /// </summary>
        EditorSyncHelper _editorHelper = null;

        /// <summary>
        /// Component types offered in the add-component action sheet, filtered and sorted by
        /// display name in the constructor.
        /// </summary>
        List<SelectableEnum<PageComponentTypes>> _componentTypes = null;
        /// <summary>
        /// Grid sizes offered by SnapTo; an entry of 0 turns snapping off rather than setting a
        /// zero grid.
        /// </summary>
        List<SelectableSnapToSize> _snapToSizes = null;
        /// <summary>
        /// Most recent telemetry frame that was passed to the helper; written only by
        /// _interfaceReader_OnUpdateUI.
        /// </summary>
        Telemetry _lastTelemetry = null;

        /// <summary>
        /// Serialized form of the editor's page as first loaded; set once and compared
        /// string-for-string in SaveChangesIfRequired to decide whether to prompt.
        /// </summary>
        string _originalPageJSON = null;
        /// <summary>
        /// Page being edited. A null value makes OnAppearing create a new blank page, and
        /// OnDisappearing replaces it with the editor's current page so a later OnAppearing reloads
        /// the edits.
        /// </summary>
        Page _page = null;
        public Page UpdatedPage { get; private set; }

        /// <summary>
        /// Passed to SelectablePage when saving, alongside the page itself.
        /// </summary>
        bool _bIsUserPage = true;
        /// <summary>
        /// While true, incoming telemetry frames are dropped. The property, page, save and
        /// selected-component dialogs set it and clear it in their finally blocks, including on
        /// early return and exception.
        /// </summary>
        bool _bSuspendTelemetryUpdates = false;
        ILog _log = LogFactory.CreateLogger(LogCategory.General, "LayoutEditorPage");

        /// <summary>
        /// The orientation passed to the view model comes from the page, or is the enum default
        /// when page is null; the real orientation of a new page is only known once OnAppearing
        /// sizes it.
        /// </summary>
        public LayoutEditorPage(EditorSyncHelper editorHelper, Page page, IInterfaceReader interfaceReader, bool bIsUserPage)
        {
            _viewModel = new LayoutEditorPageViewModel(page == null ? default : page.PageOrientation);
            InitializeComponent();
            BindingContext = _viewModel;

            _editorHelper = editorHelper;
            _interfaceReader = interfaceReader;
            _bIsUserPage = bIsUserPage;
            _page = page;

            // Snap choices are 0, 10, 20 and 50; the view model built for each supplies the Name
            // shown in the sheet.
            _snapToSizes = new List<SelectableSnapToSize>();
            _snapToSizes.Add(new SelectableSnapToSize(0));
            _snapToSizes.Add(new SelectableSnapToSize(10));
            _snapToSizes.Add(new SelectableSnapToSize(20));
            _snapToSizes.Add(new SelectableSnapToSize(50));

            // Builds the add-menu list from every PageComponentTypes value except None, Flag and
            // any value whose numeric value is 1000 or more.
            _componentTypes = new List<SelectableEnum<PageComponentTypes>>();
            foreach(PageComponentTypes componentType in Enum.GetValues(typeof(PageComponentTypes)))
            {
                if(componentType == PageComponentTypes.None)
                    continue;
                if((int)componentType >= 1000)
                    continue;
                if(componentType == PageComponentTypes.None)
                    continue;
                if (componentType == PageComponentTypes.Flag)
                    continue;

                _componentTypes.Add(new SelectableEnum<PageComponentTypes>(componentType));
            }

            // Sorting by Name gives the add-component sheet alphabetical order regardless of enum
            // declaration order.
            _componentTypes = _componentTypes.OrderBy((e) => e.Name).ToList();   
        }

        protected override void OnAppearing()
        {
            // Editor dimensions are pushed to the view model before Initialise so the layout uses
            // the page's current size.
            _viewModel.UpdateEditorDimensions((int)Width, (int)Height);
            Initialise(gridSkiaContainer, glview, ShiftAlertOptions.BackgroundOnly);

            // The four handlers attached here are removed one-for-one in OnDisappearing; without
            // that pairing, each reappearance would add another subscription and fire every
            // handler repeatedly.
            _helper.Editor_Enabled = true;
            _helper.OnLayoutItemsChanged += _layoutHelper_OnLayoutItemsChanged;
            _helper.OnComponentClicked += _layoutHelper_OnComponentClicked;
            _helper.OnComponentChanged += _layoutHelper_OnComponentChanged;
            _helper.OnEditorBar_Click += _layoutHelper_OnEditorBar_Click;

            if (_page == null)
            {
                // A new page is always landscape-shaped from the GL view: for a view of 400 by 800
                // the page is created as 800 by 400. The view model's required orientation is then
                // taken from that page.
                _page = new Page("New Page", Math.Max((int)glview.Width, (int)glview.Height), Math.Min((int)glview.Width, (int)glview.Height));
                _viewModel.RequiredOrientation = _page.PageOrientation;
            }

            // The editor receives the account's fuel, pressure, speed and temperature units so
            // unit-dependent components render in the user's settings.
            _helper.Editor_LoadPage(_page, App.Account.Settings.UOM_Fuel, App.Account.Settings.UOM_Pressure, 
                App.Account.Settings.UOM_Speed, App.Account.Settings.UOM_Temperature);

            // The snapshot is taken from the editor's loaded page rather than from _page, so later
            // comparisons serialize the same object type. Because it is only taken while null,
            // reappearing after a disappear keeps the first snapshot and unsaved edits still count
            // as changes.
            if (_originalPageJSON == null)
                _originalPageJSON = (_page == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(_helper.Editor_CurrentPage));

            // No preview reader is given where the tree has none (GetEditorSyncHelper); the
            // editor then runs without live values.
            if (_interfaceReader != null)
            {
            // The reader is started only after the page is loaded, so the first UpdateDatasource
            // call has a page to update.
            _interfaceReader.OnUpdateUI += _interfaceReader_OnUpdateUI;
            _interfaceReader.OnReset += _interfaceReader_OnReset;
            _interfaceReader.Start();
            }

            // Places the editor bar at the left edge, 100 units below half the page's design
            // height.
            _helper.Editor_MoveEditorBarTo(0, _helper.Editor_CurrentPage.HalfDesignHeight + 100);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Capturing the editor's current page here is what lets the next OnAppearing reload
            // the page with its edits instead of the page passed to the constructor.
            _page = _helper.Editor_CurrentPage;
            _helper.OnLayoutItemsChanged -= _layoutHelper_OnLayoutItemsChanged;
            _helper.OnComponentClicked -= _layoutHelper_OnComponentClicked;
            _helper.OnComponentChanged -= _layoutHelper_OnComponentChanged;
            _helper.OnEditorBar_Click -= _layoutHelper_OnEditorBar_Click;
            if (_interfaceReader != null)
            {
            _interfaceReader.OnUpdateUI -= _interfaceReader_OnUpdateUI;
            _interfaceReader.OnReset -= _interfaceReader_OnReset;
            // Unsubscribing before Stop means no further UI updates reach this page after it has
            // gone.
            _interfaceReader.Stop();
            }

            base.OnDisappearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Keeps the view model's editor dimensions in step with every size change, not only
            // the one at first appearance.
            _viewModel.UpdateEditorDimensions((int)Width, (int)Height);
        }

        private void _layoutHelper_OnComponentChanged(object sender, OnComponentChangedEventArgs e)
        {
        }

        private async void _layoutHelper_OnComponentClicked(object sender, OnComponentClickedEventArgs e)
        {
            // Only a click on a component's properties box opens the editor; Handled takes the
            // editor's result, which is assigned after the awaited dialog finishes.
            if (e.ClickRegion.HasFlag(ComponentClickRegion.PropertiesBox))
                e.Handled = await OpenComponentPropertyEditor(e.Component);
        }

        private void _layoutHelper_OnLayoutItemsChanged(object sender, EventArgs e)
        {
        }

        private async void _layoutHelper_OnEditorBar_Click(object sender, EditorBarClickEventArgs e)
        {
            var screenLocation = new System.Drawing.Point(
                (int)(glview.X + _helper.EditorBar.X + e.ClickX + 8),
                (int)(glview.Y + _helper.EditorBar.Y + e.ClickY + 30));

            // Each editor bar function maps to one action; Undo, Redo and ToggleAudio call the
            // helper synchronously while the rest await popups.
            switch (e.Function)
            {
                case EditorBarFunction.AddComponent:
                    await AddComponent();
                    break;
                case EditorBarFunction.RemoveComponent:
                    await RemoveSelectedComponent();
                    break;
                case EditorBarFunction.ChangeSnapTo:
                    await SnapTo();
                    break;
                case EditorBarFunction.SelectExistingComponent:
                    await SelectExistingComponent();
                    break;
                case EditorBarFunction.EditComponent:
                    await EditSelectedComponent();
                    break;
                case EditorBarFunction.EditPage:
                    await EditPageProperties();
                    break;
                case EditorBarFunction.SavePage:
                    await SaveChangesIfRequired(true);
                    break;
                case EditorBarFunction.Close:
                    // Close navigates back only when SaveChangesIfRequired returns true: the page
                    // was saved, the user chose not to save, or nothing changed. A dismissed
                    // prompt or a failed save keeps the editor open.
                    if (!await SaveChangesIfRequired(false))
                        return;

                    await AppNav.Return();
                    break;
                case EditorBarFunction.Undo:
                    _helper.Editor_Undo();
                    break;
                case EditorBarFunction.Redo:
                    _helper.Editor_Redo();
                    break;
                case EditorBarFunction.ToggleAudio:
                    _helper.Editor_ToggleAudio();
                    break;
            }
        }

        private void _interfaceReader_OnUpdateUI(object sender, TelemetryUpdatedEventArgs e)
        {
            // Frames are dropped while a dialog has suspended updates or while any Rg popup is on
            // the stack, so the layout is not refreshed underneath an open popup.
            if (_bSuspendTelemetryUpdates)
                return;

            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                return;

            _helper.UpdateDatasource(e.Telemetry);
            // The frame is stored only after it has been applied, so _lastTelemetry is always the
            // last frame the helper actually received.
            _lastTelemetry = e.Telemetry;
        }

        private void _interfaceReader_OnReset(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns false for a null component, null properties, a popup that fails to show, or an
        /// exception. Returns true when the dialog is cancelled or not completed. After the edits
        /// are applied, it returns bHandled, which is true unless the component's runtime type is
        /// exactly EmptyParams.
        /// </summary>
        private async Task<bool> OpenComponentPropertyEditor(IComponent component)
        {
            bool bHandled = false;
            if (component == null)
                return bHandled;

            try
            {
                // Holds the views stacked in the properties dialog: the common view is inserted
                // first, then at most one type-specific view.
                var widgets = new List<ContentView>();

                var props = _helper.Editor_GetComponentProperties(component);
                if (props == null)
                    return false;

                // The first matching type check wins, so a component matching several gets only
                // the earlier view; for example, ValueBar is tested before ValueIndicator. A
                // component matching none gets only the common view.
                if (component.GetType() != typeof(TelemetryRendering.Layouts.ComponentParams.EmptyParams))
                {
                    if (component is TelemetryRendering.Components.RPMIndicator.AnalogSpeedo)
                        widgets.Add(new Editor.RPMIndicator.AnalogSpeedoParamsView(props));
                    else if (component is TelemetryRendering.Components.RPMIndicator.AnalogTacho)
                        widgets.Add(new Editor.RPMIndicator.AnalogTachoParamsView(props));
                    else if (component is TelemetryRendering.Components.Background.Shape)
                        widgets.Add(new Editor.Shape.ShapeParamsView(props));
                    else if (component is TelemetryRendering.Components.BrakeTemps)
                        widgets.Add(new Editor.BrakeTemp.BrakeTempParamsView(props));
                    else if (component is TelemetryRendering.Components.DataGrid.DataGrid)
                        widgets.Add(new Editor.DataGrid.DataGridParamsView(props));
                    else if (component is TelemetryRendering.Components.Driver.DriverAids)
                        widgets.Add(new Editor.Driver.DriverAidsParamsView(props));
                    else if (component is TelemetryRendering.Components.Driver.TBCGauge)
                        widgets.Add(new Editor.Driver.DriverInputParamsView(props));
                    else if (component is TelemetryRendering.Components.Gauge.FuelGauge || component is TelemetryRendering.Components.Gauge.OilGauge || component is TelemetryRendering.Components.Gauge.WaterGauge)
                        widgets.Add(new Editor.Gauge.GaugeParamsView(props));
                    else if (component is TelemetryRendering.Components.Gauge.FuelLevelGauge)
                        widgets.Add(new Editor.Gauge.FuelLevelGaugeParamsView(props));
                    else if (component is TelemetryRendering.Components.GMeter)
                        widgets.Add(new Editor.GMeter.GMeterParamsView(props));
                    else if (component is TelemetryRendering.Components.LapTiming.LapTiming)
                        widgets.Add(new Editor.LapTiming.LapTimingParamsView(props));
                    else if (component is TelemetryRendering.Components.RPMIndicator.RPMIndicator)
                        widgets.Add(new Editor.RPMIndicator.RPMIndicatorParamsView(props));
                    else if (component is TelemetryRendering.Components.SessionTiming.SessionTiming)
                        widgets.Add(new Editor.SessionTiming.SessionTimingParamsView(props));
                    else if (component is TelemetryRendering.Components.ShiftIndicator.ShiftIndicator)
                        widgets.Add(new Editor.ShiftIndicator.ShiftIndicatorParamsView(props));
                    else if (component is TelemetryRendering.Components.SteeringIndicator.SteeringIndicator)
                        widgets.Add(new Editor.Driver.SteeringIndicatorParamsView(props));
                    else if (component is TelemetryRendering.Components.SuspensionWear)
                        widgets.Add(new Editor.Suspension.SuspensionWearParamsView(props));
                    else if (component is TelemetryRendering.Components.Text)
                        widgets.Add(new Editor.Text.TextParamsView(props));
                    else if (component is TelemetryRendering.Components.TyreTempsAndWear)
                        widgets.Add(new Editor.TyreTempsAndWear.TyreTempsAndWearParamsView(props));
                    else if (component is TelemetryRendering.Components.TrackMapping.TrackMap)
                        widgets.Add(new Editor.TrackMap.TrackMapParamsView(props));
                    else if (component is TelemetryRendering.Components.ValueIndicator.ValueBar)
                        widgets.Add(new Editor.ValueIndicator.ValueBarParamsView(props));
                    else if (component is TelemetryRendering.Components.ValueIndicator.ValueIndicator)
                        widgets.Add(new Editor.ValueIndicator.ValueIndicatorParamsView(props));
                    
                    bHandled = true;
                }

                // Suspension starts only after the widgets are built, and the finally block below
                // clears it on every exit path, including the early returns.
                _bSuspendTelemetryUpdates = true;

                var commonParamView = new Editor.Common.CommonParamsView(props);
                // With a type-specific widget, such as the single view for a Text component,
                // common settings go in the footer; with none, they appear as the main properties.
                commonParamView.ViewModel.ShowInFooter = widgets.Count > 0;
                commonParamView.ViewModel.ShowInProperties = widgets.Count == 0;

                widgets.Insert(0, commonParamView);

                var commonParamsWidgetView = new Editor.Common.CommonParamsWidgetView(commonParamView.ViewModel);
                var page = new ComponentPropertiesPage(commonParamsWidgetView, widgets);
                // The views were built over the same props object, and only after the user
                // completes and confirms the dialog is that object written back to the component.
                if (!await PopupManager.ShowPageAsPopup(page))
                    return false;

                if (!page.Result || !page.Completed)
                    return true;

                _helper.Editor_SetComponentProperties(component, props);
            }
            catch (Exception e)
            {
                // Any failure while building or showing the dialog is logged, shown to the user
                // with the exception message, and reported as not handled.
                _log.AddExceptionLog("OpenComponentPropertyEditor Exception", e);
                await PopupManager.ShowAlert(this, AppResources.Message_Title_UnexpectedError, string.Format(AppResources.Message_Description_UnexpectedError, e.Message), AppResources.Message_Button_Ok);
                return false;
            }
            finally
            {
                _bSuspendTelemetryUpdates = false;
            }

            return bHandled;
        }

        private async Task EditPageProperties()
        {
            // The current properties are read before the try block, so an exception from this call
            // is not caught by the handler below.
            EditablePageProperties existingProperties = _helper.Editor_GetPageProperties();
            try
            {
                _bSuspendTelemetryUpdates = true;
                // The false argument opens the page properties dialog for an existing page;
                // nothing changes unless it shows, completes, confirms and returns non-null
                // properties.
                var page = new CreateOrUpdatePage(existingProperties, false);
                if (!await PopupManager.ShowPageAsPopup(page))
                    return;
                if (!page.Result || !page.Completed)
                    return;
                if (page.PageProperties == null)
                    return;

                _helper.Editor_SetPageProperties(page.PageProperties);
                // After the properties are applied, the view model's required orientation follows
                // the page's new orientation.
                _viewModel.RequiredOrientation = page.PageProperties.PageOrientation;
            }
            catch (Exception e)
            {
                _log.AddExceptionLog("EditPageProperties Exception", e);
                await PopupManager.ShowAlert(this, AppResources.Message_Title_UnexpectedError, string.Format(AppResources.Message_Description_UnexpectedError, e.Message), AppResources.Message_Button_Ok);
                return;
            }
            finally
            {
                _bSuspendTelemetryUpdates = false;
            }
        }

        /// <summary>
        /// Returns true when the page was saved, when the user declined to save, or when nothing
        /// changed. Returns false on a dismissed prompt, an exception, or an Update failure. With
        /// bForceSave, the change check and prompt are skipped.
        /// </summary>
        private async Task<bool> SaveChangesIfRequired(bool bForceSave)
        {
            bool bSave = bForceSave;

            // If not forced, check if there are any changes
            if (bForceSave == false)
            {
                try
                {
                    _bSuspendTelemetryUpdates = true;
                    // Any difference between the current serialized page and the snapshot counts
                    // as a change. When the strings are equal, bSave stays false and the method
                    // returns true without prompting.
                    if (Newtonsoft.Json.JsonConvert.SerializeObject(_helper.Editor_CurrentPage) != _originalPageJSON)
                    {
                        var action = await PopupManager.ShowActionSheet(this, TelemetryRendering.Strings.Editor_Prompt_SaveChanges_Header,
                            TelemetryRendering.Strings.Editor_Prompt_SaveChanges_PageDescription,
                            new List<string>()
                            {
                                AppResources.Message_Button_Yes,
                                AppResources.Message_Button_No
                            });

                        // Any answer other than Yes or No, such as dismissing the sheet, returns
                        // false, which stops the Close action from navigating away.
                        if (action == AppResources.Message_Button_Yes)
                            bSave = true;
                        else if (action == AppResources.Message_Button_No)
                            bSave = false;
                        else
                            return false;
                    }
                }
                catch (Exception e)
                {
                    _log.AddExceptionLog("SaveChangesIfRequired(detect changes) Exception", e);
                    await PopupManager.ShowAlert(this, TelemetryRendering.Strings.Editor_Prompt_SaveChanges_Header,
                        string.Format(AppResources.Message_Description_UnexpectedError, e.Message), AppResources.Message_Button_Ok);
                    return false;
                }
                finally
                {
                    _bSuspendTelemetryUpdates = false;
                }
            }

            // Do actual save
            if (bSave)
            {
                var page = _helper.Editor_CurrentPage;
                try
                {
                    _bSuspendTelemetryUpdates = true;

                    // The page is wrapped with the user-page flag, and Update reports success in
                    // Item1 and an optional message in Item2. A false Item1 shows that message, or
                    // a fixed fallback text when it is null.
                    var selectablePage = new SelectablePage(page, _bIsUserPage);
                    var result = await _editorHelper.Update(selectablePage);
                    if (result.Item1 == false)
                    {
                        await PopupManager.ShowAlert(this, AppResources.Message_Title_UnexpectedError,
                            result.Item2 ?? "An unexpected error occured saving!", AppResources.Message_Button_Close);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    _log.AddExceptionLog("SaveChangesIfRequired(update cloud) Exception", e);
                    await PopupManager.ShowAlert(this, AppResources.Message_Title_UnexpectedError, string.Format(AppResources.Message_Description_UnexpectedError, e.Message), AppResources.Message_Button_Ok);
                    return false;
                }
                finally
                {
                    _bSuspendTelemetryUpdates = false;
                }
            }

            return true;
        }

        private async Task AddComponent()
        {
            // Each action carries its SelectableEnum as Value so the chosen type can be recovered
            // by a cast after the sheet closes.
            var entries = _componentTypes.Select((e) => new SelectableAction(e, e.Name)).ToList();
            var action = await PopupManager.ShowActionSheet(this, AppResources.Editor_Title_AddComponent, null, entries);
            if (action == null)
                return;

            var selectionEnum = action.Value as SelectableEnum<PageComponentTypes>;
            if (selectionEnum == null)
                return;

            IComponent component = null;
            // DataGrid gets a second sheet of six templates, each supplying starting parameters
            // and, for all but the empty template, a default size.
            if (selectionEnum.EnumValue == PageComponentTypes.DataGrid)
            {
                // Special case for datagrids - allow user to select a template
                var templateActions = new List<SelectableAction>()
                {
                    new SelectableAction(new DataGridTemplateSelection(TelemetryRendering.Components.DataGrid.DataGrid.GetDefaultParams_Empty()), AppResources.Editor_DataGrid_SelectTemplateName_Empty),
                    new SelectableAction(new DataGridTemplateSelection(TelemetryRendering.Components.DataGrid.DataGrid.GetDefaultParams_FuelUsageGrid(640), 240, 640), AppResources.Editor_DataGrid_SelectTemplateName_FuelUsage),
                    new SelectableAction(new DataGridTemplateSelection(TelemetryRendering.Components.DataGrid.DataGrid.GetDefaultParams_SessionStatistics(), 280, 340), AppResources.Editor_DataGrid_SelectTemplateName_SessionStatistics),
                    new SelectableAction(new DataGridTemplateSelection(TelemetryRendering.Components.DataGrid.DataGrid.GetDefaultParams_TrackConditions(), 360, 180), AppResources.Editor_DataGrid_SelectTemplateName_TrackConditions),
                    new SelectableAction(new DataGridTemplateSelection(TelemetryRendering.Components.DataGrid.DataGrid.GetDefaultParams_TyrePressures(), 360, 180), AppResources.Editor_DataGrid_SelectTemplateName_TyrePressures),
                    new SelectableAction(new DataGridTemplateSelection(TelemetryRendering.Components.DataGrid.DataGrid.GetDefaultParams_TyreTemps(), 640, 180), AppResources.Editor_DataGrid_SelectTemplateName_TyreTemperatures)
                };
                var templateAction = await PopupManager.ShowActionSheet(this, AppResources.Editor_DataGrid_SelectTemplate_Title, AppResources.Editor_DataGrid_SelectTemplate_Description, templateActions);
                if (templateAction == null)
                    return;

                var templateSelection = templateAction?.Value as DataGridTemplateSelection;
                if (templateSelection == null)
                    return;

                component = _helper.Editor_AddComponent(selectionEnum.EnumValue, templateSelection.ComponentParams);
                // When both defaults are present, the new component's width and height are
                // overwritten through a GetProperties and SetProperties round trip, replacing the
                // size given on creation.
                if (templateSelection.DefaultWidth != null && templateSelection.DefaultHeight != null)
                {
                    var props = component.GetProperties();
                    props.Width = templateSelection.DefaultWidth.Value;
                    props.Height = templateSelection.DefaultHeight.Value;
                    component.SetProperties(props);
                }
            }
            else
            {
                component = _helper.Editor_AddComponent(selectionEnum.EnumValue);
            }

            // A type no component is made for (Image) adds nothing.
            if (component == null)
                return;

            // Components with custom properties open the property editor immediately. That editor
            // handles telemetry suspension itself, since this method does not set the flag.
            if (component.Editor_HasCustomProperties)
                await OpenComponentPropertyEditor(component);
        }

        /// <summary>
        /// Works on the component selected in the editor when the bar was clicked; with none
        /// selected it shows an alert and stops.
        /// </summary>
        private async Task EditSelectedComponent()
        {
            var component = _helper.Editor_SelectedComponent;

            try
            {
                _bSuspendTelemetryUpdates = true;

                if (component == null)
                {
                    await PopupManager.ShowAlert(this, AppResources.Editor_Title_MustSelectComponent, AppResources.Editor_Description_MustSelectComponent, AppResources.Message_Button_Close);
                    return;
                }

                var option = await PopupManager.ShowActionSheet(this, AppResources.Editor_Title_ComponentOptions,
                    AppResources.Editor_Description_ComponentOptions, new List<string>()
                {
                    AppResources.Editor_ComponentOption_Edit,
                    AppResources.Editor_ComponentOption_BringToFront,
                    AppResources.Editor_ComponentOption_SendToBack
                });

                // A dismissed sheet matches none of the three options, so nothing happens. Z-order
                // changes use the component's ID rather than the instance.
                if (option == AppResources.Editor_ComponentOption_Edit)
                    await OpenComponentPropertyEditor(component);
                else if (option == AppResources.Editor_ComponentOption_BringToFront)
                    _helper.Editor_BringComponentToFront(component.ComponentID);
                else if (option == AppResources.Editor_ComponentOption_SendToBack)
                    _helper.Editor_SendComponentToBack(component.ComponentID);
            } 
            catch (Exception e)
            {
                _log.AddExceptionLog("EditSelectedComponent Exception", e);
                await PopupManager.ShowAlert(this, AppResources.Editor_Title_ComponentOptions, string.Format(AppResources.Message_Description_UnexpectedError, e.Message), AppResources.Message_Button_Ok);
            }
            finally
            {
                _bSuspendTelemetryUpdates = false;
            }
        }

        /// <summary>
        /// Deletes the selected component only after an OK confirmation; the component is formatted
        /// into the confirmation text through its string form.
        /// </summary>
        private async Task RemoveSelectedComponent()
        {
            var component = _helper.Editor_SelectedComponent;

            try
            {
                _bSuspendTelemetryUpdates = true;

                if (component == null)
                {
                     await PopupManager.ShowAlert(this, AppResources.Editor_Title_MustSelectComponent, AppResources.Editor_Description_MustSelectComponent, AppResources.Message_Button_Close);
                    return;
                }

                // ShowAlert with two buttons returns whether the first (OK) was chosen; Cancel or
                // dismissal leaves the component in place.
                bool bConfirm = await PopupManager.ShowAlert(this, AppResources.Editor_Title_DeleteComponent,
                    string.Format(AppResources.Editor_Description_DeleteComponent, component),
                    AppResources.Message_Button_Ok, AppResources.Message_Button_Cancel);
                if (!bConfirm)
                    return;

                _helper.Editor_DeleteComponent(component.ComponentID);
            }
            catch (Exception e)
            {
                _log.AddExceptionLog("RemoveSelectedComponent Exception", e);
                await PopupManager.ShowAlert(this, AppResources.Editor_Title_DeleteComponent, string.Format(AppResources.Message_Description_UnexpectedError, e.Message), AppResources.Message_Button_Ok);
            }
            finally
            {
                _bSuspendTelemetryUpdates = false;
            }
        }

        /// <summary>
        /// Applies the chosen snap size. For example, picking 20 turns snapping on with a grid of
        /// 20, and picking 0 turns snapping off and also sets the grid size to 0.
        /// </summary>
        private async Task SnapTo()
        {
            var entries = _snapToSizes.Select((e) => new SelectableAction(e, e.Name)).ToList();
            var action = await PopupManager.ShowActionSheet(this, AppResources.Editor_Title_SnapTo, null, entries);
            if (action == null)
                return;

            var selectionSize = action.Value as SelectableSnapToSize;
            if (selectionSize == null)
                return;

            _helper.Editor_SnapToGrid = (selectionSize.SnapToSize > 0);
            _helper.Editor_SetGridSize(selectionSize.SnapToSize);
        }

        private async Task SelectExistingComponent()
        {
            // The editor bar is itself among the helper's components and is excluded, so only page
            // components can be chosen. With none left, no sheet is shown.
            var components = _helper.GetComponents().Where((e) => !(e is EditorBar)).ToList();
            if (components == null || components.Count == 0)
                return;

            var entries = components.Select((e) => new SelectableAction(e, e.Editor_ComponentName)).ToList();
            var action = await PopupManager.ShowActionSheet(this, AppResources.Editor_Title_SelectComponent, null, entries);
            if (action == null)
                return;

            var selectedComponent = action.Value as IComponent;
            if (selectedComponent == null)
                return;

            // Selection goes through the component's ID, so the editor selects its own instance
            // with that ID.
            _helper.Editor_SelectComponent(selectedComponent.ComponentID);
        }

        private void HideWarning_Clicked(object sender, EventArgs e)
        {
            // Bound to the warning's hide control; only the view model state changes, and the
            // page's orientation is not altered.
            _viewModel.HideOrientationWarning();
        }
    }
}
