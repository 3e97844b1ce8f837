using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
namespace TelemetryRendering.Components.Gauge;
/// <summary>
/// Same layout as the oil and water gauges; the needle follows the fuel level as a fraction of
/// the tank and the text shows the fuel left. Layout coordinates are authored for a 424-pixel
/// face and scaled down to the actual width.
/// </summary>
public class FuelGauge : ComponentBase<GaugeParams>, IComponent
{
    protected override int DefaultWidth => 212;
    protected override int DefaultHeight => 212;
    protected override bool LockAspect => true;
    private ImageEntity _background;
    private ImageEntity _face;
    private ImageEntity _needle;
    private TextEntity _fuel;
    private TextEntity _fuelUOM;
    public string Editor_ComponentName => Strings.PageComponentTypes_FuelGauge;
    public override SKSize? Editor_MinSize { get; } = new SKSize(106, 106);
    public override SKSize? Editor_MaxSize { get; } = new SKSize(424, 424);
    private decimal minValue = 0;
    private decimal maxValue = 1;
    private decimal minAngle = 0;
    private decimal maxAngle = 270;
    private decimal ratio = 1;

    public FuelGauge(PageComponent pageComponent) : base(pageComponent)
    {
        CreateComponentLayout();
    }

    protected override void CreateComponentLayout()
    {
        // Degrees of needle sweep per tank fraction: (270 - 0) / (1 - 0) = 270, so a half-full
        // tank points the needle at 135 degrees.
        ratio = (maxAngle - minAngle) / (maxValue - minValue);
        float scale = Width / 424f;
        var ringType = ComponentParams?.RingType ?? GaugeRingType.Chrome;
        SKColor? finalFaceTint = ComponentParams?.FaceTintColor;

        SKColor? needleTint = null;
        if (finalFaceTint.HasValue)
        {
            finalFaceTint.Value.ToHsl(out float h, out float s, out float l);
            // As on the oil gauge, the needle takes the face tint 5 down in saturation and 5 up
            // in lightness.
            needleTint = SKColor.FromHsl(h, s - 5, l + 5);
        }

        _background = new ImageEntity(0, 0, Width, Height, $"resource://TelemetryRendering.Resources.gauge_ring_{(int)ringType}.png", null);
        _face = new ImageEntity(0, 0, Width, Height, $"resource://TelemetryRendering.Resources.gauge_face_fuel.png", finalFaceTint);
        _needle = new ImageEntity(0, 0, Width, Height, $"resource://TelemetryRendering.Resources.gauge_needle.png", needleTint);
        _fuel = new TextEntity((250 * scale), (236 * scale),
            (82 * scale), (76 * scale), 1, TextFontTypes.Default, (48 * scale), AlignmentMethods.Left, false);
        _fuelUOM = new TextEntity((322 * scale), (224 * scale),
            (40 * scale), (36 * scale), 1, TextFontTypes.Default, (28 * scale), AlignmentMethods.Center, false);
        _fuel.TextColor = Skins.Gauge_Text_Yellow;
        _fuel.Value = "0";
        _fuelUOM.TextColor = Skins.Gauge_Text_LightGray;
        _fuelUOM.Value = ComponentFactory.UOM_FuelString;
        // List order is draw order: ring, then face, then needle, then the two text boxes on top.
        Elements = new List<ILayoutEntity>() { _background, _face, _needle, _fuel, _fuelUOM };
    }
    public void Reset()
    {
        _needle.Angle = 0;
        _fuel.Value = "";
    }
    public void Update(Telemetry telemetry)
    {
        if (telemetry?.Car != null)
        {
            // The tank fraction comes from the level and capacity in litres; a game that reports
            // no capacity falls back to its fuel percentage.
            decimal fraction = telemetry.Car.FuelCapacityL > 0
                ? telemetry.Car.FuelLevel / telemetry.Car.FuelCapacityL
                : telemetry.Car.FuelLevelPct / 100M;
            // The fraction is clamped to the sweep, so an overfilled reading pins the needle at
            // 270 and a negative one rests it at 0.
            var calculated = (ratio * fraction);
            if (calculated > maxAngle)
            {
                calculated = maxAngle;
            }
            if (calculated < minAngle)
            {
                calculated = minAngle;
            }
            _needle.Angle = (float)(minAngle + calculated);
            // Whole litres fit the text box; the unit label comes from the fuel setting.
            _fuel.Value = telemetry.Car.FuelLevel.ToLitres(0).ToString();
        }
        else
        {
            // Without car data the needle drops to its rest angle and the reading is blanked.
            _needle.Angle = (float)(minAngle);
            _fuel.Value = string.Empty;
        }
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
