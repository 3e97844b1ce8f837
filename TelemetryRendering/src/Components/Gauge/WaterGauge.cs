/*
 * Draws a round dial whose needle follows the car's water pressure and whose text shows the water
 * temperature in the chosen unit. CreateComponentLayout stacks the ring, face, needle and two text
 * entities, scaled from the component width. Update turns each frame's telemetry into a needle
 * angle and a temperature string. Render draws the stack at the component position unless it is
 * hidden.
 */
using System.Collections.Generic;
using SyreBex.Enums;
using SkiaSharp;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
namespace TelemetryRendering.Components.Gauge;
public class WaterGauge : ComponentBase<GaugeParams>, IComponent
{
    protected override int DefaultWidth => 212;
    protected override int DefaultHeight => 212;
    protected override bool LockAspect => true;
    private ImageEntity _background;
    private ImageEntity _face;
    private ImageEntity _needle;
    private TextEntity _temp;
    private TextEntity _tempUOM;
    public string Editor_ComponentName => Strings.PageComponentTypes_WaterGauge;
    public override SKSize? Editor_MinSize { get; } = new SKSize(106, 106);
    public override SKSize? Editor_MaxSize { get; } = new SKSize(424, 424);
    private decimal minValue = 0;
    private decimal maxValue = 600;
    private decimal minAngle = 0;
    private decimal maxAngle = 270;
    /// <summary>
    /// Degrees of needle travel per kPa, recomputed from the limits above as 270 / 600 = 0.45.
    /// </summary>
    private decimal ratio = 1;


    public WaterGauge(PageComponent pageComponent) : base(pageComponent)
    {
        CreateComponentLayout();
    }
    protected override void CreateComponentLayout()
    {
        ratio = (maxAngle - minAngle) / (maxValue - minValue);
        // Positions and font sizes are set on a 424-unit design. At the default width of 212, the
        // unit label lands at (161, 112) with a 14-point font.
        float scale = Width / 424f;
        var ringType = ComponentParams?.RingType ?? GaugeRingType.Chrome;
        SKColor? finalFaceTint = ComponentParams?.FaceTintColor;

        SKColor? needleTint = null;
        if (finalFaceTint.HasValue)
        {
            finalFaceTint.Value.ToHsl(out float h, out float s, out float l);
            // The needle tint is the face tint with saturation 5 lower and lightness 5 higher.
            // With no face tint, the needle stays untinted.
            needleTint = SKColor.FromHsl(h, s - 5, l + 5);
        }

        // The ring image is chosen by the ring type's numeric value, with Chrome as the default.
        _background = new ImageEntity(0, 0, Width, Height, $"resource://TelemetryRendering.Resources.gauge_ring_{(int)ringType}.png", null);
        _face = new ImageEntity(0, 0, Width, Height, $"resource://TelemetryRendering.Resources.gauge_face_water.png", finalFaceTint);
        _needle = new ImageEntity(0, 0, Width, Height, $"resource://TelemetryRendering.Resources.gauge_needle.png", needleTint);
        _temp = new TextEntity((250 * scale), (236 * scale),
            (82 * scale), (76 * scale), 1, TextFontTypes.Default, (48 * scale), AlignmentMethods.Left, false);
        _tempUOM = new TextEntity((322 * scale), (224 * scale),
            (40 * scale), (36 * scale), 1, TextFontTypes.Default, (28 * scale), AlignmentMethods.Center, false);
        _temp.TextColor = Skins.Gauge_Text_Yellow;
        _temp.Value = "0";
        _tempUOM.TextColor = Skins.Gauge_Text_LightGray;
        _tempUOM.Value = ComponentFactory.UOM_TemperatureString;
        Elements = new List<ILayoutEntity>() { _background, _face, _needle, _temp, _tempUOM };
    }
    public void Reset()
    {
        // Reset leaves the text empty rather than the "0" a new layout shows.
        _needle.Angle = 0;
        _temp.Value = "";
    }
    public void Update(Telemetry telemetry)
    {
        if (telemetry?.Car != null)
        {
            // Pressure becomes degrees and is clamped to 0–270. For example, 200 kPa gives 90, and
            // anything over 600 kPa holds at 270.
            var calculated = (ratio * telemetry.Car.WaterPressureKPA);
            if (calculated > maxAngle)
            {
                calculated = maxAngle;
            }
            if (calculated < minAngle)
            {
                calculated = minAngle;
            }
            _needle.Angle = (float)(minAngle + calculated);
            if (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Fahrenheit)
            {
                // When Fahrenheit is selected, ToDegF converts the Celsius value before it is
                // cast.
                _temp.Value = ((int)telemetry.Car.WaterTempC.ToDegF()).ToString();
            }
            else
            {
                // Casting to int drops the fraction, so 95.9 °C shows as 95.
                _temp.Value = ((int)telemetry.Car.WaterTempC).ToString();
            }
        }
        else
        {
            // With no car data, the needle returns to the minimum angle and the temperature is
            // cleared.
            _needle.Angle = (float)(minAngle);
            _temp.Value = string.Empty;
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
