using System;
using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Components.Background;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
namespace TelemetryRendering.Components.Gauge;
/// <summary>
/// Fuel left as a text reading beside a bar filled to the tank percentage. A wide component puts
/// the text on the left and the bar on the right; a tall one stacks the text above the bar.
/// </summary>
public class FuelLevelGauge : ComponentBase<FuelLevelGaugeParams>, IComponent
{
    protected override int DefaultWidth => 300;
    protected override int DefaultHeight => 60;
    protected override bool LockAspect => false;
    private BackgroundEntity _background;
    private TextEntity _fuel;
    private BarEntity _bar;
    public string Editor_ComponentName => Strings.PageComponentTypes_FuelLevelGauge;
    public override SKSize? Editor_MinSize { get; } = new SKSize(48, 24);
    public override SKSize? Editor_MaxSize { get; } = null;

    public FuelLevelGauge(PageComponent pageComponent) : base(pageComponent)
    {
        CreateComponentLayout();
    }

    protected override void CreateComponentLayout()
    {
        _background = new BackgroundEntity(0, 0, Width, Height, Scale, ComponentParams.BackgroundColor, ComponentParams.BorderColor, ComponentParams.BorderWidth, ShapeType.Rectangle);

        // The margin is 10% of the shorter side. At the default 300x60 it is 6: the text takes
        // 30% of the width (90) and the bar the rest less three margins (192x48).
        int margin = (int)(Math.Min(Width, Height) * 0.1);
        bool bVertical = Height > Width;
        int textW = bVertical ? (int)(Width - 2 * margin) : (int)(Width * 0.3);
        int textH = bVertical ? (int)(Height * 0.2) : (int)(Height - 2 * margin);
        int barX = bVertical ? margin : margin + textW + margin;
        int barY = bVertical ? margin + textH + margin : margin;
        int barW = bVertical ? textW : (int)(Width - textW - 3 * margin);
        int barH = bVertical ? (int)(Height - textH - 3 * margin) : textH;

        _fuel = new TextEntity(margin, margin, textW, textH, 1, TextFontTypes.Default, Math.Max(8, (int)(Math.Min(textH, textW / 3) * 0.8)), AlignmentMethods.Center, false);
        _fuel.TextColor = Skins.Widget_Text_WhiteSmoke;
        _fuel.Value = "0" + ComponentFactory.UOM_FuelString;

        // The bar runs 0 to 100 percent of the tank and prints its value with a percent sign.
        _bar = new BarEntity(barX, barY, barW, barH, Math.Max(8, (int)(Math.Min(barW, barH) * 0.5)), AlignmentMethods.Center, 0, 100, 0)
        {
            IsBold = true,
            BarColor = SKColors.Green,
            TextColor = SKColors.White,
            ValueUOM = "%",
            Value = 0
        };

        Elements = new List<ILayoutEntity>() { _background, _fuel, _bar };
    }

    public void Reset()
    {
        _fuel.Value = "";
        _bar.Value = 0;
    }

    public void Update(Telemetry telemetry)
    {
        if (telemetry?.Car == null)
        {
            return;
        }

        // The tank percentage comes from level and capacity in litres; a game that reports no
        // capacity falls back to its own fuel percentage. The cast drops the fraction.
        decimal pct = telemetry.Car.FuelCapacityL > 0
            ? telemetry.Car.FuelLevel / telemetry.Car.FuelCapacityL * 100M
            : telemetry.Car.FuelLevelPct;
        _bar.Value = (int)Math.Max(0, Math.Min(100, pct));
        _fuel.Value = telemetry.Car.FuelLevel.ToLitres(1).ToString() + ComponentFactory.UOM_FuelString;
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
