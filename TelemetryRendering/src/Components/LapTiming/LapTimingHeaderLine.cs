using System.Collections.Generic;

using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.LapTiming
{
    /// <summary>
    /// Header of the lap table: one label per column over a dark bar. The labels are fixed, so the
    /// header is built once per column layout and never updated.
    /// </summary>
    public class LapTimingHeaderLine : ComponentBase<EmptyParams>
    {
        #region Fields

        private List<LapTimingColumn> _columns;

        #endregion

        #region Properties

        protected override int DefaultWidth => 640;
        protected override int DefaultHeight => 32;
        protected override bool LockAspect => false;

        #endregion

        /// <summary>
        /// Takes the columns already fitted to the width; they are laid out left to right from x
        /// = 0 of this line.
        /// </summary>
        public LapTimingHeaderLine(int x, int y, int width, int height, Anchor anchor, List<LapTimingColumn> columns, decimal scale)
            : base(new PageComponent(PageComponentTypes.None, x, y, width, height, anchor) { Scale = scale })
        {
            _columns = columns ?? new List<LapTimingColumn>();

            CreateComponentLayout();
        }

        #region Internals

        protected override void CreateComponentLayout()
        {
            // Nothing is built until the constructor has stored the columns.
            if (_columns == null)
            {
                Elements = new List<ILayoutEntity>();
                return;
            }

            var elements = new List<ILayoutEntity>
            {
                new BackgroundEntity(0, 0, Width, Height, Skins.TimingHeader_BG)
            };

            int currentX = 0;
            foreach (var column in _columns)
            {
                var label = new TextEntity(currentX, 0, column.Width, Height, (float)Scale, TextFontTypes.Default, 14, column.Alignment, false);
                label.TextColor = Skins.TimingHeader_Text;
                label.ShrinkToFit = true;
                label.Value = column.HeaderText;
                elements.Add(label);

                currentX += column.Width;
            }

            Elements = elements;
        }

        #endregion

        #region ILayoutEntity

        /// <summary>
        /// The header's own position is added to the offsets, so the caller passes the table's
        /// origin.
        /// </summary>
        public new void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (IsHidden) { return; }

            base.Render(canvas, X + xOffset, Y + yOffset);
        }

        #endregion
    }
}
