using SkiaSharp;
using System;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Drawing;
using TelemetryRendering.Layouts;


namespace TelemetryRendering.Components
{
    /// <summary>
    /// Contract every dashboard component keeps so a layout can position, draw, feed telemetry to
    /// and edit it without knowing its concrete type.
    /// </summary>
    public interface IComponent
    {
        /// <summary>
        /// Gets the unique component identifier
        /// </summary>
        Guid ComponentID { get; }


        /// <summary>
        /// Gets the component type.
        /// </summary>
        PageComponentTypes ComponentType { get; }

        /// <summary>
        /// Gets the component name.
        /// </summary>
        string ComponentName { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is hidden.
        /// Don't draw, but keep layout
        /// </summary>
        bool IsHidden { get; set; }

        /// <summary>
        /// Gets a value indicating whether this component can usefully render data.
        /// </summary>
        bool CanUpdateTelemetry { get; }

        /// <summary>
        /// Gets a value indicating whether requiress component helper.
        /// </summary>
        bool RequiresComponentHelpers { get; }

        /// <summary>
        /// Returns the render parameters, for reporting purposes only
        /// </summary>
        /// <returns>RenderParams.</returns>
        RenderParams GetRenderParams();

        /// <summary>
        /// Gets the x position.
        /// </summary>
        float X { get; }

        /// <summary>
        /// Gets the y position.
        /// </summary>
        float Y { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        float Width { get; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        float Height { get; }

        /// <summary>
        /// Gets the anchor.
        /// </summary>
        Anchor Anchor { get; }

        /// <summary>
        /// Gets the scale.
        /// </summary>
        decimal Scale { get; }

        /// <summary>
        /// Amount the contents can be scrolled down, used for auto-scroll purposes
        /// </summary>
        float Runtime_MaxScrollY { get; }

        /// <summary>
        /// Members prefixed Editor_ are used by the layout editor; EditMode holds the component's
        /// current edit state.
        /// </summary>
        bool Editor_Enabled { get; set; }
        DeviceType Editor_DeviceType { get; set; }

        ComponentEditMode EditMode { get; set; }

        /// <summary>
        /// A null size means no bound applies in that direction.
        /// </summary>
        SKSize? Editor_MinSize { get; }
        SKSize? Editor_MaxSize { get; }
        bool Editor_LockAspect { get; }
        bool Editor_CanResize { get; }
        bool Editor_HasCustomProperties { get; }

        string Editor_ComponentName { get; }
        /// <summary>
        /// Editor_Select and Editor_Deselect should be called in pairs so only one component at a
        /// time shows as selected.
        /// </summary>
        void Editor_Select();
        void Editor_Deselect();
        /// <summary>
        /// Returns a new PageComponent rather than an IComponent, so the copy can be added straight
        /// to a page.
        /// </summary>
        PageComponent Editor_Duplicate();
        EditableComponentProperties GetProperties();
        void SetProperties(EditableComponentProperties properties);
        object Editor_CreateDefaultComponentParams();
        /// <summary>
        /// Draws the editor's properties view for this component onto the given canvas.
        /// </summary>
        void Editor_RenderProperties(TelemetryRendering.RenderLayoutSkiaCanvasRendererBase canvas);
        void Render(RenderLayoutSkiaCanvasRendererBase canvas);
        /// <summary>
        /// Draws the component shifted by the given offsets, for example when its contents scroll.
        /// </summary>
        void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset);
        void Update(TelemetryEngine.Telemetry.Telemetry telemetry);
        void Reset();
        /// <summary>
        /// Recomputes position and size when the canvas differs from the size the layout was
        /// designed for.
        /// </summary>
        void UpdateLayoutPosition(SKSize newCanvasSize, int currentDesignWidth, int currentDesignHeight);
        /// <summary>
        /// Returns true when the drag changed the component and the canvas needs redrawing; snapTo
        /// is the grid step to round to.
        /// </summary>
        bool HandleDragging(int clickX, int clickY, int deltaX, int deltaY, int snapTo);
        bool HandleDraggingFinished(int deltaX, int deltaY, int snapTo);
        /// <summary>
        /// Set bIncludeDragOffset to hit-test against the position shown mid-drag instead of the
        /// committed position.
        /// </summary>
        ComponentClickResult MouseInRegion(int mouseX, int mouseY, bool bIncludeDragOffset = false);
        bool HandleClick(int mouseX, int mouseY);
    }
}
