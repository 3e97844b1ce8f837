/*
 * Draws a top-down drivetrain diagram with four wheels, scaled to the component's width and
 * height. Each wheel has a temperature label beside it and a pressure label in the gap between the
 * front and rear rows. Construction builds every image and text entity once and fixes their
 * positions, so the layout must exist before any Update, Reset or Render call. Update then changes
 * only angles, tints, visibility and text on those same entities. It applies steering and lock or
 * slip feedback on every call but rewrites the labels at most once per 250 ms.
 */
namespace TelemetryRendering.Components
{
    using System;
    using System.Collections.Generic;
    using TelemetryEngine;
    using TelemetryEngine.Telemetry;
    using TelemetryEngine.Extensions;
    using SkiaSharp;
    using TelemetryRendering.Components;
    using TelemetryRendering.Layouts;
    using TelemetryRendering.Layouts.ComponentParams;
    using TelemetryRendering.LayoutEntities;
    using SyreBex.Enums;

    /// <summary>
    /// Represents the Drivetrain component that displays tyre temperatures, 
    /// wheel positions with visual feedback for locking/slipping, and tyre pressures.
    /// </summary>
    public class Drivetrain : ComponentBase<EmptyParams>, IComponent
	{
        #region Private Members

        /// <summary>
        /// Untinted background and front wheel images; only the front wheels turn with steering.
        /// </summary>
        private ImageEntity _driveTrain;
        private ImageEntity _frontLeft;
        private ImageEntity _frontRight;
        /// <summary>
        /// Overlay copies of each wheel, drawn from white images so a tint can colour them and
        /// shown only while that tyre locks or slips. The rear wheels have no untinted entity, so
        /// the rear entities appear only in those states.
        /// </summary>
        private ImageEntity _frontLeftTinted;
        private ImageEntity _frontRightTinted;
        private ImageEntity _rearLeftTinted;
        private ImageEntity _rearRightTinted;
        private TextEntity _frontLeftTempText;
        private TextEntity _frontRightTempText;
        private TextEntity _rearLeftTempText;
        private TextEntity _rearRightTempText;
        private TextEntity _frontLeftPressureText;
        private TextEntity _frontRightPressureText;
        private TextEntity _rearLeftPressureText;
        private TextEntity _rearRightPressureText;

        /// <summary>
        /// Time of the last label refresh; starting at DateTime.MinValue makes the first Update
        /// pass the 250 ms throttle.
        /// </summary>
        private DateTime _lastUpdateDateTimeUTC = DateTime.MinValue;

        private SKColor _colorNone = SKColors.Transparent;
        /// <summary>
        /// Overlay tints: the lock colour is the same red as the 110 band of the temperature range,
        /// and the spin colour is the same green as the 70 band.
        /// </summary>
        private SKColor? _colorLock = new SKColor(255, 166, 166);
        private SKColor? _colorSpin = new SKColor(163, 252, 163);

        /// <summary>
        /// Temperature thresholds in Celsius, kept in ascending key order, each mapping to the
        /// colour used from that key upward; CreateComponentLayout rebuilds it before any lookup.
        /// </summary>
        private SortedList<decimal, SKColorEx> _tyreColorRangeC = new SortedList<decimal, SKColorEx>();

        /// <summary>
        /// The default width of this element 
        /// </summary>
        protected override int DefaultWidth
        {
            // The 560×650 default shares its aspect ratio with the 224×260 minimum (0.4×) and the
            // 1120×1300 maximum (2×), which LockAspect holds while resizing.
            get { return 560; }
        }

        /// <summary>
        /// The default height of this element 
        /// </summary>
        protected override int DefaultHeight
        {
            get { return 650; }
        }

        /// <summary>
        /// Locks the aspect between the width and height
        /// </summary>
        protected override bool LockAspect => true;

        #endregion
        #region IComponent Members

        /// <summary>
        /// Gets the name of the component that is seen in the layout editor
        /// </summary>
        public string Editor_ComponentName
        {
            get { return Strings.PageComponentTypes_Drivetrain; }
        }

