/*
 * Shows a fixed text box for layout design: CreateComponentLayout wraps the params' text and
 * colors in one TextEntity sized to the component, and Render draws it through the base render
 * path. Telemetry updates leave it unchanged.
 */
using SkiaSharp;
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Drawing;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components
{
    /* **** DEBUG USE ONLY: a simple textbox for designing layouts **** */
    public class DebugBox : ComponentBase<DebugBoxParams>, IComponent
    {
        private TextEntity _text;

        public string Editor_ComponentName => Strings.PageComponentTypes_DebugBox;

        protected override int DefaultWidth => 100;

        protected override int DefaultHeight => 100;

        /// <summary>
        /// With false, editor resizing changes width and height independently instead of scaling by
        /// DefaultHeight/DefaultWidth.
        /// </summary>
        protected override bool LockAspect => false;

        /// <summary>
        /// Minimum editor size
        /// </summary>
        public override SKSize? Editor_MinSize { get; } = new SKSize(32, 32);

        /// <summary>
        /// Allow infinite scaling up
        /// </summary>
        public override SKSize? Editor_MaxSize { get; } = null;

        public DebugBox(PageComponent pageComponent) : base(pageComponent)
        {
            // Builds Elements up front, because the base Render loops over Elements.
            CreateComponentLayout();
        }

        /// <summary>
        /// Create elements / calculate dynamic positions etc
        /// </summary>
        protected override void CreateComponentLayout()
        {
            // Calculate drawing position / size
            _text = new TextEntity(0, 0, Width, Height, (float)Scale, AlignmentMethods.Center, false)
            {
                TextColor = SKColors.Black,
                Value = ComponentParams.Text ?? "",
                BackgroundColor = (SKColor)ComponentParams.BackgroundColor,
                BorderColor = (SKColor)ComponentParams.BorderColor,
                BorderWidth = 2
            };

            // The base ResizeElements calls this method, so replacing the list rebuilds the entity
            // at the new Width and Height.
            Elements = new List<ILayoutEntity>()
            {
                _text
            };
        }

        public void Reset()
        {

        }

        public void Update(Telemetry telemetry)
        {
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // Returning here skips the base Render, so scroll momentum and the click, resize and
            // properties rectangles stay unchanged while hidden.
            if (IsHidden)
                return;

            Render(canvas, X, Y);
        }
    }
}
