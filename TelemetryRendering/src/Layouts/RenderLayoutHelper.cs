using System;
using System.Collections.Generic;
using System.Linq;
using SyreBex.Enums;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryRendering.ComponentHelpers;
using TelemetryRendering.Components;
using TelemetryRendering.Components.Internal;
using TelemetryRendering.Drawing;
using TelemetryRendering.Editor;
using TelemetryRendering.Layouts.Default;
using TelemetryRendering.LayoutEntities;
using Newtonsoft.Json;

namespace TelemetryRendering.Layouts
{
    /// <summary>
    /// Can be used to render custom layouts designed with the layout editor tool
    /// </summary>
    /// <remarks>
    /// It can also be used as a helper to position and scale custom defined layouts
    /// </remarks>
    public class RenderLayoutHelper : IRenderLayoutHelper
    {
        /// <summary>
        /// Base size of the canvas (full screen). Use Resize to update Canvas info based on screen size
        /// </summary>
        /// <remarks>
        ///  NOTE - This is NOT the final size used to render - it is always scaled up to MatchInternalCanvasSize
        ///         The small base size here saves memory allocation (960*640 instead of 3840×2160)
        /// </remarks>
        private class CanvasInfo
        {
            /// <summary>
            /// Base size without scaling
            /// Note: This is not the size the RenderLayoutHelper will actually render at!
            /// </summary>
            public SKSize CanvasSize { get; private set; } = new SKSize(960, 640);
            /// <summary>
            /// Truncates toward zero, so a fractional base size loses its fraction when compared
            /// with a page's design size.
            /// </summary>
            public int Width { get { return (int)CanvasSize.Width; } }
            public int Height { get { return (int)CanvasSize.Height; } }
            /// <summary>
            /// Contains the size of the canvas after it has been scaled to the device physical resolution
            /// Canvas is NOT scaled if the ScaledCanvasSize is equal to CanvasSize
            /// </summary>
            public SKSize CanvasSizeScaled  { get; private set; } = new SKSize(960, 640);
            public int ScaledWidth { get { return (int)CanvasSizeScaled.Width; } }
            public int ScaledHeight { get { return (int)CanvasSizeScaled.Height; } }
            /// <remarks>
            /// Used for interface click handling to account for scaled updated canvas sizes
            /// </remarks>
            public float CanvasScale { get; private set; } = 1f;

            /// <summary>
            /// Replaces all three values together; the base size is what pages are resized to at
            /// runtime, the scaled size is what components are laid out in, and the scale maps
            /// input coordinates into that scaled space.
            /// </summary>
            public void Update(int baseCanvasWidth, int baseCanvasHeight, int scaledCanvasWidth, int scaledCanvasHeight, float canvasScale)
            {
                CanvasSize = new SKSize(baseCanvasWidth, baseCanvasHeight);
                CanvasSizeScaled = new SKSize(scaledCanvasWidth, scaledCanvasHeight);
                CanvasScale = canvasScale;
            }
        }

        /// <summary>
        /// Internal details about the current canvas (physical device size)
        /// </summary>
        private CanvasInfo _canvasInfo = new CanvasInfo();

        /// <summary>
        /// Used to stop updates occurring for draw operations when there is nothing to draw
        /// </summary>
        private decimal _lastValueSample = 0;
        /// <summary>
        /// Used to stop updates occurring for draw operations when there is nothing to draw
        /// </summary>
        private SKSize _lastValueSize = new SKSize(96, 0);
        /// <summary>
        /// Holds a reference to the last telemetry object processed for datasources
        /// </summary>
        private TelemetryEngine.Telemetry.Telemetry _telemetry = null;

        /// <summary>
        /// Instance of the currently loaded dashboard
        /// </summary>
        private Dashboard _currentDashboard = null;
        /// <summary>
        /// A dynamically created page to represent a dashboard setup wizard exe
        /// </summary>
        private Page _currentPage = null;
        /// <summary>
        /// Workspace for user manipulateable components
        /// </summary>
        private List<IComponent> _backingStore_Components = new List<IComponent>();

        /// <summary>
        /// Shared lock for background and foreground draw operations
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Editor Enabled setting before initial render
        /// </summary>
        public bool Editor_Enabled { get; set; } = false;

        /// <summary>
        /// Device Type editor setting
        /// </summary>
        public DeviceType Editor_DeviceType { get; private set; }


        /// <summary>
        /// Grid size setting for layout snapping
        /// </summary>
        public int Editor_GridSize { get; private set; } = 0;

        /// <summary>
        /// Editor snap to grid setting for control cluster
        /// </summary>
        public bool Editor_SnapToGrid { get; set; } = false;
        /// <summary>
        /// Editor snap to grid setting for control cluster
        /// </summary>
        public int Editor_SnapTo { get { 
                // With grid snapping off, moves and resizes still snap to a fixed step of 2 units;
                // with it on, a grid size of 0 is passed through unchanged.
                if(Editor_SnapToGrid)
                {
                    return Editor_GridSize;
                }
                return 2;
        } }

        /// <summary>
        /// Returns the current editor page (or null if not loaded)
        /// </summary>
        public Page Editor_CurrentPage { get { return _currentPage; } }

        /// <summary>
        /// Holds a reference to the editor bar (always on top)
        /// </summary>
        public IComponent EditorBar { get; set; } = null;


        /// <summary>
        /// Callback method used for when a page is loaded
        /// </summary>
        /// <remarks>
        /// Used to configure the client interface with the desired custom layout size
        /// </remarks>
        public event EventHandler<OnPageLoadedEventArgs> OnPageLoad;

        /// <summary>
        /// Callback method when an item in the editor bar is clicked
        /// </summary>
        public event EventHandler<EditorBarClickEventArgs> OnEditorBar_Click;

        /// <summary>
        /// Callback method used for when a component is clicked
        /// </summary>
        /// <remarks>
        /// This can be used for all kinds of stuff, in particular to bring up a config menu for
        /// a particular ELEMENT/gauge, etc
        /// </remarks>
        public event EventHandler<OnComponentClickedEventArgs> OnComponentClicked;

        /// <summary>
        /// Occurs when a component has been changed in the editor
        /// </summary>
        /// <remarks>
        /// Used by the layout editor to apply changes to a component from an external source
        /// </remarks>
        public event EventHandler<OnComponentChangedEventArgs> OnComponentChanged;

        /// <summary>
        /// Callback method used to trigger a single beep (used when shift light reaches 100% glow)
        /// </summary>
        public event EventHandler OnAudioPlaybackRequired;

        /// <summary>
        /// Callback method for when page layout items are changed to notify the editor
        /// </summary>
        public event EventHandler OnLayoutItemsChanged;

        /// <summary>
        /// Callback for orientation changes
        /// </summary>
        public event EventHandler OnOrientationChanged;

        /// <summary>
        /// The undo handler is attached before Resize runs. With no page loaded yet, Resize only
        /// records the canvas size and orientation and does not reload anything.
        /// </summary>
        public RenderLayoutHelper(int baseCanvasWidth, int baseCanvasHeight, int scaledCanvasWidth, int scaledCanvasHeight, float canvasScale, DeviceType deviceType)
        {
            Editor_DeviceType = deviceType;
            _editorUndoManager.OnUpdated += _editorUndoManager_OnUpdated;
            Resize(baseCanvasWidth, baseCanvasHeight, scaledCanvasWidth, scaledCanvasHeight, canvasScale);
        }

        /// <summary>
        /// Returns the current List of components (thread safe)
        /// Note: thease are the components used for user settings, and are a subset of the full component loaded via layout metadata.
        /// It does NOT return static/background components!
        /// </summary>
        public List<IComponent> GetComponents()
        {
            // The lock only guards reading the reference. Callers get the live list, which a page
            // load can replace and which the editor can change in place, so code that iterates it
            // should expect it to change afterwards.
            lock (_lock)
            {
                return _backingStore_Components;
            }
        }

        /// <summary>
        /// Returns the helper component that holds static data to use with components (thread safe)
        /// </summary>
        public ComponentHelpers.ComponentHelpers GetComponentHelpers()
        {
            lock (_lock)
            {
                return _backingStore_ComponentHelpers;
            }
        }

        /// <summary>
        /// Returns the background shift indicator component, if any (thread safe)
        /// </summary>
        public IComponent GetBackgroundShiftIndicator()
        {
            lock (_lock)
            {
                return _backingStore_BackgroundShiftIndicator;
            }
        }


