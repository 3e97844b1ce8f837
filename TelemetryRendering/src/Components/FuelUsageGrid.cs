/*
 * Wraps a data grid built from the fuel-usage default parameters as a page component, so the grid
 * can be sized, placed and hidden like any other component. The constructor builds the grid once.
 * Reset and Update go straight to it. Render draws the grid at the component's position and then
 * this component's own element list, which holds no entities.
 */
using SkiaSharp;
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components
{
    public class FuelUsageGrid : ComponentBase<EmptyParams>, IComponent
    {
        protected override int DefaultWidth => 200;
        protected override int DefaultHeight => 640;
        protected override bool LockAspect => false;
        public string Editor_ComponentName => Strings.PageComponentTypes_FuelUsageDataGrid;
        public override SKSize? Editor_MaxSize { get; } = null;
        public override SKSize? Editor_MinSize { get; } = new SKSize(64, 64);

        /// <summary>
        /// Owned inner grid; it is replaced each time CreateComponentLayout runs.
        /// </summary>
        DataGrid.DataGrid _grid;

        public FuelUsageGrid(PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            // Height is divided by Scale in decimal and then truncated, so the grid defaults are
            // sized in unscaled units; for example, a height of 640 at scale 2 gives 320.
            DataGridParams gridParams = DataGrid.DataGrid.GetDefaultParams_FuelUsageGrid((int)((decimal)Height / Scale));
            // The child component starts at 0,0 with this component's full size and scale, because
            // it is drawn relative to the origin passed in at render time.
            PageComponent gridComponent = new PageComponent(PageComponentTypes.DataGrid, 0, 0, (int)Width, (int)Height, Anchor.TopLeft, gridParams)
            {
                Scale = Scale
            };
            _grid = new DataGrid.DataGrid(gridComponent);

            Elements = new List<ILayoutEntity>();
        }

        public void Reset()
        {
            _grid.Reset();
        }

        public void Update(Telemetry telemetry)
        {
            _grid.Update(telemetry);
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
                return;
            float x = X;
            float y = Y;
            // The grid is drawn first, so anything in this component's own element list would
            // appear over it.
            _grid.Render(canvas, x, y);
            Render(canvas, x, y);
        }
    }
}
