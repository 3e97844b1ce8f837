/*
 * Draws one static shape that fills the component box. The shape is built from its parameters:
 * colours, border, shape type, angle and chamfer. The layout is built once in the constructor.
 * Update and Reset do nothing, and Render draws the shape at the component position unless it is
 * hidden.
 */
using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
namespace TelemetryRendering.Components.Background;
public class Shape : ComponentBase<ShapeParams>, IComponent
{
    protected override int DefaultWidth => 100;
    protected override int DefaultHeight => 100;
    protected override bool LockAspect => false;
    public string Editor_ComponentName => Strings.PageComponentTypes_Shape;
    public override SKSize? Editor_MinSize { get; } = new SKSize(1, 1);
    public override SKSize? Editor_MaxSize { get; }

    private BackgroundEntity _shape;

    public Shape(PageComponent pageComponent) : base(pageComponent)
    {
        CreateComponentLayout();
    }

    protected override void CreateComponentLayout()
    {
        _shape = new BackgroundEntity(0, 0, Width, Height, Scale, ComponentParams.BackgroundColor, ComponentParams.BorderColor, ComponentParams.BorderWidth, ComponentParams.Shape, ComponentParams.Angle, ComponentParams.Chamfer);

        // A rotated rectangle can reach past the component box, so clipping to the bounds is
        // turned off for it.
        if (ComponentParams.Shape == ShapeType.Rectangle && ComponentParams.Angle != 0)
        {
            ClipToComponentBounds = false;
        }


        Elements = new List<ILayoutEntity>() { _shape };
    }
    public void Reset()
    {
    }
    public void Update(Telemetry telemetry)
    {
    }
    public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
    {
        if (IsHidden)
        {
            return;
        }
        Render(canvas, X, Y);
    }


}