        /// <summary>
        /// Returns whether or not the editor bar is clicked
        /// </summary>
        /// <param name="mouseX"></param>
        /// <param name="mouseY"></param>
        /// <returns></returns>
        public bool IsEditorBarClicked(int mouseX, int mouseY)
        {
            if (Editor_Enabled == false)
            {
                return false;
            }
            if (EditorBar == null)
            {
                return false;
            }
            // ! Unlike other components, we do not relativise this because the editor bar size does not need to take into account scaled canvas size
            var clickX = (int)(mouseX * _canvasInfo.CanvasScale);
            var clickY = (int)(mouseY * _canvasInfo.CanvasScale);
            return EditorBar.MouseInRegion(clickX, clickY, false).ComponentClickRegion != ComponentClickRegion.None;
        }
        /// <summary>
        /// Handles a mouse click event (relative to the input width and height which are in base units)
        /// </summary>
        public bool HandleClick(int mouseX, int mouseY, bool bIsLeftDoubleClick)
        {
            var comps = GetComponents();

            if (comps.Count == 0)
            {
                return false;
            }


            // Clicks are tested in scaled canvas units. A scale of 1.5 turns a tap at (40, 60)
            // into (60, 90).
            var clickX = (int)(mouseX * _canvasInfo.CanvasScale);
            var clickY = (int)(mouseY * _canvasInfo.CanvasScale);
            ClickTarget selectedClick = null;



            // The editor bar is hit-tested before anything else, so it always wins over the
            // components drawn beneath it, even though it is also stored at the end of the
            // component list.
            if (Editor_Enabled && EditorBar != null)
            {
                // Do NOT put in loop as we MUST catch this first!
                var mouseClickResult = EditorBar.MouseInRegion(clickX, clickY, false);
                if (mouseClickResult.ComponentClickRegion != ComponentClickRegion.None)
                {
                    selectedClick = new ClickTarget(EditorBar, mouseClickResult);
                }
            }

            // A hit on a resize box or handle of the selected component keeps that component as
            // the target. A hit on its body falls through to the overlap loop below, so repeated
            // taps can cycle through stacked components.
            if (selectedClick == null && Editor_Enabled && Editor_SelectedComponent != null)
            {
                // Do not put in loop as we need looping logic if multiple components overlap 
                var mouseClickResult = Editor_SelectedComponent.MouseInRegion(clickX,clickY, false);
                if(mouseClickResult.ComponentClickRegion != ComponentClickRegion.None)
                {
                    if (mouseClickResult.ComponentClickRegion == ComponentClickRegion.Component)
                    {
                        //keep to null - ensure we look for new click op
                        selectedClick = null;
                    }
                    else
                    {
                        // Break out and select selected component
                        selectedClick = new ClickTarget(Editor_SelectedComponent, mouseClickResult);
                    }
                }
            }

            if (selectedClick == null)
            {
                List<ClickTarget> clickTargets = new List<ClickTarget>();

                // The list runs from back to front in draw order, so the list is walked in reverse
                // to put the topmost component first in clickTargets.
                for (int i = comps.Count - 1; i >= 0; i--) // Last added goes first as it is most likely to be on top
                {
                    if (comps[i].IsHidden)
                    {
                        continue;
                    }

                    var mouseClickResult = comps[i].MouseInRegion(clickX, clickY, false);
                    if (mouseClickResult.ComponentClickRegion != ComponentClickRegion.None)
                    {
                        clickTargets.Add(new ClickTarget(comps[i], mouseClickResult));
                    }
                }

                // With nothing selected, or outside the editor, the topmost hit wins.
                if (Editor_Enabled == false || Editor_SelectedComponent == null) 
                {
                    selectedClick = clickTargets.FirstOrDefault();
                }
                else
                {
                    var selectedItem = clickTargets.Where(e=> e.Component == Editor_SelectedComponent).FirstOrDefault();
                    if(selectedItem == null)
                    {
                        selectedClick = clickTargets.FirstOrDefault();
                    }
                    else 
                    {
                        var index = clickTargets.IndexOf(selectedItem);
                        // If the selected component is the only one under the pointer, tapping it
                        // again clears the selection.
                        if(clickTargets.Count == 1)
                        { 
                            // Skip to unselect the selected Item!
                            selectedClick = null;
                        }
                        else if (index >= 0 && index < clickTargets.Count - 1)
                        {
                            selectedClick = clickTargets[index + 1];
                        }
                        else { 
                            selectedClick = clickTargets.FirstOrDefault();
                        };
                    } 
                }
            }

            // Handle EditorBar clicks
            if (Editor_Enabled && selectedClick != null && selectedClick.Component == EditorBar)
            {
                // Only a handled bar click returns early. An unhandled one falls through and is
                // raised as a component click on the bar.
                if (selectedClick.Component.HandleClick(selectedClick.ClickResult.RelativeMouseX, selectedClick.ClickResult.RelativeMouseY))
                {
                    //Client interface will trigger changes to UI/selected values etc
                    return true;
                }
            }

            // At runtime the remembered target is replaced on every tap, including being cleared
            // by a tap on empty space. HandleDragging relies on this.
            if (Editor_Enabled == false)
            {
                Runtime_SelectedComponent = selectedClick?.Component;
            }
            if (selectedClick == null)
            {
                if (Editor_Enabled)
                {
                    Editor_ClearSelection();
                }
                return false;
            }


            // This handles component selection or double click events
            var args = new OnComponentClickedEventArgs(selectedClick.ClickResult, selectedClick.Component);
            // Subscribers see the click before the editor selects the component. Setting Handled
            // skips both the selection and the component's own click handling.
            OnComponentClicked?.Invoke(this, args);

            // Escape out if the event was handled (i.e for changing shift indicator between a list of templates)
            if (args.Handled)
            {
                return true;
            }

            if (Editor_Enabled)
            {
                Editor_SelectComponent(selectedClick.Component.ComponentID);
            }

            // Internal - for things line shift indicator
            return selectedClick.Component.HandleClick(selectedClick.ClickResult.RelativeMouseX, selectedClick.ClickResult.RelativeMouseY);
        }

