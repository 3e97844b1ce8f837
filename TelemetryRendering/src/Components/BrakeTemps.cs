using System;
using System.Collections.Generic;
using SyreBex.Enums;
using SkiaSharp;
using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components
{
    /// <summary>
    /// Square widget that draws the four brake discs in a 2×2 grid, tinting each by its
    /// temperature through the configured colour bands and writing the temperature above it. The
    /// aspect ratio is locked, so Width also stands for the height in the layout maths.
    /// </summary>
    public class BrakeTemps : ComponentBase<BrakeTempParams>, IComponent
    {
        protected override int DefaultWidth => 300;

        protected override int DefaultHeight => 300;

        protected override bool LockAspect => true;

        public string Editor_ComponentName => Strings.PageComponentTypes_BrakeTemps;

        public override SKSize? Editor_MinSize { get; } = new SKSize(100, 100);

        public override SKSize? Editor_MaxSize { get; } = new SKSize(800, 800);

        private SortedList<decimal, SKColorEx> _brakeColorRangeC = new SortedList<decimal, SKColorEx>();

        private BackgroundEntity _background;

        private ImageEntity _frontLeft;

        private ImageEntity _frontRight;

        private ImageEntity _rearLeft;

        private ImageEntity _rearRight;

        private TextEntity _frontLeftTempText;

        private TextEntity _frontRightTempText;

        private TextEntity _rearLeftTempText;

        private TextEntity _rearRightTempText;

        public BrakeTemps(PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        /// <summary>
        /// All positions come from Width. Example at Width 300: each quarter is 150 × 150, the
        /// temperature text is 30 high and the disc image 108 (90% of the 120 left below the
        /// text), centred in the rest of its quarter.
        /// </summary>
        protected override void CreateComponentLayout()
        {
            _background = new BackgroundEntity(0, 0, Width, Height, Scale, ComponentParams.BackgroundColor, ComponentParams.BorderColor, ComponentParams.BorderWidth, Background.ShapeType.Rectangle);

            // An empty or missing range falls back to the default bands.
            if (ComponentParams?.ColorRangeC == null || ComponentParams.ColorRangeC.Count == 0)
            {
                _brakeColorRangeC = CreateDefaultComponentParams().ColorRangeC;
            }
            else
            {
                _brakeColorRangeC = ComponentParams.ColorRangeC;
            }

            int partWidth = (int)(Width / 2.0f);
            int partHeight = (int)(Width / 2.0f);
            int textHeight = (int)(partHeight * 0.20f);
            int imageSize = (int)((partHeight - textHeight) * 0.90f);

            int x1col = (partWidth - imageSize) / 2;
            int x2col = partWidth + x1col;
            int y1row = textHeight + (partHeight - textHeight - imageSize) / 2;
            int y2row = partHeight + y1row;

            // Starting tint only, replaced on the first Update.
            SKColor? tintColor = GetBrakeTemperatureColor(0);
            _frontLeft = new ImageEntity(x1col, y1row, imageSize, imageSize, "resource://TelemetryRendering.Resources.brakesimple.png", tintColor);
            _frontRight = new ImageEntity(x2col, y1row, imageSize, imageSize, "resource://TelemetryRendering.Resources.brakesimple.png", tintColor);
            _rearLeft = new ImageEntity(x1col, y2row, imageSize, imageSize, "resource://TelemetryRendering.Resources.brakesimple.png", tintColor);
            _rearRight = new ImageEntity(x2col, y2row, imageSize, imageSize, "resource://TelemetryRendering.Resources.brakesimple.png", tintColor);

            _frontLeftTempText = CreateTempText(0, 0, partWidth, textHeight);
            _frontRightTempText = CreateTempText(partWidth, 0, partWidth, textHeight);
            _rearLeftTempText = CreateTempText(0, partHeight, partWidth, textHeight);
            _rearRightTempText = CreateTempText(partWidth, partHeight, partWidth, textHeight);

            // The texts come last in the list, so they are drawn over the disc images.
            this.Elements = new List<ILayoutEntity>()
            {
                _background,
                _frontLeft,
                _frontRight,
                _rearLeft,
                _rearRight,
                _frontLeftTempText,
                _frontRightTempText,
                _rearLeftTempText,
                _rearRightTempText,
            };
        }

        private TextEntity CreateTempText(float x, float y, float width, float height)
        {
            return new TextEntity(x, y, width, height, 1, TextFontTypes.Default, Math.Max(6, height - 4), AlignmentMethods.Center, false)
            {
                TextColor = Skins.Widget_Text_WhiteSmoke,
                Value = "999°"
            };
        }

        /// <summary>
        /// The default bands start at 0, 200 and 600 °C: cold blue, working green and overheated
        /// red.
        /// </summary>
        private BrakeTempParams CreateDefaultComponentParams()
        {
            SKColor tooHot = new SKColor(0xFF, 0xA6, 0xA6);
            SKColor primeCold = new SKColor(0x7D, 0xCA, 0xFC);
            SKColor primeHot = new SKColor(0xA3, 0xFC, 0xA3);

            return new BrakeTempParams()
            {
                ColorRangeC = new SortedList<decimal, SKColorEx>()
                {
                    { 0M, (SKColorEx)primeCold },
                    { 200M, (SKColorEx)primeHot },
                    { 600M, (SKColorEx)tooHot },
                },
            };
        }

        public override object Editor_CreateDefaultComponentParams() => CreateDefaultComponentParams();

        /// <summary>
        /// Walks the bands from the highest key down and returns the first one whose lower bound
        /// the temperature reaches. Below every key it gives null, which leaves the disc untinted.
        /// </summary>
        private SKColor? GetBrakeTemperatureColor(float brakeTempC)
        {
            for (int i = _brakeColorRangeC.Count - 1; i >= 0; i--)
            {
                if ((decimal)brakeTempC >= _brakeColorRangeC.Keys[i])
                {
                    return _brakeColorRangeC.Values[i];
                }
            }

            return null;
        }

        public void Reset()
        {
            _frontLeftTempText.Value = "--";
            _frontRightTempText.Value = "--";
            _rearLeftTempText.Value = "--";
            _rearRightTempText.Value = "--";

            _frontLeft.Tint = GetBrakeTemperatureColor(0);
            _frontRight.Tint = GetBrakeTemperatureColor(0);
            _rearLeft.Tint = GetBrakeTemperatureColor(0);
            _rearRight.Tint = GetBrakeTemperatureColor(0);
        }

        /// <summary>
        /// Games that report no brake temperatures show dashes. The tint follows the temperature
        /// in °C regardless of the display unit.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            if (telemetry?.Car == null)
            {
                return;
            }

            if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.BrakeTemp))
            {
                Reset();
                return;
            }

            _frontLeftTempText.Value = FormatTemperature(telemetry.Car.FrontLeft.BrakeTempC);
            _frontRightTempText.Value = FormatTemperature(telemetry.Car.FrontRight.BrakeTempC);
            _rearLeftTempText.Value = FormatTemperature(telemetry.Car.RearLeft.BrakeTempC);
            _rearRightTempText.Value = FormatTemperature(telemetry.Car.RearRight.BrakeTempC);

            _frontLeft.Tint = GetBrakeTemperatureColor(telemetry.Car.FrontLeft.BrakeTempC);
            _frontRight.Tint = GetBrakeTemperatureColor(telemetry.Car.FrontRight.BrakeTempC);
            _rearLeft.Tint = GetBrakeTemperatureColor(telemetry.Car.RearLeft.BrakeTempC);
            _rearRight.Tint = GetBrakeTemperatureColor(telemetry.Car.RearRight.BrakeTempC);
        }

        /// <summary>
        /// Whole degrees in the display unit, e.g. "412°"; the cast truncates toward zero.
        /// </summary>
        private static string FormatTemperature(float brakeTempC)
        {
            if (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Fahrenheit)
            {
                return $"{(int)brakeTempC.ToDegF(0)}°";
            }

            return $"{(int)brakeTempC.ToDegC(0)}°";
        }

        /// <summary>
        /// Draws nothing when hidden. Otherwise it renders the elements at the component's own
        /// offset.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
            {
                return;
            }

            Render(canvas, X, Y);
        }
    }
}
