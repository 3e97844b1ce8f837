using SyreBex.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Components;
using TelemetryRendering.Editor;

namespace TelemetryRendering.Layouts
{
    /// <summary>
    /// Common methods for interfacing with a render layout, both desktop and web versions.  Declaring them here means
    /// they can be called at RenderLayout level where they're not type safe
    /// </summary>
    public interface IRenderLayoutHelper
    {
        /// <summary>
        /// Events the layout raises to the hosting form or page.
        /// </summary>
        event EventHandler<EditorBarClickEventArgs> OnEditorBar_Click;
        event EventHandler<OnComponentClickedEventArgs> OnComponentClicked;
        event EventHandler<OnComponentChangedEventArgs> OnComponentChanged;
        event EventHandler OnAudioPlaybackRequired;
        event EventHandler OnLayoutItemsChanged;
        event EventHandler<OnPageLoadedEventArgs> OnPageLoad;
        event EventHandler OnOrientationChanged;
        /// <summary>
        /// Gets the components on the current page.
        /// </summary>
        List<IComponent> GetComponents();
        IComponent Editor_SelectedComponent { get; }
        /// <summary>
        /// Turns shift alerts by background flash and by sound on or off.
        /// </summary>
        void SetOptions(bool bAllowBackgroundShiftAlerts, bool bAllowAudioShiftAlerts);

        /// <summary>
        /// Call this every time the window size changes
        /// </summary>
        void Resize(int baseCanvasWidth, int baseCanvasHeight, int scaledCanvasWidth, int scaledCanvasHeight, float canvasScale);

        /// <summary>
        /// Query whether the editor bar has been clicked. Can then show the appropriate function
        /// </summary>
        bool IsEditorBarClicked(int unscaledMouseX, int unscaledMouseY);

        /// <summary>
        /// Pass click events through from the form/page to this class.  Is passed the unscaled X and Y position
        /// </summary>
        bool HandleClick(int mouseX, int mouseY, bool bIsLeftDoubleClick);

        /// <summary>
        /// Pass drag events through from the form to this class
        /// </summary>
        /// <returns>true if the canvas needs redraw</returns>
        bool HandleDragging(int clickX, int clickY, int deltaX, int deltaY);

        /// <summary>
        /// Invoked when dragging has finished, i.e. mdb_down event
        /// </summary>
        bool HandleDraggingFinished(int deltaX, int deltaY);

        /// <summary>
        /// Forces a fresh layout pass on the next render.
        /// </summary>
        void InvalidateLayout();
        /// <summary>
        /// The unit choices set how speed, temperature, pressure and fuel values are shown.
        /// </summary>
        void LoadDashboard(Dashboard dashboard, UOM_Method_Fuel uomFuel, UOM_Method_Pressure uomPressure, UOM_Method_Speed uomSpeed, UOM_Method_Temperature uomTemperature);
        void LoadDashboardPage(DashboardPage dashboardPage);
        /// <summary>
        /// Pushes a new telemetry sample to every component; call ResetDataSource to clear what
        /// they hold.
        /// </summary>
        void UpdateDatasource(Telemetry telemetry);
        void ResetDataSource();
        void HandleInterfaceOnReset();
        void Render(RenderLayoutSkiaCanvasRendererBase canvas);

        #region Editor

        /// <summary>
        /// Turns edit mode on or off for the layout.
        /// </summary>
        bool Editor_Enabled { get; set; }

        void Editor_LoadPage(Page page, UOM_Method_Fuel uomFuel, UOM_Method_Pressure uomPressure, UOM_Method_Speed uomSpeed, UOM_Method_Temperature uomTemperature);

        /// <summary>
        /// Grid step, in pixels, used for snapping while dragging when Editor_SnapToGrid is on.
        /// </summary>
        int Editor_GridSize { get; }

        void Editor_SetFullscreenState(bool bIsFullscreen);

        void Editor_ToggleAudio();

        void Editor_MoveEditorBarTo(int x, int y);

        void Editor_SetGridSize(int size);

        bool Editor_SnapToGrid { get; set; }

        Page Editor_CurrentPage { get; }

        /// <summary>
        /// Adds a component of the given type; the second overload passes component-specific start
        /// values, such as those from Editor_CreateDefaultComponentParams.
        /// </summary>
        IComponent Editor_AddComponent(PageComponentTypes componentType);
        IComponent Editor_AddComponent(PageComponentTypes componentType, object componentParams);

        /// <summary>
        /// Components are addressed by their ComponentID.
        /// </summary>
        void Editor_DeleteComponent(Guid pageComponentID);

        void Editor_ClearSelection();
        void Editor_SelectComponent(Guid pageComponentID);

        EditableComponentProperties Editor_GetComponentProperties(IComponent component);
        void Editor_SetComponentProperties(IComponent component, EditableComponentProperties properties);

        EditablePageProperties Editor_GetPageProperties();
        void Editor_SetPageProperties(EditablePageProperties props);

        /// <summary>
        /// Handle undo
        /// </summary>
        void Editor_Undo();
        /// <summary>
        /// Handle redo
        /// </summary>
        void Editor_Redo();

        /// <summary>
        /// Carries out a keyboard shortcut on the current selection.
        /// </summary>
        void Editor_HandleShortcut(EditorShortcutFunction func);

        /// <summary>
        /// These change the drawing order, which decides which component draws on top.
        /// </summary>
        void Editor_BringComponentToFront(Guid componentID);
        void Editor_SendComponentToBack(Guid componentID);

        /// <summary>
        /// Round-trips the page as JSON; Editor_DeserialisePage returns false when the page can't
        /// be loaded.
        /// </summary>
        SerialisePageResult Editor_SerialisePage();
        bool Editor_DeserialisePage(string pageJson);

        #endregion
    }
}