        /// <summary>
        /// Handle component dragging
        /// </summary>
        public bool HandleDragging(int clickX, int clickY, int deltaX, int deltaY)
        {
            // Do NOT relativise this input
            // This only affects displays scaled to display on devices which have a higher physical size than app document size

            var clickX_relativised = (int)(clickX * _canvasInfo.CanvasScale);
            var clickY_relativised = (int)(clickY * _canvasInfo.CanvasScale);

            if (Editor_Enabled)
            {
                var component = Editor_SelectedComponent;
                // A new drag only reselects when nothing is selected, or when the drag starts
                // outside an idle selected component. A drag already in progress keeps its
                // component even if the pointer leaves it.
                if (component == null || 
                    (component.EditMode == ComponentEditMode.None && component.MouseInRegion(clickX_relativised, clickY_relativised, false).ComponentClickRegion == ComponentClickRegion.None))
                {
                    // Try select using the click as given; HandleClick relativises it itself
                    HandleClick(clickX, clickY, false);
                    component = Editor_SelectedComponent;
                    if (component == null)
                    {
                        return false;
                    }
                }

                // The mode is decided once, at the start of the drag. A start on the resize box
                // resizes; anywhere else moves the component.
                if (component.EditMode == ComponentEditMode.None)
                {
                    if(component.MouseInRegion(clickX_relativised, clickY_relativised,false).ComponentClickRegion.HasFlag(ComponentClickRegion.ResizeBox))
                    {
                        component.EditMode = ComponentEditMode.Resizing;
                    }
                    else
                    {
                        component.EditMode = ComponentEditMode.Dragging;
                    }
                }

                // Pass in unscaled inputs - this affects only editor component position
                component.HandleDragging(clickX_relativised, clickY_relativised, deltaX, deltaY, Editor_SnapTo);
                OnComponentChanged?.Invoke(this, new OnComponentChangedEventArgs(component));
            }
            else
            {
                // Tuning dash and other UI elements which require scrolling
                // should use this or a derivative behaviour

                // Dont use PeekMouse here as we need to apply any additional
                // component auto-selection logic set in HandleClick

                var component = Runtime_SelectedComponent;
                // At runtime a drag scrolls the component that was tapped or is under the pointer,
                // with no snapping (snap 0).
                if (component == null ||
                    (component.EditMode == ComponentEditMode.None && component.MouseInRegion(clickX_relativised, clickY_relativised, false).ComponentClickRegion == ComponentClickRegion.None))
                {
                    // Try select using the click as given; HandleClick relativises it itself
                    HandleClick(clickX, clickY, false);
                    component = Runtime_SelectedComponent;
                    if (component == null)
                    {
                        return false;
                    }
                }

                if (component.EditMode == ComponentEditMode.None)
                {
                    component.EditMode = ComponentEditMode.Scrolling;
                }

                // Pass in unscaled inputs - this affects only editor component position
                component.HandleDragging(clickX_relativised, clickY_relativised, deltaX, deltaY, 0);
            }
            return true;
        }
        /// <summary>
        /// Handle component after dragging finished event
        /// </summary>
        public bool HandleDraggingFinished(int deltaX, int deltaY)
        {
            // Do NOT relativise the inputs here - this is the total
            // screen inputs

            if (Editor_Enabled)
            {
                var component = Editor_SelectedComponent;
                if(component == null)
                {
                    return false;
                }
                // The undo snapshot is pushed even when the component was not in an edit mode.
                if(component.EditMode != ComponentEditMode.None)
                {
                    component.HandleDraggingFinished(deltaX, deltaY, Editor_SnapTo);
                }
                if(EditorBar != null && component == EditorBar)
                {
                    // Ensure bar doesnt go off the screen
                    EnsureEditorBarInCanvas();
                }
                // The snapshot is taken from _currentPage, so it only records the drag if the
                // component writes its new position back into its PageComponent.
                _editorUndoManager.PushChange(_currentPage, _editor_SelectedComponentID);
                OnComponentChanged?.Invoke(this, new OnComponentChangedEventArgs(component));
            }
            else
            {

                var component = Runtime_SelectedComponent;
                if (component == null)
                {
                    return false;
                }

                // Pass in unscaled inputs - this affects only editor component position
                if (component.EditMode != ComponentEditMode.None)
                {
                    component.HandleDraggingFinished(deltaX, deltaY, 0);
                }
                // The edit mode is reset here only at runtime. In the editor, the component's
                // HandleDraggingFinished is expected to leave it idle.
                component.EditMode = ComponentEditMode.None;
            }
            return true;
        }


        /// <summary>
        /// Moves the editor bar back inside the canvas if it lies outside of it
        /// </summary>
        private void EnsureEditorBarInCanvas()
        {
            if (Editor_Enabled == false)
            {
                return;
            }
            if (EditorBar == null)
            {
                return;
            }

            // Canvas coordinates are centred on the origin, so the visible area spans ±half of the
            // scaled size on each axis.
            var canvasRect = new SKRect(
                -_canvasInfo.ScaledWidth / 2,
                -_canvasInfo.ScaledHeight / 2,
                _canvasInfo.ScaledWidth / 2,
                _canvasInfo.ScaledHeight / 2
            );
            var barRect = new SKRect(
                EditorBar.X - (EditorBar.Width / 2f),
                EditorBar.Y - (EditorBar.Height / 2f),
                EditorBar.X + (EditorBar.Width / 2f),
                EditorBar.Y + (EditorBar.Height / 2f)
            );

            if (canvasRect.Contains(barRect) == false)
            {
                //Calculate the change in position
                float changeInX = 0; //! These are in relative coordinates - meaning, they take into account canvas scale
                float changeInY = 0;

                // Only one side per axis is corrected. A bar larger than the canvas is aligned to
                // the left or top edge and still spills over the other side.
                if (barRect.Left < canvasRect.Left)
                {
                    changeInX = canvasRect.Left - barRect.Left;
                }
                else if (barRect.Right > canvasRect.Right)
                {
                    changeInX = canvasRect.Right - barRect.Right;
                }

                if (barRect.Top < canvasRect.Top)
                {
                    changeInY = canvasRect.Top - barRect.Top;
                }
                else if (barRect.Bottom > canvasRect.Bottom)
                {
                    changeInY = canvasRect.Bottom - barRect.Bottom;
                }

                // The bar is moved by calling the finished-drag handler directly, which requires
                // Dragging mode to be set first.
                EditorBar.EditMode = ComponentEditMode.Dragging;
                EditorBar.HandleDraggingFinished((int)changeInX, (int)changeInY, 0);
            }
        }

        /// <summary>
        /// Options for audio and background shift indicator alerts
        /// </summary>
        private bool _bAllowBackgroundShiftAlerts = true;
        private bool _bAllowAudioShiftAlerts = true;

        /// <summary>
        /// Returns true if the current canvas orientation is landcape
        /// </summary>
        public bool IsCanvasLandscape { get; private set; } = true;


        /// <summary>
        /// Used to sent options for interface as necessary
        /// </summary>
        /// <param name="bAllowBackgroundShiftAlerts"></param>
        /// <param name="bAllowAudioShiftAlerts"></param>
        public void SetOptions(bool bAllowBackgroundShiftAlerts, bool bAllowAudioShiftAlerts)
        {
            // The flags are written outside the lock. Only the visibility change on the current
            // background indicator is locked. The flag is also read on the next page load.
            _bAllowBackgroundShiftAlerts = bAllowBackgroundShiftAlerts;
            _bAllowAudioShiftAlerts = bAllowAudioShiftAlerts;

            lock (_lock)
            {
                if (_backingStore_BackgroundShiftIndicator != null)
                    _backingStore_BackgroundShiftIndicator.IsHidden = bAllowBackgroundShiftAlerts == false;
            }
        }
        /// <summary>
        /// The editor bar also shows the mute state. The cast assumes EditorBar, when set, is the
        /// concrete EditorBar type.
        /// </summary>
        public void MuteAudio(bool bMute)
        {
            _bMuteAudio = bMute;
            if (EditorBar != null)
            {
                (EditorBar as EditorBar).SetAudioState(_bMuteAudio);
            }
        }

        /// <summary>
        /// Undo and redo availability is only forwarded to the bar while the editor is active.
        /// </summary>
        private void _editorUndoManager_OnUpdated(object sender, EditorUndoManager.EditorUndoManagerEventArgs e)
        {
            if (Editor_Enabled == false)
            {
                return;
            }
            if (EditorBar == null)
            {
                return;
            }
            (EditorBar as EditorBar).SetUndoRedoInfo(e.CanUndo, e.CanRedo);
        }

