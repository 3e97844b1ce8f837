using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
namespace TelemetryRendering.Components.Gauge;
/// <summary>
/// Horizontal bar with F and R at its ends and a notch at the car's front brake bias; the bar
/// fills the whole component and shows "N/A" while the game reports no bias.
/// </summary>
public class BrakeBiasIndicator : ComponentBase<EmptyParams>, IComponent
{
    protected override int DefaultWidth => 300;
    protected override int DefaultHeight => 40;
    protected override bool LockAspect => false;
    private BrakeBiasBarEntity _bar;
    public string Editor_ComponentName => Strings.PageComponentTypes_BrakeBiasIndicator;
    public override SKSize? Editor_MinSize { get; } = new SKSize(100, 20);
    public override SKSize? Editor_MaxSize { get; } = null;

    public BrakeBiasIndicator(PageComponent pageComponent) : base(pageComponent)
    {
        CreateComponentLayout();
    }

    protected override void CreateComponentLayout()
    {
        // The bias is a front percentage, so the bar's range is 0 to 100.
        _bar = new BrakeBiasBarEntity(0, 0, Width, Height, AlignmentMethods.Center, 0, 100);
        Elements = new List<ILayoutEntity>() { _bar };
    }

    public void Reset()
    {
        // 0 is outside the valid bias range, so the bar shows "N/A" until the next update.
        _bar.Value = 0;
    }

    public void Update(Telemetry telemetry)
    {
        // Without car data the bias reads as 0, which the bar shows as not available.
        _bar.Value = telemetry?.Car?.FrontBrakeBiasPct ?? 0;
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