        /// <summary>
        /// Gets the minimum size of the component when resizing in the layout editor in pixels
        /// </summary>
        public override SKSize? Editor_MinSize { get; } = new SKSize(224f, 260f);

        /// <summary>
        /// Gets the maximum size of the component when resizing in the layout editor in pixels
        /// </summary>
        public override SKSize? Editor_MaxSize { get; } = new SKSize(1120f, 1300f);

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a instance of Drivetrain
        /// This is a telmetry page layout component that displays drivetrain and tyre statistics
        /// </summary>
        /// <param name="pageComponent">The component settings</param>
        public Drivetrain(PageComponent pageComponent) : base(pageComponent)
        {
            // Builds every entity at once, so Update, Reset and Render can rely on each field
            // being set.
            CreateComponentLayout();
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Creates the layout entities that are rendered onto the skia canvas
        /// </summary>
        protected override void CreateComponentLayout()
        {
            // Must come before the GetTyreTemperatureColor call below, which reads this list.
            _tyreColorRangeC = CreateDefaultColorRange();

            // Worked numbers at the default 560×650 size: half width 280, label height 42,
            // pressure label height 31 and a side margin of 84 on each side. That leaves an image
            // box 392 wide and 650 high.
            int iHalfWidth = (int)(Width / 2f);
            int iLabelHeight = (int)((decimal)iHalfWidth * 0.15M);
            int iPressureHeight = (int)((decimal)iLabelHeight * 0.75M);
            int iIconWidth = iLabelHeight * 2;
            int iIconWidth2 = (int)(Width - iIconWidth * 2);
            int iIconHeight = (int)Height;

            // Wheel sizes and positions are given in a 720×1300 reference frame and scaled into
            // the image box; at default size the scales are about 0.544 and 0.5.
            decimal dScaleWidth = (decimal)iIconWidth2 / 720M;
            decimal dScaleHeight = (decimal)iIconHeight / 1300M;

            // At default size the front wheels come out 65×124 and the rear wheels 76×130.
            int iWheelIconWidth = (int)(120M * dScaleWidth);
            int iWheelIconHeight = (int)(248M * dScaleHeight);
            int iRearWheelWidth = (int)(140M * dScaleWidth);
            int iRearWheelHeight = (int)(260M * dScaleHeight);

            // Offsets from the image box's left edge: iRightX is 84 + (int)326.67 = 410 at default
            // size, and the front and rear rows start at Y 27 and 518.
            int iLeftX = iIconWidth + (int)(0M * dScaleWidth);
            int iRightX = iIconWidth + (int)(600M * dScaleWidth);
            int iFrontY = (int)(54M * dScaleHeight);
            int iRearY = (int)(1036M * dScaleHeight);

            _driveTrain = new ImageEntity(
                iIconWidth, 0, iIconWidth2, iIconHeight,
                "resource://TelemetryRendering.Resources.drivetrain.png");

            _frontLeft = new ImageEntity(
                iLeftX, iFrontY, iWheelIconWidth, iWheelIconHeight,
                "resource://TelemetryRendering.Resources.drivetrain_front_wheel.png");
            // FlipX mirrors the left-hand wheels so both sides share one image.
            _frontLeft.FlipX = true;
            _frontRight = new ImageEntity(
                iRightX, iFrontY, iWheelIconWidth, iWheelIconHeight,
                "resource://TelemetryRendering.Resources.drivetrain_front_wheel.png");

            // 80 falls in the 70 band, so the overlays start green; Update replaces the tint
            // before any overlay becomes visible.
            SKColor? tyreTempColor = GetTyreTemperatureColor(80);
            _frontLeftTinted = new ImageEntity(
                iLeftX, iFrontY, iWheelIconWidth, iWheelIconHeight,
                "resource://TelemetryRendering.Resources.drivetrain_front_wheel_white.png", tyreTempColor);
            _frontLeftTinted.FlipX = true;
            _frontRightTinted = new ImageEntity(
                iRightX, iFrontY, iWheelIconWidth, iWheelIconHeight,
                "resource://TelemetryRendering.Resources.drivetrain_front_wheel_white.png", tyreTempColor);
            _rearLeftTinted = new ImageEntity(
                iLeftX, iRearY, iRearWheelWidth, iRearWheelHeight,
                "resource://TelemetryRendering.Resources.drivetrain_rear_wheel_white.png", tyreTempColor);
            _rearLeftTinted.FlipX = true;
            // The rear right overlay sits 10 pixels left of the right column, an offset that is
            // not scaled with the component size.
            _rearRightTinted = new ImageEntity(
                iRightX - 10, iRearY, iRearWheelWidth, iRearWheelHeight,
                "resource://TelemetryRendering.Resources.drivetrain_rear_wheel_white.png", tyreTempColor);
            //tint
            _frontLeftTinted.Visible = false;
            // All four overlays start hidden and stay so until Update reports a locked or slipping
            // tyre.
            _frontRightTinted.Visible = false;
            _rearLeftTinted.Visible = false;
            _rearRightTinted.Visible = false;


            // row heights
            int iTempRow = (int)(_frontLeft.Y + (_frontLeft.Height / 2f) - (iLabelHeight / 2));
            // Both rows centre a label of iLabelHeight on a wheel's vertical middle: 27 + 62 - 21
            // = 68 for the front row and 518 + 65 - 21 = 562 for the rear. iPressRow positions the
            // rear temperature labels.
            int iPressRow = (int)(_rearLeftTinted.Y + (_rearLeftTinted.Height / 2f) - (iLabelHeight / 2));

            // temperature labels
            _frontLeftTempText = new TextEntity(_frontLeft.X - iIconWidth, iTempRow, iIconWidth, iLabelHeight, 1f, TextFontTypes.Default,
                (float)(iLabelHeight - 4), AlignmentMethods.Right);
            // Left labels fill the 84-wide margin from X 0 and are right-aligned toward the wheel.
            // Right labels start at the right front wheel's edge (410 + 65 = 475) and are
            // left-aligned. The rear labels reuse the front wheels' columns, and the font size is
            // the label height less 4.
            _frontRightTempText = new TextEntity(_frontRight.X + _frontRight.Width, iTempRow, iIconWidth, iLabelHeight, 1f, TextFontTypes.Default,
                (float)(iLabelHeight - 4), AlignmentMethods.Left, false);
            _rearLeftTempText = new TextEntity(_frontLeft.X - iIconWidth, iPressRow, iIconWidth, iLabelHeight, 1f, TextFontTypes.Default,
                (float)(iLabelHeight - 4), AlignmentMethods.Right);
            _rearRightTempText = new TextEntity(_frontRight.X + _frontRight.Width, iPressRow, iIconWidth, iLabelHeight, 1f, TextFontTypes.Default,
                (float)(iLabelHeight - 4), AlignmentMethods.Left);
            // Sample values shown until Reset or the first refresh in Update replaces them.
            _frontLeftTempText.Value = "999°";
            _frontLeftTempText.TextColor = Skins.Widget_Text_WhiteSmoke;
            _frontRightTempText.Value = "999°";
            _frontRightTempText.TextColor = Skins.Widget_Text_WhiteSmoke;
            _rearLeftTempText.Value = "999°";
            _rearLeftTempText.TextColor = Skins.Widget_Text_WhiteSmoke;
            _rearRightTempText.Value = "999°";
            _rearRightTempText.TextColor = Skins.Widget_Text_WhiteSmoke;

            // pressure labels
            int iLeftColX = (int)(_frontLeft.X + (_frontLeft.Width / 2f)) - iIconWidth / 2;
            // Each pressure label is 84 wide and centred on its wheel column: (int)(84 + 32.5) -
            // 42 = 74 on the left and (int)(410 + 32.5) - 42 = 400 on the right.
            int iRightColX = (int)(_frontRight.X + (_frontRight.Width / 2f)) - iIconWidth / 2;
            // Front pressures sit 4 pixels below the front wheels (Y 155 at default size) and rear
            // pressures 4 pixels above the rear wheels (Y 483), so both fall between the rows.
            _frontLeftPressureText = new TextEntity((float)iLeftColX, _frontLeft.Y + _frontLeft.Height + 4, iIconWidth, iPressureHeight,
                1f, TextFontTypes.Default, iPressureHeight - 4, AlignmentMethods.Center);
            _frontRightPressureText = new TextEntity((float)iRightColX, _frontRight.Y + _frontRight.Height + 4, iIconWidth, iPressureHeight,
                1f, TextFontTypes.Default, iPressureHeight - 4, AlignmentMethods.Center);
            _rearLeftPressureText = new TextEntity((float)iLeftColX, _rearLeftTinted.Y - iPressureHeight - 4, iIconWidth, iPressureHeight,
                1f, TextFontTypes.Default, iPressureHeight - 4, AlignmentMethods.Center);
            _rearRightPressureText = new TextEntity((float)iRightColX, _rearRightTinted.Y - iPressureHeight - 4, iIconWidth, iPressureHeight,
                1f, TextFontTypes.Default, iPressureHeight - 4, AlignmentMethods.Center);
            // Update later writes only the number, without a unit, in place of this sample text.
            _frontLeftPressureText.Value = "99 Psi";
            _frontLeftPressureText.TextColor = Skins.Widget_Text_WhiteSmoke;
            _frontRightPressureText.Value = "99 Psi";
            _frontRightPressureText.TextColor = Skins.Widget_Text_WhiteSmoke;
            _rearLeftPressureText.Value = "99 Psi";
            _rearLeftPressureText.TextColor = Skins.Widget_Text_WhiteSmoke;
            _rearRightPressureText.Value = "99 Psi";
            _rearRightPressureText.TextColor = Skins.Widget_Text_WhiteSmoke;

            // Collects every entity into the base class's Elements list; the fields keep
            // references to the same objects, so Update changes them in place.
            Elements = new List<ILayoutEntity>()
            {
                _driveTrain,
                _frontLeft,
                _frontRight,
                _frontLeftTinted,
                _frontRightTinted,
                _rearLeftTinted,
                _rearRightTinted,
                _frontLeftTempText,
                _frontRightTempText,
                _rearLeftTempText,
                _rearRightTempText,
                _frontLeftPressureText,
                _frontRightPressureText,
                _rearLeftPressureText,
                _rearRightPressureText
            };
        }

        /// <summary>
        /// Creates the tyre color ruleset (color choices for tyre temperatures)
        /// </summary>
        /// <returns>A sorted list where the key is the temperature and the value is the color to use</returns>
        private SortedList<decimal, SKColorEx> CreateDefaultColorRange()
        {
            SKColor colorRed = new SKColor(255, 166, 166);
            SKColor colorBlue = new SKColor(125, 202, 252);
            SKColor colorGreen = new SKColor(163, 252, 163);
            // Keys are lower bounds: 0 up to 70 is blue, 70 up to 110 green, and 110 or more red;
            // below 0 no colour applies.
            return new SortedList<decimal, SKColorEx>()
            {
                { 0, colorBlue },
                { 70, colorGreen },
                { 110, colorRed }
            };
        }

        /// <summary>
        /// Creates the default class parameters
        /// </summary>
        /// <returns>A new instance of the EmptyParams class</returns>
        public override object Editor_CreateDefaultComponentParams()
        {
            // The component has no settings of its own, so its parameters are an empty object.
            return new EmptyParams();
        }

        /// <summary>
        /// Gets the corresponding color by tyre temperature attempting to match the largest range first
        /// </summary>
        /// <param name="tyreTempC">The tyre temperature in celcius</param>
        /// <returns>The tyre temperature matching the temperature</returns>
        private SKColor? GetTyreTemperatureColor(float tyreTempC)
        {
            // Scans from the highest threshold down and returns the first key that does not exceed
            // the temperature. For example, 95 skips 110 and matches 70 for green, while exactly
            // 110 gives red. A temperature below the lowest key returns null, and callers then
            // keep the existing colour.
            for (int i = _tyreColorRangeC.Count - 1; i >= 0; i--)
            {
                if ((decimal)tyreTempC >= _tyreColorRangeC.Keys[i]) return _tyreColorRangeC.Values[i];
            }
            return null;
        }

        /// <summary>
        /// Sets this Drivetrain to an empty state for previews
        /// </summary>
        public void Reset()
        {
            // Clears every label to dashes and straightens the front wheels. The overlays keep
            // their current angle, tint and visibility, and the refresh timer is left as it is.
            _frontLeftTempText.Value = "--";
            _frontRightTempText.Value = "--";
            _rearLeftTempText.Value = "--";
            _rearRightTempText.Value = "--";
            _frontLeftPressureText.Value = "--";
            _frontRightPressureText.Value = "--";
            _rearLeftPressureText.Value = "--";
            _rearRightPressureText.Value = "--";
            _frontLeft.Angle = 0;
            _frontRight.Angle = 0;
        }

        /// <summary>
        /// Updates the telemetry values
        /// </summary>
        /// <param name="telemetry">The telemetry we are updating with</param>
        public void Update(Telemetry telemetry)
        {
            // Scales the steering percentage into a wheel angle, so a SteeringPct of 50 gives 15.
            // Only the front wheels and their overlays turn.
            const decimal STEERING_ANGLE_SCALAR = 0.3M;

            float steeringAngle = (float)(telemetry.Car.SteeringPct * STEERING_ANGLE_SCALAR);
            _frontLeft.Angle = steeringAngle;
            _frontRight.Angle = steeringAngle;
            _frontLeftTinted.Angle = steeringAngle;
            _frontRightTinted.Angle = steeringAngle;

            // tint color
            _frontLeftTinted.Tint = telemetry.Car.FrontLeft.TyreIsLocked ? _colorLock : (telemetry.Car.FrontLeft.IsTyreSlipping ? _colorSpin : null);
            // For each tyre, a lock wins over a slip when both are reported; with neither, the
            // tint is cleared to null.
            _frontRightTinted.Tint = telemetry.Car.FrontRight.TyreIsLocked ? _colorLock : (telemetry.Car.FrontRight.IsTyreSlipping ? _colorSpin : null);
            _rearLeftTinted.Tint = telemetry.Car.RearLeft.TyreIsLocked ? _colorLock : (telemetry.Car.RearLeft.IsTyreSlipping ? _colorSpin : null);
            _rearRightTinted.Tint = telemetry.Car.RearRight.TyreIsLocked ? _colorLock : (telemetry.Car.RearRight.IsTyreSlipping ? _colorSpin : null);

            // should we be displaying a tint
            _frontLeftTinted.Visible = telemetry.Car.FrontLeft.TyreIsLocked || telemetry.Car.FrontLeft.IsTyreSlipping;
            // An overlay is shown exactly when its tyre locks or slips, matching the tint chosen
            // above.
            _frontRightTinted.Visible = telemetry.Car.FrontRight.TyreIsLocked || telemetry.Car.FrontRight.IsTyreSlipping;
            _rearLeftTinted.Visible = telemetry.Car.RearLeft.TyreIsLocked || telemetry.Car.RearLeft.IsTyreSlipping;
            _rearRightTinted.Visible = telemetry.Car.RearRight.TyreIsLocked || telemetry.Car.RearRight.IsTyreSlipping;

            // Everything above runs on every call, so steering and lock feedback stay current; the
            // label updates below run at most once per 250 ms. Math.Abs also lets a refresh
            // through if the clock moves backwards by 250 ms or more.
            if (Math.Abs(DateTime.UtcNow.Subtract(_lastUpdateDateTimeUTC).TotalMilliseconds) < 250) return;

            _lastUpdateDateTimeUTC = DateTime.UtcNow;

            // temperatures
            if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyreTemp))
            {
                // Blank labels when the game supplies no tyre temperatures.
                _frontLeftTempText.Value = "";
                _frontRightTempText.Value = "";
                _rearLeftTempText.Value = "";
                _rearRightTempText.Value = "";
            }
            else
            {
                // The display unit is a shared setting, and the (int) cast truncates, so 87.9 in
                // Celsius shows as 87°.
                if (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Fahrenheit)
                {
                    _frontLeftTempText.Value = ((int)telemetry.Car.FrontLeft.TyreTempC.ToDegF(0)) + "°";
                    _frontRightTempText.Value = ((int)telemetry.Car.FrontRight.TyreTempC.ToDegF(0)) + "°";
                    _rearLeftTempText.Value = ((int)telemetry.Car.RearLeft.TyreTempC.ToDegF(0)) + "°";
                    _rearRightTempText.Value = ((int)telemetry.Car.RearRight.TyreTempC.ToDegF(0)) + "°";
                }
                else
                {
                    _frontLeftTempText.Value = ((int)telemetry.Car.FrontLeft.TyreTempC) + "°";
                    _frontRightTempText.Value = ((int)telemetry.Car.FrontRight.TyreTempC) + "°";
                    _rearLeftTempText.Value = ((int)telemetry.Car.RearLeft.TyreTempC) + "°";
                    _rearRightTempText.Value = ((int)telemetry.Car.RearRight.TyreTempC) + "°";
                }
            }

