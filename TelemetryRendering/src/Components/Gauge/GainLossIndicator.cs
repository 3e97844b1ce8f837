using System;
using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
namespace TelemetryRendering.Components.Gauge;
/// <summary>
/// Bar centred on zero that grows left in the gain colour when the player is ahead of the
/// reference lap and right in the loss colour when behind; one second fills a half.
/// </summary>
public class GainLossIndicator : ComponentBase<EmptyParams>, IComponent
{
    protected override int DefaultWidth => 300;
    protected override int DefaultHeight => 24;
    protected override bool LockAspect => false;
    private GainLossBarEntity _bar;
    public string Editor_ComponentName => Strings.PageComponentTypes_GainLossIndicator;
    public override SKSize? Editor_MinSize { get; } = new SKSize(64, 8);
    public override SKSize? Editor_MaxSize { get; } = null;

    public GainLossIndicator(PageComponent pageComponent) : base(pageComponent)
    {
        CreateComponentLayout();
    }

    protected override void CreateComponentLayout()
    {
        // The range is one second either side of zero, matching how far the bar grows.
        _bar = new GainLossBarEntity(0, 0, Width, Height, Math.Max(8, (int)(Height * 0.7)), AlignmentMethods.Center, -1, 1, 1);
        Elements = new List<ILayoutEntity>() { _bar };
    }

    public void Reset()
    {
        _bar.Value = 0;
    }

    public void Update(Telemetry telemetry)
    {
        // A negative delta to the reference lap is time gained; without a player nothing is
        // drawn.
        _bar.Value = telemetry?.Player?.ReferenceDeltaTime ?? 0;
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
