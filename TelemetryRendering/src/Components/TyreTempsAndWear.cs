/*
 * Draws a four-tyre widget in a two-by-two grid, one cell per corner of the car. Each cell holds a
 * tyre image tinted by its temperature band and filled by its wear, a surface overlay that appears
 * only when surface temperature reaches a configured band, and text for tyre temperature, surface
 * temperature and pressure. The layout method builds every entity and picks the colour bands, and
 * the constructor runs it, so the fields exist before Reset or Update touch them. Update fills
 * text, tints and wear from telemetry at most about four times a second, and Render draws only
 * while the component is not hidden.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SyreBex.Enums;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;
using static TelemetryEngine.Extensions.ValueExtensions;
using static TelemetryEngine.Telemetry.Session;

namespace TelemetryRendering.Components
{
    public class TyreTempsAndWear : ComponentBase<TyreTempsAndWearParams>, IComponent
    {
        protected override int DefaultWidth => 400;

        protected override int DefaultHeight => 400;

        protected override bool LockAspect => true;

        public string Editor_ComponentName => Strings.PageComponentTypes_TyreTempsAndWear;

        public override SKSize? Editor_MinSize { get; } = new(100, 100);

        public override SKSize? Editor_MaxSize { get; } = new(800, 800);

        /// <summary>
        /// Starts at MinValue so the first Update is never throttled.
        /// </summary>
        private DateTime _lastUpdateDateTimeUTC = DateTime.MinValue;

        /// <summary>
        /// Sentinel colour: the surface lookup returns it when no band matches, and Update compares
        /// against it to hide the surface overlay.
        /// </summary>
        private SKColor _colorNone = SKColors.Transparent;

        /// <summary>
        /// Tyre temperature bands in °C, with keys ascending: each key is the lowest temperature at
        /// which its colour applies, up to the next key.
        /// </summary>
        private SortedList<decimal, SKColorEx> _tyreColorRangeC = new();

        /// <summary>
        /// Surface temperature bands in °C, read the same way; below the lowest key no overlay is
        /// shown.
        /// </summary>
        private SortedList<decimal, SKColorEx> _surfaceColorRangeC = new();

        private BackgroundEntity _background;

        private SimpleDrivetrainEntity _driveTrain;

        private TyreWearImageEntity _frontLeft;

        private TyreWearImageEntity _frontRight;

        private TyreWearImageEntity _rearLeft;

        private TyreWearImageEntity _rearRight;

        private ImageEntity _frontLeftSurface;

        private ImageEntity _frontRightSurface;

        private ImageEntity _rearLeftSurface;

        private ImageEntity _rearRightSurface;

        private TextEntity _frontLeftTempText;

        private TextEntity _frontRightTempText;

        private TextEntity _rearLeftTempText;

        private TextEntity _rearRightTempText;

        private TextEntity _frontLeftPressureText;

        private TextEntity _frontRightPressureText;

        private TextEntity _rearLeftPressureText;

        private TextEntity _rearRightPressureText;

        private TextEntity _frontLeftSurfaceTempText;

        private TextEntity _frontRightSurfaceTempText;

        private TextEntity _rearLeftSurfaceTempText;

        private TextEntity _rearRightSurfaceTempText;

        /// <summary>
        /// The layout is built here, not lazily, because Reset and Update dereference the entity
        /// fields without null checks.
        /// </summary>
        public TyreTempsAndWear(PageComponent pageComponent)
            : base(pageComponent)
        {

            CreateComponentLayout();
        }

        protected override void CreateComponentLayout()
        {
            _background = new BackgroundEntity(
                x: 0,
                y: 0,
                width: Width,
                height: Height,
                scale: Scale,
                backgroundColor: ComponentParams.BackgroundColor,
                borderColor: ComponentParams.BorderColor,
                borderWidth: ComponentParams.BorderWidth,
                shape: Background.ShapeType.Rectangle);

            // With no tyre bands configured, the tyre bands come from the defaults, and so do the
            // surface bands if none are set. With tyre bands configured but no surface bands, the
            // surface list is empty, so the surface lookup always returns the sentinel and the
            // overlays stay hidden.
            if (ComponentParams?.TyreColorRangeC == null || ComponentParams.TyreColorRangeC.Count == 0)
            {
                TyreTempsAndWearParams defaultParams = CreateDefaultComponentParams();
                _tyreColorRangeC = defaultParams.TyreColorRangeC;
                _surfaceColorRangeC = ComponentParams.SurfaceColorRangeC ?? defaultParams.SurfaceColorRangeC;
            }
            else
            {
                _tyreColorRangeC = ComponentParams.TyreColorRangeC;
                _surfaceColorRangeC = ComponentParams.SurfaceColorRangeC ?? new();
            }

            int partWidth = (int)(Width / 2.0f);
            // Row height is taken from Width as well, so the grid assumes a square area; the 400
            // by 400 default with locked aspect matches that. At width 400 each cell is 200 by
            // 200, and the text heights become 40, 30 and 24.
            int partHeight = (int)(Width / 2.0f);

            int textHeightTemp = (int)(partHeight * 0.20M);
            int textHeightPressure = (int)(partHeight * 0.15M);
            int textHeightSurface = (int)(partHeight * 0.12M);
            // The tyre image shrinks by the share of the cell that each shown text row takes: with
            // temperature and pressure both shown, it is 1.00 - 0.20 - 0.15 = 0.65, so a 200 cell
            // gives a 130 pixel tyre; with neither shown, the tyre fills the cell.
            decimal tireImagePct = 1.00M - (ComponentParams.ShowTyreTemp ? 0.20M : 0.00M) - (ComponentParams.ShowTyrePressure ? 0.15M : 0.00M);
            int tireImageSize = (int)(partHeight * tireImagePct);

            // Half the tyre size, used to aim the drivetrain at tyre centres: 65 for a 130 tyre.
            int tireImageSizeAdjusted = ((tireImageSize / 2));
            // Centres the tyre horizontally in its cell: (200 - 130) / 2 = 35, so x1col is 35 and
            // x2col is 235.
            int tireImageXLeftAdjust = ((partWidth - tireImageSize) / 2);
            int tireImageYBothAdjust = ((partHeight - tireImageSize) / 2);

            int x1col = tireImageXLeftAdjust;
            int x2col = partWidth + tireImageXLeftAdjust;
            // The temperature text sits at the top of each cell, so the tyres move down by its
            // height only when it is shown: y1row 40 and y2row 240 in the worked case.
            int y1row = ComponentParams.ShowTyreTemp ? textHeightTemp : 0;
            int y2row = y1row + partHeight;
            // One eighth of the tyre size (130 / 8 truncates to 16), used to stretch the
            // drivetrain ends past the tyre centres.
            int tireImageInternalAdjust = tireImageSize / 8;

            // The drivetrain spans the front-left tyre centre to the rear-right tyre centre,
            // pulled out by the inner offset: from (100, 89) to (300, 321) in the worked case.
            _driveTrain = new(x1col + tireImageSizeAdjusted, y1row + tireImageSizeAdjusted - tireImageInternalAdjust, x2col + tireImageSizeAdjusted, y2row + tireImageSizeAdjusted + tireImageInternalAdjust, tireImageInternalAdjust, SKColors.Gray, SKColors.LightGray, 2);
            // Initial tint for all four tyres, from the band that holds 80 °C; with the default
            // bands that is the 70 band. Update replaces it on its first run.
            SKColor? tintColor = GetTyreTemperatureColor(80);
            _frontLeft = new(x1col, y1row, tireImageSize, tireImageSize, "resource://TelemetryRendering.Resources.tyre_white.png", tintColor);
            _frontRight = new(x2col, y1row, tireImageSize, tireImageSize, "resource://TelemetryRendering.Resources.tyre_white.png", tintColor);
            _rearLeft = new(x1col, y2row, tireImageSize, tireImageSize, "resource://TelemetryRendering.Resources.tyre_white.png", tintColor);
            _rearRight = new(x2col, y2row, tireImageSize, tireImageSize, "resource://TelemetryRendering.Resources.tyre_white.png", tintColor);

            // Starting tint for the surface overlays, taken from the tyre bands at 0; the surface
            // lookup in Update replaces it.
            SKColor? tintColorSurface = GetTyreTemperatureColor(0);
            _frontLeftSurface = new(x1col, y1row, tireImageSize, tireImageSize, "resource://TelemetryRendering.Resources.tyre_surface_white.png", tintColorSurface);
            _frontRightSurface = new(x2col, y1row, tireImageSize, tireImageSize, "resource://TelemetryRendering.Resources.tyre_surface_white.png", tintColorSurface);
            _rearLeftSurface = new(x1col, y2row, tireImageSize, tireImageSize, "resource://TelemetryRendering.Resources.tyre_surface_white.png", tintColorSurface);
            _rearRightSurface = new(x2col, y2row, tireImageSize, tireImageSize, "resource://TelemetryRendering.Resources.tyre_surface_white.png", tintColorSurface);

            // The temperature text of each cell spans the full cell width at the cell's top edge;
            // the rear row starts at partHeight (200), above y2row (240).
            _frontLeftTempText = new(0, 0, partWidth, textHeightTemp, fontSize: textHeightTemp - 4);
            _frontRightTempText = new(partWidth, 0, partWidth, textHeightTemp, fontSize: textHeightTemp - 4);
            _rearLeftTempText = new(0, partHeight, partWidth, textHeightTemp, fontSize: textHeightTemp - 4);
            _rearRightTempText = new(partWidth, partHeight, partWidth, textHeightTemp, fontSize: textHeightTemp - 4);

            _frontLeftTempText.IsHidden = !ComponentParams.ShowTyreTemp;
            _frontLeftTempText.Value = "999°";
            _frontLeftTempText.TextColor = Skins.Widget_Text_WhiteSmoke;

            _frontRightTempText.IsHidden = !ComponentParams.ShowTyreTemp;
            _frontRightTempText.Value = "999°";
            _frontRightTempText.TextColor = Skins.Widget_Text_WhiteSmoke;

            _rearLeftTempText.IsHidden = !ComponentParams.ShowTyreTemp;
            _rearLeftTempText.Value = "999°";
            _rearLeftTempText.TextColor = Skins.Widget_Text_WhiteSmoke;

            _rearRightTempText.IsHidden = !ComponentParams.ShowTyreTemp;
            _rearRightTempText.Value = "999°";
            _rearRightTempText.TextColor = Skins.Widget_Text_WhiteSmoke;

            // Surface text boxes are a third of the tyre wide (43 for a 130 tyre).
            int surfaceTempWidth = tireImageSize / 3;

            // Left-side boxes start at 80% across the tyre and are right-aligned (x 139 in the
            // worked case). Right-side boxes end at 20% across the tyre and are left-aligned (x
            // 235 + 26 - 43 = 218), so each label sits toward the car's centre line. The y
            // position is the row top plus 24 - 8 = 16.
            _frontLeftSurfaceTempText = new(x1col + (tireImageSize * 0.80f), y1row + textHeightSurface - 8f, surfaceTempWidth, textHeightSurface, fontSize: textHeightSurface - 4, alignTo: AlignmentMethods.Right);
            _frontRightSurfaceTempText = new(x2col + (tireImageSize * 0.20f) - surfaceTempWidth, y1row + textHeightSurface - 8f, surfaceTempWidth, textHeightSurface, fontSize: textHeightSurface - 4, alignTo: AlignmentMethods.Left);
            _rearLeftSurfaceTempText = new(x1col + (tireImageSize * 0.80f), y2row + textHeightSurface - 8f, surfaceTempWidth, textHeightSurface, fontSize: textHeightSurface - 4, alignTo: AlignmentMethods.Right);
            _rearRightSurfaceTempText = new(x2col + (tireImageSize * 0.20f) - surfaceTempWidth, y2row + textHeightSurface - 8f, surfaceTempWidth, textHeightSurface, fontSize: textHeightSurface - 4, alignTo: AlignmentMethods.Left);

            _frontLeftSurfaceTempText.IsHidden = !ComponentParams.ShowTyreSurfaceTemp;
            _frontLeftSurfaceTempText.Value = "999°";
            _frontLeftSurfaceTempText.TextColor = Skins.Widget_Text_WhiteSmoke;

            _frontRightSurfaceTempText.IsHidden = !ComponentParams.ShowTyreSurfaceTemp;
            _frontRightSurfaceTempText.Value = "999°";
            _frontRightSurfaceTempText.TextColor = Skins.Widget_Text_WhiteSmoke;

            _rearLeftSurfaceTempText.IsHidden = !ComponentParams.ShowTyreSurfaceTemp;
            _rearLeftSurfaceTempText.Value = "999°";
            _rearLeftSurfaceTempText.TextColor = Skins.Widget_Text_WhiteSmoke;

            _rearRightSurfaceTempText.IsHidden = !ComponentParams.ShowTyreSurfaceTemp;
            _rearRightSurfaceTempText.Value = "999°";
            _rearRightSurfaceTempText.TextColor = Skins.Widget_Text_WhiteSmoke;

            // Pressure text starts 4 pixels above the tyre's bottom edge: 40 + 130 - 4 = 166 for
            // the front row.
            _frontLeftPressureText = new(0, y1row + tireImageSize - 4, partWidth, textHeightPressure, fontSize: textHeightPressure - 4);
            _frontRightPressureText = new(partWidth, y1row + tireImageSize - 4, partWidth, textHeightPressure, fontSize: textHeightPressure - 4);

            _rearLeftPressureText = new(0, y2row + tireImageSize - 4, partWidth, textHeightPressure, fontSize: textHeightPressure - 4);
            _rearRightPressureText = new(partWidth, y2row + tireImageSize - 4, partWidth, textHeightPressure, fontSize: textHeightPressure - 4);

            _frontLeftPressureText.IsHidden = !ComponentParams.ShowTyrePressure;
            _frontLeftPressureText.Value = "99 Psi";
            _frontLeftPressureText.TextColor = Skins.Widget_Text_WhiteSmoke;

            _frontRightPressureText.IsHidden = !ComponentParams.ShowTyrePressure;
            _frontRightPressureText.Value = "99 Psi";
            _frontRightPressureText.TextColor = Skins.Widget_Text_WhiteSmoke;

            _rearLeftPressureText.IsHidden = !ComponentParams.ShowTyrePressure;
            _rearLeftPressureText.Value = "99 Psi";
            _rearLeftPressureText.TextColor = Skins.Widget_Text_WhiteSmoke;

            _rearRightPressureText.IsHidden = !ComponentParams.ShowTyrePressure;
            _rearRightPressureText.Value = "99 Psi";
            _rearRightPressureText.TextColor = Skins.Widget_Text_WhiteSmoke;

            // Every entity created above is gathered here; an entity left out of this list is not
            // part of Elements.
            this.Elements = new()
            {
                _background,
                _driveTrain,
                _frontLeft,
                _frontRight,
                _rearLeft,
                _rearRight,
                _frontLeftSurface,
                _frontRightSurface,
                _rearLeftSurface,
                _rearRightSurface,
                _frontLeftTempText,
                _frontRightTempText,
                _rearLeftTempText,
                _rearRightTempText,
                _frontLeftPressureText,
                _frontRightPressureText,
                _rearLeftPressureText,
                _rearRightPressureText,
                _frontLeftSurfaceTempText,
                _frontRightSurfaceTempText,
                _rearLeftSurfaceTempText,
                _rearRightSurfaceTempText,
            };
        }

        /// <summary>
        /// Default bands: from 0 °C cold blue, from 70 °C green, and from 110 °C red. The surface
        /// list holds only the 110 band, so with defaults the surface overlay appears only at 110
        /// °C or above.
        /// </summary>
        private TyreTempsAndWearParams CreateDefaultComponentParams()
        {
            SKColor tooHot = new(0xFF, 0xA6, 0xA6);
            SKColor primeCold = new(0x7D, 0xCA, 0xFC);
            SKColor primeHot = new(0xA3, 0xFC, 0xA3);
            SortedList<decimal, SKColorEx> colorRangeTyre = new()
            {
                { 0M,  (SKColorEx)primeCold },
                { 70M,  (SKColorEx)primeHot },
                { 110M,  (SKColorEx)tooHot },
            };
            SortedList<decimal, SKColorEx> colorRangeSurface = new()
            {
                { 110, (SKColorEx)tooHot }
            };

            return new TyreTempsAndWearParams()
            {
                TyreColorRangeC = colorRangeTyre,
                SurfaceColorRangeC = colorRangeSurface,
            };
        }
        public override object Editor_CreateDefaultComponentParams() => CreateDefaultComponentParams();

        /// <summary>
        /// Walks the ascending keys from the top down and returns the colour of the highest key not
        /// above the temperature. With the defaults, 95 gives the 70 colour, 110 gives the 110
        /// colour, and -5 matches no key and returns null, which leaves the tyre without a tint.
        /// </summary>
        private SKColor? GetTyreTemperatureColor(float tyreTempC)
        {
            for (int i = _tyreColorRangeC.Count - 1; i >= 0; i--)
            {
                if ((decimal)tyreTempC >= _tyreColorRangeC.Keys[i])
                {
                    return _tyreColorRangeC.Values[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Same descending search as the tyre lookup, but a temperature below every key, or an
        /// empty list, returns the transparent sentinel instead of null, so Update can hide the
        /// overlay.
        /// </summary>
        private SKColor? GetSurfaceTemperatureColor(float surfaceTempC)
        {
            for (int i = _surfaceColorRangeC.Count - 1; i >= 0; i--)
            {
                if ((decimal)surfaceTempC >= _surfaceColorRangeC.Keys[i])
                {
                    return _surfaceColorRangeC.Values[i];
                }
            }

            return _colorNone;
        }

        /// <summary>
        /// Sets placeholder text and zero wear on all four tyres. Tints, surface overlay visibility
        /// and the throttle timestamp are not touched here.
        /// </summary>
        public void Reset()
        {
            _frontLeftTempText.Value = "--";
            _frontRightTempText.Value = "--";
            _rearLeftTempText.Value = "--";
            _rearRightTempText.Value = "--";

            _frontLeftSurfaceTempText.Value = "--";
            _frontRightSurfaceTempText.Value = "--";
            _rearLeftSurfaceTempText.Value = "--";
            _rearRightSurfaceTempText.Value = "--";

            _frontLeftPressureText.Value = "--";
            _frontRightPressureText.Value = "--";
            _rearLeftPressureText.Value = "--";
            _rearRightPressureText.Value = "--";

            _frontLeft.WearPct = 0;
            _frontRight.WearPct = 0;
            _rearLeft.WearPct = 0;
            _rearRight.WearPct = 0;
        }

        /// <summary>
        /// Runs its body at most once per 250 ms. Abs also lets a call through when the clock has
        /// moved back by more than 250 ms, while a backward jump of less than that is skipped like
        /// a recent call.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            DateTime utcTime = DateTime.UtcNow;
            TimeSpan timeSpan = utcTime.Subtract(_lastUpdateDateTimeUTC);
            if (System.Math.Abs(timeSpan.TotalMilliseconds) < 250) // update every quarter second
            {
                return;
            }
            _lastUpdateDateTimeUTC = DateTime.UtcNow;

            // The Standard temperature setting shows °F, and any other setting shows the
            // telemetry's °C. The int cast truncates toward zero, so 87.9 shows as 87.
            if (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Standard)
            {
                _frontLeftTempText.Value = $"{(int)telemetry.Car.FrontLeft.TyreTempC.ToDegF(0)}°";
                _frontRightTempText.Value = $"{(int)telemetry.Car.FrontRight.TyreTempC.ToDegF(0)}°";
                _rearLeftTempText.Value = $"{(int)telemetry.Car.RearLeft.TyreTempC.ToDegF(0)}°";
                _rearRightTempText.Value = $"{(int)telemetry.Car.RearRight.TyreTempC.ToDegF(0)}°";
            }
            else
            {
                _frontLeftTempText.Value = $"{(int)telemetry.Car.FrontLeft.TyreTempC}°";
                _frontRightTempText.Value = $"{(int)telemetry.Car.FrontRight.TyreTempC}°";
                _rearLeftTempText.Value = $"{(int)telemetry.Car.RearLeft.TyreTempC}°";
                _rearRightTempText.Value = $"{(int)telemetry.Car.RearRight.TyreTempC}°";
            }

            // Tints are set even when the temperature text is hidden, so the tyre colour still
            // follows the bands.
            _frontLeft.Tint = GetTyreTemperatureColor(telemetry.Car.FrontLeft.TyreTempC);
            _frontRight.Tint = GetTyreTemperatureColor(telemetry.Car.FrontRight.TyreTempC);
            _rearLeft.Tint = GetTyreTemperatureColor(telemetry.Car.RearLeft.TyreTempC);
            _rearRight.Tint = GetTyreTemperatureColor(telemetry.Car.RearRight.TyreTempC);

            // With wear display off, WearPct is left at whatever it last held; the int cast drops
            // the fractional part.
            if (ComponentParams.ShowTyreWear)
            {
                _frontLeft.WearPct = (int)telemetry.Car.FrontLeft.TyreWearPct;
                _frontRight.WearPct = (int)telemetry.Car.FrontRight.TyreWearPct;
                _rearLeft.WearPct = (int)telemetry.Car.RearLeft.TyreWearPct;
                _rearRight.WearPct = (int)telemetry.Car.RearRight.TyreWearPct;
            }

            if (ComponentFactory.UOM_Temperature == UOM_Method_Temperature.Standard)
            {
                _frontLeftSurfaceTempText.Value = $"{(int)telemetry.Car.FrontLeft.TyreSurfaceTempC.ToDegF(0)}°";
                _frontRightSurfaceTempText.Value = $"{(int)telemetry.Car.FrontRight.TyreSurfaceTempC.ToDegF(0)}°";
                _rearLeftSurfaceTempText.Value = $"{(int)telemetry.Car.RearLeft.TyreSurfaceTempC.ToDegF(0)}°";
                _rearRightSurfaceTempText.Value = $"{(int)telemetry.Car.RearRight.TyreSurfaceTempC.ToDegF(0)}°";
            }
            else
            {
                _frontLeftSurfaceTempText.Value = $"{(int)telemetry.Car.FrontLeft.TyreSurfaceTempC}°";
                _frontRightSurfaceTempText.Value = $"{(int)telemetry.Car.FrontRight.TyreSurfaceTempC}°";
                _rearLeftSurfaceTempText.Value = $"{(int)telemetry.Car.RearLeft.TyreSurfaceTempC}°";
                _rearRightSurfaceTempText.Value = $"{(int)telemetry.Car.RearRight.TyreSurfaceTempC}°";
            }

            _frontLeftSurface.Tint = GetSurfaceTemperatureColor(telemetry.Car.FrontLeft.TyreSurfaceTempC);
            _frontRightSurface.Tint = GetSurfaceTemperatureColor(telemetry.Car.FrontRight.TyreSurfaceTempC);
            _rearLeftSurface.Tint = GetSurfaceTemperatureColor(telemetry.Car.RearLeft.TyreSurfaceTempC);
            _rearRightSurface.Tint = GetSurfaceTemperatureColor(telemetry.Car.RearRight.TyreSurfaceTempC);

            // An overlay is shown only when a surface band matched, so with the default single
            // band it stays hidden below 110 °C.
            _frontLeftSurface.Visible = _frontLeftSurface.Tint != _colorNone;
            _frontRightSurface.Visible = _frontRightSurface.Tint != _colorNone;
            _rearLeftSurface.Visible = _rearLeftSurface.Tint != _colorNone;
            _rearRightSurface.Visible = _rearRightSurface.Tint != _colorNone;

            // The Standard pressure setting shows bar to 2 decimals, and any other setting shows
            // PSI to 1 decimal. Both convert from kPa and print the number alone, without a unit.
            if (ComponentFactory.UOM_Pressure == UOM_Method_Pressure.Standard)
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

        /// <summary>
        /// Nothing is drawn while hidden; otherwise drawing goes to the base overload at the
        /// component's own position.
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