            // The colour always comes from the Celsius value, whatever unit is displayed, and is
            // updated even while the labels are blank. A temperature below 0 keeps the previous
            // colour.
            _frontLeftTempText.TextColor = GetTyreTemperatureColor(telemetry.Car.FrontLeft.TyreTempC) ?? _frontLeftTempText.TextColor;
            _frontRightTempText.TextColor = GetTyreTemperatureColor(telemetry.Car.FrontRight.TyreTempC) ?? _frontRightTempText.TextColor;
            _rearLeftTempText.TextColor = GetTyreTemperatureColor(telemetry.Car.RearLeft.TyreTempC) ?? _rearLeftTempText.TextColor;
            _rearRightTempText.TextColor = GetTyreTemperatureColor(telemetry.Car.RearRight.TyreTempC) ?? _rearRightTempText.TextColor;

            // pressures

            if (!telemetry.GameCapabilities.HasFlag(GameCapabilities.TyrePressure))
            {
                // Blank labels when the game supplies no tyre pressures.
                _frontLeftPressureText.Value = "";
                _frontRightPressureText.Value = "";
                _rearLeftPressureText.Value = "";
                _rearRightPressureText.Value = "";
            }
            else
            {
                // Pressures arrive in kPa and are shown as bare numbers in the chosen unit. The
                // pressure labels keep their initial WhiteSmoke colour.
                if (ComponentFactory.UOM_Pressure == UOM_Method_Pressure.Bar)
                {
                    _frontLeftPressureText.Value = telemetry.Car.FrontLeft.TyrePressureKPA.ToBar(2).ToString();
                    _frontRightPressureText.Value = telemetry.Car.FrontRight.TyrePressureKPA.ToBar(2).ToString();
                    _rearLeftPressureText.Value = telemetry.Car.RearLeft.TyrePressureKPA.ToBar(2).ToString();
                    _rearRightPressureText.Value = telemetry.Car.RearRight.TyrePressureKPA.ToBar(2).ToString();
                }
                else
                {
                    _frontLeftPressureText.Value = telemetry.Car.FrontLeft.TyrePressureKPA.ToPSI(1).ToString();
                    _frontRightPressureText.Value = telemetry.Car.FrontRight.TyrePressureKPA.ToPSI(1).ToString();
                    _rearLeftPressureText.Value = telemetry.Car.RearLeft.TyrePressureKPA.ToPSI(1).ToString();
                    _rearRightPressureText.Value = telemetry.Car.RearRight.TyrePressureKPA.ToPSI(1).ToString();
                }
            }
        }

        /// <summary>
        /// Draws this element to the canvas
        /// </summary>
        /// <param name="canvas">The canvas to draw on</param>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            // A hidden component draws nothing; otherwise the entities are drawn offset by the
            // component's own X and Y.
            if (IsHidden) return;

            Render(canvas, X, Y);
        }

        #endregion
    }
}