        /// <summary>
        /// Sizes below 320x200 in base units are ignored entirely, so the canvas info and
        /// orientation keep their previous values.
        /// </summary>
        public void Resize(int baseCanvasWidth, int baseCanvasHeight, int scaledCanvasWidth, int scaledCanvasHeight, float canvasScale)
        {
            if (baseCanvasWidth < 320 || baseCanvasHeight < 200)
            {
                return;
            }

            var oldIsLandscape = IsCanvasLandscape;

            _canvasInfo.Update(baseCanvasWidth, baseCanvasHeight, scaledCanvasWidth, scaledCanvasHeight, canvasScale);

            // A square canvas counts as landscape.
            IsCanvasLandscape = baseCanvasWidth >= baseCanvasHeight;

            // The bar is told the new size before it is clamped, so EnsureEditorBarInCanvas works
            // with the bar's updated layout.
            if (Editor_Enabled && EditorBar != null)
            {
                ((EditorBar)EditorBar).ApplyCanvasSizeChanges(_canvasInfo.ScaledWidth, _canvasInfo.ScaledHeight, false);
            }

            EnsureEditorBarInCanvas();

            // Reload page layout
            if (_currentPage != null)
            {
                // Once we know layout orientation, we must make sure we have selected layout
                // accordingly
                // if editor we just reload the last one as we have no other reference
                if (Editor_Enabled)
                {
                    // In the editor the same page object is reloaded, whatever the new
                    // orientation.
                    LoadPage(_currentPage);
                }
                else
                {
                    // EVO and tuning do not support client side layout, so reload our last dash metadata
                    if ((_currentPage.PageOrientation == PageOrientation.Landscape && IsCanvasLandscape) ||
                        _currentPage.PageOrientation == PageOrientation.Portrait && IsCanvasLandscape == false)
                    {
                        LoadPage(_currentPage);
                    }
                    else
                    {
                        // The unit settings currently stored in the factory are reused, so a
                        // reload does not change units.
                        LoadDashboard(_currentDashboard, ComponentFactory.UOM_Fuel, ComponentFactory.UOM_Pressure, ComponentFactory.UOM_Speed, ComponentFactory.UOM_Temperature);
                    }
                }
                // The newly created components are fed the last telemetry straight away. If there
                // is none, this resets them instead.
                UpdateDatasource(_telemetry);
            }
            if(oldIsLandscape != IsCanvasLandscape)
            {
                OnOrientationChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Update components with current live data
        /// </summary>
        public void UpdateDatasource(Telemetry telemetry)
        {
            // this may happen due to layout mode initialising the controls
            if (telemetry == null)
            {
                // A null sample clears the stored telemetry and resets the helpers and all
                // components, rather than leaving stale values displayed.
                ResetDataSource();
                return;
            }

            _telemetry = telemetry;

            var componentHelpers = GetComponentHelpers();

            // Process component helpers before we process components
            if (componentHelpers != null)
            {
                // Helpers are updated first because components that use them read the state
                // derived in this same update.
                componentHelpers.Update(telemetry);
            }

            // Ordering is critical here - we need to trigger audio playback at the right 
            // time
            var beepRequired = false;

            // A beep can come from the background indicator or from any foreground component, but
            // at most one event is raised per update.
            var bgShiftIndicator = GetBackgroundShiftIndicator();
            if (bgShiftIndicator != null)
            {
                if (bgShiftIndicator.CanUpdateTelemetry == true)
                {
                    bgShiftIndicator.Update(_telemetry);

                    if (bgShiftIndicator is IShiftBeepStateProvider && (bgShiftIndicator as IShiftBeepStateProvider).BeepTriggered == true)
                    {
                        beepRequired = true;
                    }
                }
            }

            //Now update components
            var comps = GetComponents();

            IComponent comp = null;
            for (int i = 0; i < comps.Count; i++)
            {
                comp = comps[i];

                if (comp.CanUpdateTelemetry == true)
                {
                    if (comp.RequiresComponentHelpers == true)
                    {
                        (comp as IComponentWithHelpers).Update(telemetry, componentHelpers);
                    }
                    else
                    {
                        comp.Update(telemetry);
                    }

                    if (comp is IShiftBeepStateProvider && (comp as IShiftBeepStateProvider).BeepTriggered == true)
                    {
                        beepRequired = true;
                    }
                }
            }

            // A beep is raised only when it is unmuted, audio alerts are allowed, some indicator
            // triggered this update, and the beep tracker reports ready. If there are no helpers
            // or no tracker, nothing plays.
            if (_bMuteAudio == false && _bAllowAudioShiftAlerts == true && beepRequired == true)
            {
                if (componentHelpers != null)
                {
                    if (componentHelpers.ShiftIndicatorBeepTracker != null && componentHelpers.ShiftIndicatorBeepTracker.BeepReady())
                    {
                        // Subscriber must call the appropriate playback methods
                        OnAudioPlaybackRequired?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Resets logic state used by components - for times when a page has been loaded, but telemetry has
        /// not yet been established for the first time
        /// </summary>
        public void HandleInterfaceOnReset()
        {
            // Only helper state is reset here; the components and the stored telemetry are left as
            // they are.
            var componentHelpers = GetComponentHelpers();

            if (componentHelpers != null)
            {
                componentHelpers.Reset();
            }
        }

        /// <summary>
        /// Reset dataSource for Telemetry dependant components (ie, there is currently no datasource)
        /// </summary>
        public void ResetDataSource()
        {
            _telemetry = null;

            var componentHelpers = GetComponentHelpers();

            if (componentHelpers != null)
            {
                componentHelpers.Reset();
            }

            var comps = GetComponents();
            // Iterates the live list without the lock, so a concurrent page load or editor change
            // can alter it mid-loop.
            foreach (var comp in comps)
            {
                comp.Reset();
            }
        }

       
       

        /// <summary>
        /// Factory method for IComponent components
        /// </summary>
        private IComponent CreateComponent(PageComponent pageComponent)
        {
            // Requires _currentPage to be set: LoadPage assigns it before LoadPageComponents runs.
            // The factory may return null for types it does not handle.
            var newComp = ComponentFactory.CreateComponent(pageComponent);
            if (newComp != null)
            {
                newComp.Editor_Enabled = Editor_Enabled;
                newComp.Editor_DeviceType = Editor_DeviceType;
                // Each component maps its design-space position onto the scaled canvas, measured
                // against the page's design size.
                newComp.UpdateLayoutPosition(_canvasInfo.CanvasSizeScaled, _currentPage.DesignWidth, _currentPage.DesignHeight);
            }
            return newComp;
        }


        /// <summary>
        /// Handles the parsing of the PageComponents
        /// </summary>
        private void LoadPageComponents(Page layout)
        {
            // Reset components
            Runtime_SelectedComponent = null;
            // Selection is cleared before the list is replaced, so the old components get their
            // deselect call while they are still in the list.
            if (Editor_Enabled)
            {
                Editor_ClearSelection();

                // The bar is created only once and then reused across page loads. Its height
                // places it flush with the bottom edge of the scaled canvas. Creating it also
                // mutes audio while editing.
                if (EditorBar == null)
                {
                    var x = 0;
                    var y = _canvasInfo.ScaledHeight / 2 - Components.Internal.EditorBar.EditorBarHeight;

                    var barPageComp = new PageComponent(PageComponentTypes.Editor_Toolbar, x, y, _canvasInfo.ScaledWidth, _canvasInfo.ScaledHeight, Anchor.None);
                    EditorBar = CreateComponent(barPageComp);
                    (EditorBar as EditorBar).SetGridSize(Editor_GridSize);
                    (EditorBar as EditorBar).SetSelectedComponentName(Editor_SelectedComponent?.GetType().Name ?? "");

                    // Attach external click event (not in factory)
                    (EditorBar as EditorBar).OnClick += Editor_EditorBar_OnClick;

                    // Mute audio indefinitely
                    MuteAudio(true);
                }
                else
                {
                    ((EditorBar)EditorBar).UpdateLayoutPosition(_canvasInfo.CanvasSizeScaled, _currentPage.DesignWidth, _currentPage.DesignHeight);
                }

                (EditorBar as EditorBar).SetPageInfo(_currentPage.PageName, layout?.PageOrientation ?? PageOrientation.Landscape, _currentPage.DesignWidth, _currentPage.DesignHeight);
                (EditorBar as EditorBar).SetUndoRedoInfo(_editorUndoManager.CanUndo, _editorUndoManager.CanRedo);
            }

            // The background shift indicator is kept apart from the component list, so clicks,
            // selection and undo ignore it.
            IComponent backgroundShiftIndicator = null;

            // Are we adding background configuration stuff
            if (layout.BackgroundShiftIndicatorParams != null)
            {
                var bgSize = _currentPage.GetBackgroundSize();
                // Centred on the scaled canvas in top-left coordinates. For example, a 400x200
                // background on a 960x640 canvas starts at (280, 220).
                var bgRect = SKRect.Create(
                    _canvasInfo.CanvasSizeScaled.Width / 2f - bgSize.Width / 2,
                    _canvasInfo.CanvasSizeScaled.Height / 2f - bgSize.Height / 2,
                    bgSize.Width, 
                    bgSize.Height);

                var bgPageComp = new PageComponent(PageComponentTypes.PageBackgroundShiftIndicator, (int)bgRect.Left, (int)bgRect.Top, (int)bgRect.Width, (int)bgRect.Height,Anchor.None, layout.BackgroundShiftIndicatorParams);
                backgroundShiftIndicator = CreateComponent(bgPageComp);
                backgroundShiftIndicator.IsHidden = _bAllowBackgroundShiftAlerts == false;
            }

            // Create static components
            var foregroundComponents = new List<IComponent>();
            foreach (var pageComponent in layout.Components)
            {
                var comp = CreateComponent(pageComponent);
                if(comp != null)
                {
                    foregroundComponents.Add(comp);
                }
            }

            // The bar is added last so it sits topmost in the list and in the reverse hit order.
            if (Editor_Enabled)
            {
                foregroundComponents.Add(EditorBar);
            }

            // Atomically set new components list
            lock (_lock)
            {
                // Both references are swapped under one lock, so readers never see the new
                // components alongside the old indicator.
                _backingStore_Components = foregroundComponents; 
                _backingStore_BackgroundShiftIndicator = backgroundShiftIndicator;
            }

            OnLayoutItemsChanged?.Invoke(this, EventArgs.Empty);
        }

       


        /// <summary>
        /// Creates/initialises the ComponentHelpers instance to be used with components (except editor, because GenericImage/Text components in editor start out empty until modified)
        /// </summary>
        private void LoadComponentHelpers()
        {
            // Because the helpers are created once, later switches of Editor_Enabled do not change
            // the mode they were built with.
            lock (_lock)
            {
                // Created only once, so session persistent settings are kept
                if (_backingStore_ComponentHelpers == null)
                {
                    _backingStore_ComponentHelpers = new ComponentHelpers.ComponentHelpers(Editor_Enabled);
                }
            }
        }

        private void LoadPage(Page page)
        {
            // Reset logic and components
            _currentPage = null;

            LoadComponentHelpers();

            if (Editor_Enabled == false)
            {
                // Scale the page to the canvas size
                if (page.DesignWidth != _canvasInfo.Width || page.DesignHeight != _canvasInfo.Height)
                {
                    page.Resize(_canvasInfo.Width, _canvasInfo.Height);
                }

                // Notify subscriber to apply page sizes to version list etc
                OnPageLoad?.Invoke(page, new OnPageLoadedEventArgs(page.DesignWidth, page.DesignHeight));
            }

            _currentPage = page;
            LoadPageComponents(page);
        }






        /// <summary>
        /// Loads a layout including the editor bar
        /// </summary>
        public void Editor_LoadPage(Page page, UOM_Method_Fuel uomFuel, UOM_Method_Pressure uomPressure, UOM_Method_Speed uomSpeed, UOM_Method_Temperature uomTemperature)
        {
            if (page == null)
            {
                return;
            }
            // Units are static on the factory, so they apply to every helper instance. They must
            // be set before LoadPage creates the components.
            ComponentFactory.UOM_Fuel = uomFuel;
            ComponentFactory.UOM_Pressure = uomPressure;
            ComponentFactory.UOM_Speed = uomSpeed;
            ComponentFactory.UOM_Temperature = uomTemperature;
            LoadPage(page);
            // Resetting the undo stack with the freshly loaded page makes it the first state, so
            // it cannot be undone past.
            _editorUndoManager.Reset(page);
        }
        /// <summary>
        /// Loads a layout without the editor bar
        /// </summary>
        public void LoadDashboardPage(DashboardPage dashboardPage)
        {
            // Throws if dashboardPage itself is null; only a null Page is skipped.
            if (dashboardPage.Page == null)
            {
                return;
            }
            LoadPage(dashboardPage.Page);
        }

        public void LoadDashboard(Dashboard dashboard, UOM_Method_Fuel uomFuel, UOM_Method_Pressure uomPressure, UOM_Method_Speed uomSpeed, UOM_Method_Temperature uomTemperature)
        {
            _currentDashboard = dashboard;
            ComponentFactory.UOM_Fuel = uomFuel;
            ComponentFactory.UOM_Pressure = uomPressure;
            ComponentFactory.UOM_Speed = uomSpeed;
            ComponentFactory.UOM_Temperature = uomTemperature;

            // Only the first usable page for the current orientation is loaded. A null dashboard
            // or no match leaves the current page untouched, though the dashboard and unit
            // settings have already been replaced.
            var page = dashboard?.GetUsablePages(IsCanvasLandscape ? PageOrientation.Landscape : PageOrientation.Portrait, true).FirstOrDefault()?.Page;
            if(page == null)
            {
                return;
            }
            LoadPage(page);
            
        }

        public EditableComponentProperties Editor_GetComponentProperties(IComponent component)
        {
            return component.GetProperties();
        }
        public void Editor_SetComponentProperties(IComponent component, EditableComponentProperties properties)
        {
            component.SetProperties(properties);
            // A property edit is recorded as one undo step straight away.
            _editorUndoManager.PushChange(_currentPage, _editor_SelectedComponentID);
            if (EditorBar != null)
            {
                (EditorBar as EditorBar).SetSelectedComponentName(Editor_SelectedComponent?.Editor_ComponentName ?? "");
            }
        }


        /// <summary>
        /// Returns a copy of the properties used to display editable page properties
        /// </summary>
        public EditablePageProperties Editor_GetPageProperties()
        {
            if (_currentPage == null)
            {
                return null;
            }
            return new EditablePageProperties(_currentPage);
        }

        /// <summary>
        /// Sets editable page properties on the current page
        /// </summary>
        public void Editor_SetPageProperties(EditablePageProperties props)
        {
            if (_currentPage == null)
            {
                return;
            }
            // Blank names and a null colour keep the old values. The background image and shift
            // parameters are always overwritten, so null clears them.
            if (string.IsNullOrWhiteSpace(props.PageName) == false)
            {
                _currentPage.PageName = props.PageName;
            }

            _currentPage.BackgroundImage = props.BackgroundImage;

            if (props.BackgroundColor != null)
            {
                _currentPage.BackgroundColor = props.BackgroundColor;
            }

            _currentPage.BackgroundShiftIndicatorParams = props.BackgroundShiftIndicatorParams;

            _currentPage.PageResizeMethod = props.PageResizeMethod;
            // A width or height of 0 skips all size and orientation changes.
            if (props.DesignWidth != 0 && props.DesignHeight != 0)
            {
                // Group segments within same device type by smallest/biggest
                var oldLongest = Math.Max(_currentPage.DesignWidth, _currentPage.DesignHeight);
                var oldShortest = Math.Min(_currentPage.DesignWidth, _currentPage.DesignHeight);
                var newLongest = Math.Max(props.DesignWidth, props.DesignHeight);
                var newShortest = Math.Min(props.DesignWidth, props.DesignHeight);

                // Size changed?
                if (oldLongest != newLongest ||
                    oldShortest != newShortest)
                {
                    // The resize keeps the page's current orientation. A portrait 1080x1920 page
                    // given 1280x720 becomes 720x1280 before the new width and height are
                    // assigned.
                    if (_currentPage.DesignWidth < _currentPage.DesignHeight)
                    {
                        _currentPage.Resize(newShortest, newLongest);
                    }
                    else
                    {
                        _currentPage.Resize(newLongest, newShortest);
                    }
                }


                _currentPage.DesignWidth = props.DesignWidth;
                _currentPage.DesignHeight = props.DesignHeight;
                _currentPage.PageOrientation = props.PageOrientation;
            }

            (EditorBar as EditorBar).SetPageInfo(_currentPage.PageName, _currentPage.PageOrientation, _currentPage.DesignWidth, _currentPage.DesignHeight);
            // The change is recorded before the reload, so the snapshot reflects the edited page.
            _editorUndoManager.PushChange(_currentPage, _editor_SelectedComponentID);
            LoadPage(_currentPage);
        }

        public void Editor_Undo()
        {
            if (Editor_Enabled == false)
            {
                return;
            }

            var newState = _editorUndoManager.Undo();
            if (newState.Page != null)
            {
                // The restored page is a freshly deserialised copy, so components rebuilt from it
                // no longer refer to the objects that existed before the undo.
                LoadPage(newState.Page);

                if (newState.SelectedComponentID != null)
                {
                    Editor_SelectComponent(newState.SelectedComponentID.Value);
                }
                OnLayoutItemsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public void Editor_Redo()
        {
            if (Editor_Enabled == false)
            {
                return;
            }

            var newState = _editorUndoManager.Redo();
            if (newState.Page != null)
            {
                LoadPage(newState.Page);

                if (newState.SelectedComponentID != null)
                {
                    Editor_SelectComponent(newState.SelectedComponentID.Value);
                }
                OnLayoutItemsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copies the given component to the local cache
        /// </summary>
        /// <param name="selected"></param>
        public void Editor_Copy(IComponent selected)
        {
            if (selected == null)
            {
                return;
            }
            if (EditorBar != null && selected == EditorBar)
            {
                // Not allowed to copy/paste editor bar
                return;
            }
            if (selected.EditMode != ComponentEditMode.None)
            {
                // Not allowed to copy/paste whilst editing
                return;
            }
            // Only a reference is kept. Paste duplicates the component at that moment, so edits
            // made after copying appear in the pasted copy.
            _componentToCopy = selected;
        }

        /// <summary>
        /// Pastes the stored component (if any) to the current layout
        /// </summary>
        public void Editor_Paste()
        {
            if (_componentToCopy == null)
            {
                return;
            }

            var pageComponent = _componentToCopy.Editor_Duplicate();
            if(pageComponent == null)
            {
                return;
            }

            // Shifts the copy by 8 design units so it does not sit exactly on top of the original.
            pageComponent.X += 8;
            pageComponent.Y += 8;

            // Defaults are skipped so the copied parameters survive the paste.
            Editor_AddComponent(pageComponent, false);
        }
        /// <summary>
        /// Selects the next component (and scrolls to top) in the list (or the first if empty)
        /// </summary>
        public void Editor_SelectNext()
        {
            var comps = GetComponents();

            if (comps.Count == 0)
            {
                return;
            }

            var selected = Editor_SelectedComponent;
            if (selected == null)
            {
                Editor_SelectComponent(comps.First().ComponentID);
                return;
            }

            // The list includes the editor bar at the end, so cycling also selects the bar.
            var index = comps.IndexOf(selected);
            index++;

            if (index >= comps.Count)
            {
                // For a list of 1 item it does nothing
                index = 0;
            }
            Editor_SelectComponent(comps[index].ComponentID);
        }

        /// <summary>
        /// Selects the previous component (and scrolls to bottom) in the list (or the last if empty)
        /// </summary>
        public void Editor_SelectPrevious()
        {
            var comps = GetComponents();

            if (comps.Count == 0)
            {
                return;
            }

            var selected = Editor_SelectedComponent;
            if (selected == null)
            {
                Editor_SelectComponent(comps.Last().ComponentID);
                return;
            }

            var index = comps.IndexOf(selected);
            index--;

            if (index < 0)
            {
                // For a list of 1 item it does nothing
                index = comps.Count - 1;
            }
            Editor_SelectComponent(comps[index].ComponentID);
        }

        /// <summary>
        /// Handle a keyboard shortcut
        /// </summary>
        /// <param name="func"></param>
        public void Editor_HandleShortcut(EditorShortcutFunction func)
        {
            var selected = Editor_SelectedComponent;

            switch (func)
            {
                case EditorShortcutFunction.MoveUp:
                case EditorShortcutFunction.MoveDown:
                case EditorShortcutFunction.MoveLeft:
                case EditorShortcutFunction.MoveRight:
                    if (selected == null)
                    {
                        return;
                    }

                    if (EditorBar != null && selected == EditorBar)
                    {
                        // Not allowed to code edit editor bar
                        return;
                    }
                    if (selected.EditMode != ComponentEditMode.None)
                    {
                        // Not allowed to code edit whilst editing another way or currently editing
                        return;
                    }

                    // A nudge is simulated as a finished drag of ±2 units, which also records an
                    // undo step.
                    selected.EditMode = ComponentEditMode.Dragging;
                    HandleDraggingFinished(
                        func == EditorShortcutFunction.MoveRight? 2 : (func == EditorShortcutFunction.MoveLeft? -2 : 0),
                        func == EditorShortcutFunction.MoveDown ? 2 : (func == EditorShortcutFunction.MoveUp ? -2 : 0)
                    );
                    break;
                case EditorShortcutFunction.Redo:
                    Editor_Redo();
                    break;
                case EditorShortcutFunction.Undo:
                    Editor_Undo();
                    break;
                case EditorShortcutFunction.Copy:
                    Editor_Copy(selected);
                    break;
                case EditorShortcutFunction.Paste:
                    Editor_Paste();
                    break;
                case EditorShortcutFunction.SelectNext:
                    Editor_SelectNext();
                    break;
                case EditorShortcutFunction.SelectPrevious:
                    Editor_SelectPrevious();
                    break;
            }
        }


        public void Editor_SetGridSize(int size)
        {
            Editor_GridSize = size;
            if(EditorBar != null)
            {
                ((EditorBar)EditorBar).SetGridSize(size);
            }
        }

        public void Editor_SetFullscreenState(bool bIsFullscreen)
        {
            if (EditorBar != null)
            {
                (EditorBar as EditorBar).SetFullscreenState(bIsFullscreen);
            }
        }

        public void Editor_ToggleAudio()
        {
            MuteAudio(_bMuteAudio == false);
        }

        public void Editor_MoveEditorBarTo(int x, int y)
        {
            if (EditorBar == null)
            {
                return;
            }

            // The move is computed as a delta from the current centre and then clamped inside the
            // canvas.
            var changeInX = x - EditorBar.X;
            var changeInY = y - EditorBar.Y;

            EditorBar.EditMode = ComponentEditMode.Dragging; // Quick hack so we can use logic and not duplicate it
            EditorBar.HandleDraggingFinished((int)changeInX, (int)changeInY, 0);

            EnsureEditorBarInCanvas();
        }

        private void Editor_EditorBar_OnClick(object sender, EditorBarClickEventArgs e)
        {
            OnEditorBar_Click?.Invoke(sender, e);
        }

        /// <summary>
        /// Serialises the current page and returns it
        /// </summary>
        public SerialisePageResult Editor_SerialisePage()
        {
            if (_currentPage == null)
            {
                return SerialisePageResult.FromFailure("There is no active page!");
            }
            try
            {
                // Serialisation errors come back as a failure result instead of being thrown.
                var json = _currentPage.Serialise();
                return SerialisePageResult.FromSuccess(_currentPage.PageID, _currentPage.PageName, json);
            }
            catch (Exception ex)
            {
                return SerialisePageResult.FromFailure($"An error occured attempting to save the page: {ex}");
            }
        }

        /// <summary>
        /// Attempts to change the current active page to the deserialised model
        /// </summary>
        public bool Editor_DeserialisePage(string pageJson)
        {
            try
            {
                var page = JsonConvert.DeserializeObject<Page>(pageJson);
                // A page with no ID (an empty Guid) is rejected as invalid.
                if(page==null || page.PageID == Guid.Empty)
                {
                    return false;
                }

                // The undo stack is not reset, so an undo after loading returns to states from the
                // previous page.
                LoadPage(page);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        public IComponent Editor_AddComponent(PageComponentTypes componentType, object componentParams)
        {
            if (_currentPage == null)
            {
                return null;
            }
            // Defaults are skipped, and the caller's parameters are applied afterwards through
            // SetProperties.
            var pageComponent = new PageComponent(componentType, 0, 0, Anchor.None);
            var component = Editor_AddComponent(pageComponent, false); // NOTE - skip overriding componentparams with component.Editor_CreateDefaultComponentParams()

            // Set anything else including reassigning the component params
            var props = component.GetProperties();
            props.ComponentParams = componentParams;
            component.SetProperties(props);

            return component;
        }


        /// <summary>
        /// Editor only - Creates a new component, adds it to the layout, selects it, and returns it
        /// </summary>
        public IComponent Editor_AddComponent(PageComponentTypes componentType)
        {
            if (_currentPage == null)
            {
                return null;
            }
            var pageComponent = new PageComponent(componentType, 0, 0, Anchor.None);

            return Editor_AddComponent(pageComponent);
        }


        public IComponent Editor_AddComponent(PageComponent pageComponent, bool bInitialiseDefaults = true)
        {
            if (_currentPage == null)
            {
                return null;
            }

            // When CreateComponent returns null, nothing is added to the page and no undo step is
            // recorded.
            var newComp = CreateComponent(pageComponent);
            {
                if(newComp == null)
                {
                        return null;
                }

                // Set some nice defaults
                if (bInitialiseDefaults)
                {
                    var compProps = newComp.GetProperties();
                    // Only do this when we create via menu so, duplication/copy/paste still works
                    compProps.ComponentParams = newComp.Editor_CreateDefaultComponentParams();
                    newComp.SetProperties(compProps);
                }


                // The PageComponent is added to the page so that undo snapshots and serialisation
                // include it.
                _currentPage.Components.Add(pageComponent);

                lock (_lock)
                {
                    // The bar is removed and added back so that it stays the last item, on top of
                    // the new component.
                    if (Editor_Enabled)
                    {
                        _backingStore_Components.Remove(EditorBar);
                    }

                    _backingStore_Components.Add(newComp);

                    if (Editor_Enabled)
                    {
                        _backingStore_Components.Add(EditorBar);
                    }
                }
            }

            // The snapshot is taken before the selection, so it records the previous selection ID.
            _editorUndoManager.PushChange(_currentPage, _editor_SelectedComponentID);
            Editor_SelectComponent(newComp.ComponentID);

            return newComp;
        }

        /// <summary>
        /// Deletes the given component from the layout
        /// </summary>
        /// <param name="componentID"></param>
        public void Editor_DeleteComponent(Guid componentID)
        {
            if (_editor_SelectedComponentID == componentID)
            {
                Editor_ClearSelection();
            }

            // Throws if no page is loaded. The page model and the live list are both updated, so
            // no reload is needed.
            var comp = _currentPage.Components.Where(e => e.PageComponentID == componentID).FirstOrDefault();
            if (comp != null)
            {
                _currentPage.Components.Remove(comp);
            }

            // We only need to remove it from the components collection, not reload the whole page
            lock (_lock)
            {
                var findExistingComponent = _backingStore_Components.Where(e => e.ComponentID == componentID).FirstOrDefault();
                if (findExistingComponent != null)
                {
                    _backingStore_Components.Remove(findExistingComponent);
                }
            }

            _editorUndoManager.PushChange(_currentPage, _editor_SelectedComponentID);
        }
        /// <summary>
        /// Makes the given component be at the front of the layout order, and reloads the page
        /// </summary>
        /// <param name="componentID"></param>
        public void Editor_BringComponentToFront(Guid componentID)
        {

            // List order is draw order: the last item draws on top, and the first draws at the
            // back.
            var comp = _currentPage.Components.Where(e => e.PageComponentID == componentID).FirstOrDefault();
            if (comp != null)
            {
                _currentPage.Components.Remove(comp);
                _currentPage.Components.Add(comp);
            }

            _editorUndoManager.PushChange(_currentPage, _editor_SelectedComponentID);
            // A reload rebuilds the components in the new order, which also clears the selection.
            LoadPage(_currentPage);
        }
        /// <summary>
        /// Makes the given component be at the back of the layout order, and reloads the page
        /// </summary>
        /// <param name="componentID"></param>
        public void Editor_SendComponentToBack(Guid componentID)
        {
            var comp = _currentPage.Components.Where(e => e.PageComponentID == componentID).FirstOrDefault();
            if (comp != null)
            {
                _currentPage.Components.Remove(comp);
                _currentPage.Components.Insert(0, comp);
            }

            _editorUndoManager.PushChange(_currentPage, _editor_SelectedComponentID);
            LoadPage(_currentPage);
        }

        /// <summary>
        /// Clears the current selected component (editor)
        /// </summary>
        public void Editor_ClearSelection()
        {
            if (_editor_SelectedComponentID != null)
            {
                // Save any changes when changing component in editor
                var component = Editor_SelectedComponent;
                // Finishes any drag or resize still in progress, so its state is committed before
                // deselecting.
                if (component != null && component.EditMode != ComponentEditMode.None)
                {
                    component.HandleDraggingFinished(0, 0, 0);
                }

            }

            lock(_lock)
            {
                // Every component is deselected, not just the selected one, so no stale highlight
                // remains.
                _backingStore_Components.ForEach((c) =>
                {
                    c.Editor_Deselect();
                });
            }
            _editor_SelectedComponentID = null;

            if (EditorBar != null)
            {
                (EditorBar as EditorBar).SetSelectedComponentName(string.Empty);
            }
        }


        /// <summary>
        /// Selects a given component in the component list
        /// </summary>
        public void Editor_SelectComponent(Guid componentID)
        {

            Editor_ClearSelection();

            // Reassigned after clear so we purge any selection changes
            IComponent selectedComponent;
            lock (_lock)
            {
                selectedComponent = _backingStore_Components.Where(e => e.ComponentID == componentID).FirstOrDefault();
            }

            // An ID that is not found leaves nothing selected, the same as clearing.
            _editor_SelectedComponentID = selectedComponent?.ComponentID;

            if (EditorBar != null)
            {
                (EditorBar as EditorBar).SetSelectedComponentName(selectedComponent?.Editor_ComponentName ?? "");
            }

            if (selectedComponent != null)
            {
                selectedComponent.Editor_Select();
            }
        }

        public IComponent Editor_SelectedComponent
        {
            get
            {
                lock (_lock)
                {
                    // Resolved by ID on each call. A nulled ID selects nothing, so this returns
                    // null once the component has gone.
                    return _backingStore_Components.Where(e => e.ComponentID == _editor_SelectedComponentID).FirstOrDefault();
                }
            }
        }
        public IComponent Runtime_SelectedComponent 
        { 
            get { 
                    return _runtime_SelectedComponent; 
            } set { 
                    _runtime_SelectedComponent = value; 
            }
        }


        /// <summary>
        /// Renders the current layout using the provided canvas
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // Any exception during drawing is swallowed, so one failing frame does not bring down
            // the caller's draw loop.
            try // DO NOT remove this try-catch.
            {
                if (_currentPage != null)
                {
                    // Set canvas default background matching page
                    canvas.BackgroundColor = _currentPage.BackgroundColor ?? canvas.DefaultBackgroundColor;

                    // Render background
                    if (string.IsNullOrEmpty(_currentPage.BackgroundImage) == false)
                    {
                        var canvasRect = new SKRect(0, 0, canvas.CanvasWidth, canvas.CanvasHeight);
                        var bgSize = _currentPage.GetBackgroundSize();
                        // The background is centred on the canvas at its own size, in top-left
                        // canvas coordinates.
                        var bgRect = new SKRect(
                            canvasRect.MidX - (bgSize.Width / 2),
                            canvasRect.MidY - (bgSize.Height / 2),
                            canvasRect.MidX + (bgSize.Width / 2),
                            canvasRect.MidY + (bgSize.Height / 2)
                        );
                        canvas.DrawImage(bgRect, _currentPage.BackgroundImage);
                    }
                }

                // ShiftIndicator bg image
                var backgroundShiftIndicator = GetBackgroundShiftIndicator();
                if (backgroundShiftIndicator != null)
                {
                    backgroundShiftIndicator.Render(canvas);
                }

                // Render each component
                var comps = GetComponents();
                for (int i = 0; i < comps.Count; i++)
                {
                    // Always render editor bar LAST
                    if (comps[i] != EditorBar)
                    {
                        try
                        {
                            // Disable caching during editor component resizing to prevent freezing
                            if(Editor_Enabled && Editor_SelectedComponent==comps[i] && Editor_SelectedComponent.EditMode == ComponentEditMode.Resizing)
                            {
                                // This also fixes caching when editor dragging the inner background for markers gauge
                                canvas.UseResizedBitmapCache = false;
                            }
                            // Every BeginDrawComponent has a matching EndDrawComponent in finally,
                            // even when Render throws.
                            canvas.BeginDrawComponent(comps[i].GetRenderParams());
                            comps[i].Render(canvas);
                        }
                        finally
                        {
                            canvas.EndDrawComponent();
                            canvas.UseResizedBitmapCache = true;
                        }
                        
                    }
                }

                // Render highlights on top
                if (Editor_Enabled)
                {
                    var selectedComponent = Editor_SelectedComponent;
                    if (selectedComponent != null)
                    {
                        try
                        {
                            var renderParams = selectedComponent.GetRenderParams();
                            renderParams.CanClip = false; // fixes missing border being clipped out!
                            canvas.BeginDrawComponent(renderParams);
                            selectedComponent.Editor_RenderProperties(canvas);
                        }
                        finally
                        {
                            canvas.EndDrawComponent();
                        }
                    }
                }

                // Render "no layout has been loaded" message if no components detected
                if ((EditorBar == null && comps.Count == 0) || (EditorBar != null && comps.Count <= 1))
                {
                    using (var font = canvas.GetStringPainter("", TextEntity.Font_Default, 24f, SKColors.White, true))
                    {
                        canvas.DrawSimpleText(new SKRect(0, -32, canvas.CanvasWidth, canvas.CanvasHeight), "No Layout is configured", AlignmentMethods.Center, font);
                        canvas.DrawSimpleText(new SKRect(0, 32, canvas.CanvasWidth, canvas.CanvasHeight), "for this orientation.", AlignmentMethods.Center, font);
                    }
                }

                if (Editor_Enabled && _currentPage != null)
                {
                    var canvasRect = new SKRect(0, 0, canvas.CanvasWidth, canvas.CanvasHeight);
                    // The outline of the page's design area, centred on the canvas, is drawn in
                    // the editor only.
                    var designRect = new SKRect(
                        canvasRect.MidX - _currentPage.HalfDesignWidth,
                        canvasRect.MidY - _currentPage.HalfDesignHeight,
                        canvasRect.MidX + _currentPage.HalfDesignWidth,
                        canvasRect.MidY + _currentPage.HalfDesignHeight
                    );
                    canvas.DrawRectangle(designRect, SKColors.DarkGray);
                }


                // Render editor bar LAST
                if (Editor_Enabled)
                {
                    if (EditorBar != null)
                    {
                        try
                        {
                            var renderParams = EditorBar.GetRenderParams();
                            renderParams.CanClip = false; // fixes missing border being clipped out!
                            canvas.BeginDrawComponent(renderParams);
                            EditorBar.Render(canvas);
                        }
                        finally
                        {
                            canvas.EndDrawComponent();
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Triggers asynchronous repaint of sample control value on next Draw event
        /// </summary>
        public void InvalidateLayout()
        {
            _lastValueSample = 0;
        }

        /// <summary>
        /// Returns a default dashboard
        /// </summary>
        public static Dashboard GetDefaultDashboard()
        {
            var factory = new DefaultsHelper();
            return factory.DefaultDashboard;
        }

        /// <summary>
        /// Returns an empty dashboard page 
        /// </summary>
        public static (Page lsPage, Page tuningPage) DefaultPage_NoLayoutDefined()
        {
            var initialPage = new Page(); // Editor will load correct orientation layout, or any other if none available
            initialPage.PageOrientation = PageOrientation.Landscape;
            initialPage.DesignWidth = 512;
            initialPage.DesignHeight = 512;
            initialPage.PageName = "No Layout";

            var initialPageAlt = new Page()
            {
                PageOrientation = PageOrientation.Portrait,
                DesignWidth = 512,
                DesignHeight = 512,
                PageName = "No Layout",
            };

            return (initialPage, initialPageAlt);
        }

        public static (Page lsPage, Page tuningPage) DefaultPage_Tuning()
        {
            var tuning = new Page()
            {
                PageOrientation = PageOrientation.Landscape,
                DesignWidth = 1900,
                DesignHeight = 1020,
                PageName = "Tuning",
            };

            // Coordinates are centre-relative. Starting at minus half the design size plus 125
            // puts the first 250-unit gauge's centre 125 in from the top-left corner.
            var x = -tuning.HalfDesignWidth + 125;
            var y = -tuning.HalfDesignHeight + 125;
            var b = 25;

            // Added hardcoded due to range only being knowable through user session,
            // and even though probably a 2.25G gmeter, it wont be very useful for tuning - add it manually
            tuning.Components.Add(new PageComponent(PageComponentTypes.GMeter, x, y, 250, 250, Anchor.TopLeft)); 
            x += 250 + b;

            tuning.Components.Add(new PageComponent(PageComponentTypes.Tuning_TyreGripGrid, x, y, 250, 250, Anchor.TopLeft));
            x += 250 + b;

            tuning.Components.Add(new PageComponent(PageComponentTypes.Tuning_SuspensionTravelGrid, x, y, 250,250, Anchor.TopLeft));
            // This step is 175 rather than 250 and the next is 150, apparently to fit the narrower
            // 100-wide gauge.
            x += 175 + b;

            tuning.Components.Add(new PageComponent(PageComponentTypes.Tuning_YawPitchRoll, x, y, 100, 250, Anchor.TopLeft));
            x += 150 + b;

            tuning.Components.Add(new PageComponent(PageComponentTypes.Tuning_OscillationStats, x, y, 250, 250, Anchor.TopLeft));
            x += 250 + b;

            tuning.Components.Add(new PageComponent(PageComponentTypes.TBCGauge, x, y, 250,250, Anchor.TopLeft));

            x += 250 + b;

            tuning.Components.Add(new PageComponent(PageComponentTypes.Tuning_TyreSlipAngleSpreadsheet, 0, -50, Anchor.Left | Anchor.Right | Anchor.Top));
            tuning.Components.Add(new PageComponent(PageComponentTypes.Tuning_TuningSlipSpreadsheet, 0, 345, Anchor.Left | Anchor.Right | Anchor.Top));
            return (tuning, null);// Tuning has no vertical layout
        }


        public static (SKPoint Position, SKSize Size) CalculateLayoutPosition(
            SKSize canvasSize,
            SKSize designSize,
            float baseX,
            float baseY,
            float baseWidth,
            float baseHeight,
            Anchor anchor
        )
        {

            // Inputs are truncated toward zero to whole units before scaling.
            var bx = (float)(int)baseX;
            var by = (float)(int)baseY;
            var bw = (float)(int)baseWidth;
            var bh = (float)(int)baseHeight;


            var position = new SKPoint(bx,by);
            var size = new SKSize(bw,bh);
            if (designSize.IsEmpty == false && canvasSize.IsEmpty == false)
            {
                if(anchor != Anchor.None)
                {
                    // Screen to design coefficients, as we scale up to physical screen size regardless of design..
                    var c_w = (int)((canvasSize.Width - designSize.Width) / 2);
                    var c_h = (int)((canvasSize.Height - designSize.Height) / 2);

                    
                    if (anchor.HasFlag(Anchor.Left))
                    {
                        //No need to divide
                        position.X -= c_w;
                    }
                    if (anchor.HasFlag(Anchor.Right))
                    {
                        //No need to divide
                        position.X += c_w;
                    }
                    if (anchor.HasFlag(Anchor.Top))
                    {
                        //No need to divide
                        position.Y -= c_h;
                    }
                    if (anchor.HasFlag(Anchor.Bottom))
                    {
                        //No need to divide
                        position.Y += c_h;
                    }

                    // Stretching Left and Right grows the width by the full extra space, 2*160 =
                    // 320 in that example, while the opposite position shifts keep it centred.
                    if (anchor.HasFlag(Anchor.Left) && anchor.HasFlag(Anchor.Right))
                    {
                        size.Width += c_w* 2;
                    }
                    else if (anchor.HasFlag(Anchor.Left) && anchor.HasFlag(Anchor.LockRight))
                    {
                        size.Width += c_w;
                        position.X += c_w / 2;
                    }
                    else if (anchor.HasFlag(Anchor.Right) && anchor.HasFlag(Anchor.LockLeft))
                    {
                        size.Width += c_w;
                        position.X -= c_w / 2;
                    }

                    if (anchor.HasFlag(Anchor.Top) && anchor.HasFlag(Anchor.Bottom))
                    {
                        size.Height += c_h * 2;
                    }
                    else if (anchor.HasFlag(Anchor.Top) && anchor.HasFlag(Anchor.LockBottom))
                    {
                        size.Height += c_h;
                        position.Y += c_h / 2;
                    }
                    else if (anchor.HasFlag(Anchor.Bottom) && anchor.HasFlag(Anchor.LockTop))
                    {
                        size.Height += c_h;
                        position.Y -= c_h / 2;
                    }
                }
            }
            return (position, size);
        }

        #region Backing stores and Private fields

        private class ClickTarget
        {
            public IComponent Component { get; set; }
            public ComponentClickResult ClickResult { get; set; }

            public ClickTarget(IComponent component, ComponentClickResult clickResult)
            {
                Component = component;
                ClickResult = clickResult;
            }
        }

        #region General

        private ComponentHelpers.ComponentHelpers _backingStore_ComponentHelpers = null;

        #endregion

        #region Editor-specific
        private IComponent _backingStore_BackgroundShiftIndicator = null;

        /// <summary>
        /// The ID of the currently selected editable component
        /// </summary>
        private Guid? _editor_SelectedComponentID = null;

        /// <summary>
        /// The selected component to copy/paste within the same layout
        /// </summary>
        private IComponent _componentToCopy = null;
        #endregion

        #region Runtime-specific

        IComponent _runtime_SelectedComponent = null;
        #endregion

        #region Audio config
        private bool _bMuteAudio = false;
        #endregion

        private EditorUndoManager _editorUndoManager = new EditorUndoManager();
        #endregion
    }
}
