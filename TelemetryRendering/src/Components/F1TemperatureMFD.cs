/*
 * Draws a car diagram built from layered images whose brake discs, engine and tyres are tinted by
 * temperature. Optional side columns of icons, dotted leader lines and numeric read-outs sit
 * beside it. CreateComponentLayout fits the 520x1300 artwork into the component and derives every
 * icon, label and line position from the fitted size. It puts the image and line entities in
 * Elements and keeps the Text labels separately. Update runs at most once per 100 ms: it maps each
 * temperature through a sorted threshold table to a colour, copies the part tints onto the
 * matching side icons and refreshes the labels. Render swaps the split parts for one plain sheet
 * while the component is being resized, then draws Elements and afterwards the labels.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Extensions;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components
{
    public class F1TemperatureMFD : ComponentBase<EmptyParams>, IComponent
    {
        /// <summary>
        /// Fitted artwork frame. TranslateRect reads its Width and Height as the scale target, so
        /// it has to exist before any part rectangle is computed.
        /// </summary>
        private ImageEntity _chassis;
        /// <summary>
        /// Whole parts sheet drawn unsplit. It is created hidden and made visible by Render only
        /// while the component is being resized, in place of the separately tinted parts.
        /// </summary>
        private ImageEntity _tiresAndEngine;

        /// <summary>
        /// Two bodywork overlays covering the full fitted frame with the fixed componentTintColor;
        /// Update never re-tints them.
        /// </summary>
        private ImageEntity _bodyWork1;
        private ImageEntity _bodyWork2;

        /// <summary>
        /// Engine and gearbox are cut from the shared tiresengine sheet. Only the engine is
        /// re-tinted, from the water temperature; the gearbox keeps the fixed tint.
        /// </summary>
        private ImageEntity _engine;
        private ImageEntity _gearbox;

        /// <summary>
        /// Brake disc regions, re-tinted from each corner's brake temperature; the side brake icons
        /// copy these tints.
        /// </summary>
        private ImageEntity _brakeDiscFL;
        private ImageEntity _brakeDiscFR;
        private ImageEntity _brakeDiscRL;
        private ImageEntity _brakeDiscRR;

        /// <summary>
        /// Carcass and surface layers of each tyre use the same source rectangles on two different
        /// sheets; the carcass entries come after the surface ones in Elements.
        /// </summary>
        private ImageEntity _tyreCarcassFL;
        private ImageEntity _tyreCarcassFR;
        private ImageEntity _tyreCarcassRL;
        private ImageEntity _tyreCarcassRR;

        private ImageEntity _tyreSurfaceFL;
        private ImageEntity _tyreSurfaceFR;
        private ImageEntity _tyreSurfaceRL;
        private ImageEntity _tyreSurfaceRR;

        /// <summary>
        /// Boxed engine read-out centred on the artwork and bound to WaterTemp.
        /// </summary>
        private Text _textEngineTemp;

        /// <summary>
        /// The Text labels are not in Elements, so each one has to be listed by hand in Reset,
        /// Update and Render; a new label left out of Render is never drawn.
        /// </summary>
        private Text _textTyreCarcassTempFL;
        private Text _textTyreCarcassTempFR;
        private Text _textTyreCarcassTempRL;
        private Text _textTyreCarcassTempRR;

        private Text _textTyreSurfaceTempFL;
        private Text _textTyreSurfaceTempFR;
        private Text _textTyreSurfaceTempRL;
        private Text _textTyreSurfaceTempRR;

        private Text _textBrakeTempFL;
        private Text _textBrakeTempFR;
        private Text _textBrakeTempRL;
        private Text _textBrakeTempRR;

        /// <summary>
        /// Carcass-row icons: a Lime carcass shape re-tinted by Update, paired at the same spot
        /// with a DarkSlateGray surface shape (BG) that keeps its colour.
        /// </summary>
        private ImageEntity _iconTyreCarcassFL;
        private ImageEntity _iconTyreCarcassFR;
        private ImageEntity _iconTyreCarcassRL;
        private ImageEntity _iconTyreCarcassRR;
        private ImageEntity _iconTyreCarcassBGFL;
        private ImageEntity _iconTyreCarcassBGFR;
        private ImageEntity _iconTyreCarcassBGRL;
        private ImageEntity _iconTyreCarcassBGRR;

        /// <summary>
        /// Surface-row icons: a Lime surface shape re-tinted by Update, paired at the same spot
        /// with a DarkSlateGray carcass shape (FG) that keeps its colour.
        /// </summary>
        private ImageEntity _iconTyreSurfaceFL;
        private ImageEntity _iconTyreSurfaceFR;
        private ImageEntity _iconTyreSurfaceRL;
        private ImageEntity _iconTyreSurfaceRR;
        private ImageEntity _iconTyreSurfaceFGFL;
        private ImageEntity _iconTyreSurfaceFGFR;
        private ImageEntity _iconTyreSurfaceFGRL;
        private ImageEntity _iconTyreSurfaceFGRR;

        /// <summary>
        /// Brake-row icons, tinted from the brake disc colours in Update.
        /// </summary>
        private ImageEntity _iconBrakeFL;
        private ImageEntity _iconBrakeFR;
        private ImageEntity _iconBrakeRL;
        private ImageEntity _iconBrakeRR;

        /// <summary>
        /// Dotted leader lines from each icon row toward the artwork. Surface lines are straight,
        /// while carcass and brake lines are three-point polylines.
        /// </summary>
        private PathEntity _lineTyreSurfaceTempFL;
        private PathEntity _lineTyreSurfaceTempFR;
        private PathEntity _lineTyreSurfaceTempRL;
        private PathEntity _lineTyreSurfaceTempRR;

        private PathEntity _lineTyreCarcassTempFL;
        private PathEntity _lineTyreCarcassTempFR;
        private PathEntity _lineTyreCarcassTempRL;
        private PathEntity _lineTyreCarcassTempRR;

        private PathEntity _lineBrakeTempFL;
        private PathEntity _lineBrakeTempFR;
        private PathEntity _lineBrakeTempRL;
        private PathEntity _lineBrakeTempRR;

        /// <summary>
        /// Resize state last applied by Render; null forces the next Render to rewrite visibility.
        /// </summary>
        private bool? _bLastIsResizing = null;

        /// <summary>
        /// Default 500x650 is taller than wide, so a new component starts in the tall layout with
        /// labels centred under the icons.
        /// </summary>
        protected override int DefaultWidth => 500;
        protected override int DefaultHeight => 650;
        protected override bool LockAspect => false;
        public string Editor_ComponentName => Strings.PageComponentTypes_F1_TemperatureMFD;

        /// <summary>
        /// 52x130 keeps the 0.4 width-to-height ratio of the raw artwork; at that size tempIconSize
        /// bottoms out at its 8-pixel floor.
        /// </summary>
        public override SKSize? Editor_MinSize { get; } = new SKSize(52, 130);
        public override SKSize? Editor_MaxSize { get; } = new SKSize(1300, 1300);

        /// <summary>
        /// Pixel size of the source artwork. The fitted aspect, TranslateRect scaling and every
        /// part rectangle are expressed against it.
        /// </summary>
        private SKSize MFD_RawImageSize { get; } = new SKSize(520, 1300);

        /// <summary>
        /// Time of the last accepted Update; MinValue lets the first call through.
        /// </summary>
        private DateTime _lastUpdateDateTimeUTC = DateTime.MinValue;

        /// <summary>
        /// Threshold-to-colour tables keyed by the lower bound of each band. They are rebuilt from
        /// the defaults by every CreateComponentLayout.
        /// </summary>
        private SortedList<decimal, SKColorEx> _brakeTempColorRangeC = new SortedList<decimal, SKColorEx>();
        private SortedList<decimal, SKColorEx> _engineTempColorRangeC = new SortedList<decimal, SKColorEx>();
        private SortedList<decimal, SKColorEx> _tyreCarcassTempColorRangeC = new SortedList<decimal, SKColorEx>();
        private SortedList<decimal, SKColorEx> _tyreSurfaceTempColorRangeC = new SortedList<decimal, SKColorEx>();

        /// <summary>
        /// The layout is built at once, so Update, Reset and Render can rely on every entity field
        /// being set.
        /// </summary>
        public F1TemperatureMFD(PageComponent pageComponent) : base(pageComponent)
        {
            CreateComponentLayout();
        }

        /// <summary>
        /// Rebuilds every entity from the current Width and Height, replacing all previous entities
        /// and colour tables. Tints set earlier are lost until the next Update or Reset, since new
        /// parts start Lime.
        /// </summary>
        protected override void CreateComponentLayout()
        {
            // Clearing the stored resize state makes the next Render apply visibility to the new
            // entities, including showing _tiresAndEngine if a resize is under way.
            _bLastIsResizing = null;

            _brakeTempColorRangeC = CreateDefaultBrakeTempColorRange();
            _engineTempColorRangeC = CreateDefaultEngineTempColorRange();
            _tyreCarcassTempColorRangeC = CreateDefaultTyreCarcassTempColorRange();
            _tyreSurfaceTempColorRangeC = CreateDefaultTyreSurfaceTempColorRange();

            // Fits the artwork inside the component minus a 16-pixel band. At 500x650 the aspect
            // is 0.4, and the full-width height of 1250 exceeds 634, so the height fit wins with
            // 253x634.
            var aspect = MFD_RawImageSize.Width / MFD_RawImageSize.Height;
            var tWidth = Width;
            var wHeight = Width / aspect;

            var hWidth = (Height-16) * aspect;
            var hHeight = Height - 16;

            // The full-width fit is kept only when its height fits; otherwise the height-limited
            // size is used. Both are truncated to whole pixels.
            int fitWidth = wHeight <= (Height-16) ? (int)tWidth : (int)hWidth;
            int fitHeight = wHeight <= (Height-16) ? (int)wHeight : (int)hHeight;

            // Centres the artwork and lifts it 8 pixels, so the 16-pixel band ends up below it; at
            // 500x650 this gives imageX 123 and imageY 0.
            int imageX = (int)((Width - fitWidth) / 2);
            int imageY = (int)((Height - fitHeight) / 2) - 8;

            // Tall layout puts labels centred under their icons; otherwise labels sit beside the
            // icons.
            var isTallComponent = Height > Width;

            // At 500x650 (tall), tempIconSize is (int)(634*0.075) = 47, tempTextWidth 18,
            // tempTextHeight 9, tempTextWidthEngine 63, and tempOffsetY 51 before the tall
            // adjustment. The 8-pixel floor takes over below about 107 (tall) or 80 (wide) pixels
            // of fitted height.
            int tempIconSize = isTallComponent ? Math.Max(8, (int)(fitHeight * 0.075)) : Math.Max(8, (int)(fitHeight * 0.100));   // Scaling
            int tempTextWidth = isTallComponent ? (int)(tempIconSize * 0.4) : (int)(tempIconSize * 0.6);                      // Text Width
            int tempTextHeight = tempTextWidth / 2;
            int tempTextWidthEngine = (int)(tempTextWidth * 3.5);
            // Read-out boxes are tempTextWidthEngine wide and tempTextHeightEngine tall, which
            // equals tempTextWidth, twice tempTextHeight; tempTextWidth itself is passed as the
            // font size.
            int tempTextHeightEngine = tempTextWidth;
            // Spacing between the carcass, surface and brake rows, which are stacked above, on and
            // below each anchor row.
            int tempOffsetY = (int)((decimal)tempIconSize * 1.1m);

            // Front and rear rows sit at 24% and 87% of the fitted height, the vertical centres of
            // the brake disc rectangles (310 and 1140 of 1300) in the raw artwork, less half the
            // text height. At 500x650 these are 148 and 547.
            int tempFrontRearY1 = imageY + (int)(fitHeight * 0.24) - tempTextHeight / 2;
            int tempFrontRearY2 = imageY + (int)(fitHeight * 0.87) - tempTextHeight / 2;

            // Left-column labels are right-aligned toward their icon and right-column labels
            // left-aligned; the tall layout centres both.
            AlignmentMethods tempAlignL = AlignmentMethods.Left;
            AlignmentMethods tempAlignR = AlignmentMethods.Right;

            // Adjust dimensions & position for vertical layouts
            if (isTallComponent)
            {
                // Rows are spread 1.5 times further apart in the tall layout to leave room for a
                // label beneath each icon: 51 becomes 76 at 500x650.
                tempOffsetY = (int)((decimal)tempOffsetY * 1.5m);
                tempAlignL = AlignmentMethods.Center;
                tempAlignR = AlignmentMethods.Center;
            }

            // Engine label is sized from the icon size rather than the tempText values. At 500x650
            // it is a 98x35 box at (200, 303) with font 28, centred on the artwork.
            int engineTempSize = (int)(tempIconSize * 0.6);
            int engineTempWidth = (int)(engineTempSize * 3.5);
            int engineIconTempX = imageX + fitWidth / 2 - engineTempWidth / 2;
            int engineIconTempY = imageY + fitHeight / 2 - engineTempSize / 2;
            _textEngineTemp = new Text(CreateTireTempComponent(
                    engineIconTempX, engineIconTempY,
                    engineTempWidth, (int)(engineTempSize * 1.25),
                    engineTempSize,
                    TelemetryValueTypes.WaterTemp, AlignmentMethods.Center
            ));

            // Unlike the tyre and brake labels, the engine label gets a dark translucent box with
            // a white border. Its chamfer follows tempTextHeightEngine: 18/5+1 = 4 at 500x650.
            _textEngineTemp.BackgroundColor = SKColors.Black.WithAlpha(180);
            _textEngineTemp.BorderColor = SKColors.White;
            _textEngineTemp.BorderWidth = 1;
            _textEngineTemp.Chamfer = (tempTextHeightEngine / 5) + 1;

            // Icon columns hug the component edges. They are inset by tempTextHeight when tall, or
            // by a full label width otherwise so the label fits outside the icon. At 500x650 this
            // gives x 9 and 444, front row y 134 and rear row y 510; the rear row rises by half an
            // icon when tall.
            int tempIconPosX1 = isTallComponent ? tempTextHeight : tempTextWidthEngine;
            int tempIconPosX2 = isTallComponent ? (int)Width - tempIconSize - tempTextHeight : (int)Width - tempIconSize - tempTextWidthEngine;
            int tempIconPosY1 = tempFrontRearY1 + tempTextHeight - tempIconSize / 2;
            int tempIconPosY2 = tempFrontRearY2 + tempTextHeight - tempIconSize / 2 - (isTallComponent ? tempIconSize / 2 : 0);

            // Tall centres each label on its icon column with its top at the icon's bottom edge;
            // wide places it beside the icon at the row's top, left of the left icon and right of
            // the right one. At 500x650 labels land at x 1 and 436, y 180 and 556. At 800x400
            // (wide) icons are at x 77 and 685 and labels at x 0 and 723.
            int txt_tireCarcassPosX1 = tempIconPosX1 + (isTallComponent ? (tempIconSize / 2 - tempTextWidthEngine / 2) : (-tempTextWidthEngine));
            int txt_tireCarcassPosX2 = tempIconPosX2 + (isTallComponent ? (tempIconSize / 2 - tempTextWidthEngine / 2) : (tempIconSize));
            int txt_tireCarcassPosY1 = tempFrontRearY1 + (isTallComponent ? (tempIconSize / 2 + tempTextHeight) : 0);
            int txt_tireCarcassPosY2 = tempFrontRearY2 + (isTallComponent ? (tempIconSize / 2 + tempTextHeight) : 0) - (isTallComponent ? tempIconSize / 2 : 0);

            // Side columns are shown only when they end left of the artwork: tall checks the
            // label's right edge, wide the icon's right edge. At 500x650, 123 > 1+63, so they
            // show. When hidden, every column icon, line and label goes, while the artwork and
            // engine label are unaffected.
            bool isTexturesVisible = isTallComponent ? (imageX > (txt_tireCarcassPosX1 + tempTextWidthEngine)) : (imageX > (tempIconPosX1 + tempIconSize));

            // Carcass icons sit one tempOffsetY above the anchor row, surface icons on it, and
            // brake icons one tempOffsetY below.
            _iconTyreCarcassFL = new ImageEntity(tempIconPosX1, tempIconPosY1 - tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.f1_tyreicon_carcass.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconTyreCarcassFR = new ImageEntity(tempIconPosX2, tempIconPosY1 - tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.f1_tyreicon_carcass.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconTyreCarcassRL = new ImageEntity(tempIconPosX1, tempIconPosY2 - tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.f1_tyreicon_carcass.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconTyreCarcassRR = new ImageEntity(tempIconPosX2, tempIconPosY2 - tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.f1_tyreicon_carcass.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconTyreCarcassBGFL = new ImageEntity(tempIconPosX1, tempIconPosY1 - tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.f1_tyreicon_surface.png", SKColors.DarkSlateGray) { Visible = isTexturesVisible };
            _iconTyreCarcassBGFR = new ImageEntity(tempIconPosX2, tempIconPosY1 - tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.f1_tyreicon_surface.png", SKColors.DarkSlateGray) { Visible = isTexturesVisible };
            _iconTyreCarcassBGRL = new ImageEntity(tempIconPosX1, tempIconPosY2 - tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.f1_tyreicon_surface.png", SKColors.DarkSlateGray) { Visible = isTexturesVisible };
            _iconTyreCarcassBGRR = new ImageEntity(tempIconPosX2, tempIconPosY2 - tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.f1_tyreicon_surface.png", SKColors.DarkSlateGray) { Visible = isTexturesVisible };
            _iconTyreSurfaceFL = new ImageEntity(tempIconPosX1, tempIconPosY1, tempIconSize, tempIconSize, $"resource://TelemetryRendering.Resources.f1_tyreicon_surface.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconTyreSurfaceFR = new ImageEntity(tempIconPosX2, tempIconPosY1, tempIconSize, tempIconSize, $"resource://TelemetryRendering.Resources.f1_tyreicon_surface.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconTyreSurfaceRL = new ImageEntity(tempIconPosX1, tempIconPosY2, tempIconSize, tempIconSize, $"resource://TelemetryRendering.Resources.f1_tyreicon_surface.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconTyreSurfaceRR = new ImageEntity(tempIconPosX2, tempIconPosY2, tempIconSize, tempIconSize, $"resource://TelemetryRendering.Resources.f1_tyreicon_surface.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconTyreSurfaceFGFL = new ImageEntity(tempIconPosX1, tempIconPosY1, tempIconSize, tempIconSize, $"resource://TelemetryRendering.Resources.f1_tyreicon_carcass.png", SKColors.DarkSlateGray) { Visible = isTexturesVisible };
            _iconTyreSurfaceFGFR = new ImageEntity(tempIconPosX2, tempIconPosY1, tempIconSize, tempIconSize, $"resource://TelemetryRendering.Resources.f1_tyreicon_carcass.png", SKColors.DarkSlateGray) { Visible = isTexturesVisible };
            _iconTyreSurfaceFGRL = new ImageEntity(tempIconPosX1, tempIconPosY2, tempIconSize, tempIconSize, $"resource://TelemetryRendering.Resources.f1_tyreicon_carcass.png", SKColors.DarkSlateGray) { Visible = isTexturesVisible };
            _iconTyreSurfaceFGRR = new ImageEntity(tempIconPosX2, tempIconPosY2, tempIconSize, tempIconSize, $"resource://TelemetryRendering.Resources.f1_tyreicon_carcass.png", SKColors.DarkSlateGray) { Visible = isTexturesVisible };
            _iconBrakeFL = new ImageEntity(tempIconPosX1, tempIconPosY1 + tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.brakesimple.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconBrakeFR = new ImageEntity(tempIconPosX2, tempIconPosY1 + tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.brakesimple.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconBrakeRL = new ImageEntity(tempIconPosX1, tempIconPosY2 + tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.brakesimple.png", SKColors.Lime) { Visible = isTexturesVisible };
            _iconBrakeRR = new ImageEntity(tempIconPosX2, tempIconPosY2 + tempOffsetY, tempIconSize, tempIconSize, "resource://TelemetryRendering.Resources.brakesimple.png", SKColors.Lime) { Visible = isTexturesVisible };

            // Labels follow the same stacking and columns as the icons, each bound to one
            // telemetry value, with IsHidden mirroring the icons' visibility.
            _textTyreCarcassTempFL = new Text(CreateTireTempComponent(txt_tireCarcassPosX1, txt_tireCarcassPosY1 - tempOffsetY, tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.FL_TyreTemp, tempAlignR)) { IsHidden = !isTexturesVisible };
            _textTyreCarcassTempFR = new Text(CreateTireTempComponent(txt_tireCarcassPosX2, txt_tireCarcassPosY1 - tempOffsetY, tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.FR_TyreTemp, tempAlignL)) { IsHidden = !isTexturesVisible };
            _textTyreCarcassTempRL = new Text(CreateTireTempComponent(txt_tireCarcassPosX1, txt_tireCarcassPosY2 - tempOffsetY, tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.RL_TyreTemp, tempAlignR)) { IsHidden = !isTexturesVisible };
            _textTyreCarcassTempRR = new Text(CreateTireTempComponent(txt_tireCarcassPosX2, txt_tireCarcassPosY2 - tempOffsetY, tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.RR_TyreTemp, tempAlignL)) { IsHidden = !isTexturesVisible };

            _textTyreSurfaceTempFL = new Text(CreateTireTempComponent(txt_tireCarcassPosX1, (txt_tireCarcassPosY1), tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.FL_TyreSurfaceTemp, tempAlignR)) { IsHidden = !isTexturesVisible };
            _textTyreSurfaceTempFR = new Text(CreateTireTempComponent(txt_tireCarcassPosX2, (txt_tireCarcassPosY1), tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.FR_TyreSurfaceTemp, tempAlignL)) { IsHidden = !isTexturesVisible };
            _textTyreSurfaceTempRL = new Text(CreateTireTempComponent(txt_tireCarcassPosX1, (txt_tireCarcassPosY2), tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.RL_TyreSurfaceTemp, tempAlignR)) { IsHidden = !isTexturesVisible };
            _textTyreSurfaceTempRR = new Text(CreateTireTempComponent(txt_tireCarcassPosX2, (txt_tireCarcassPosY2), tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.RR_TyreSurfaceTemp, tempAlignL)) { IsHidden = !isTexturesVisible };

            _textBrakeTempFL = new Text(CreateTireTempComponent(txt_tireCarcassPosX1, (txt_tireCarcassPosY1 + tempOffsetY), tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.FL_BrakeTemp, tempAlignR)) { IsHidden = !isTexturesVisible };
            _textBrakeTempFR = new Text(CreateTireTempComponent(txt_tireCarcassPosX2, (txt_tireCarcassPosY1 + tempOffsetY), tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.FR_BrakeTemp, tempAlignL)) { IsHidden = !isTexturesVisible };
            _textBrakeTempRL = new Text(CreateTireTempComponent(txt_tireCarcassPosX1, (txt_tireCarcassPosY2 + tempOffsetY), tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.RL_BrakeTemp, tempAlignR)) { IsHidden = !isTexturesVisible };
            _textBrakeTempRR = new Text(CreateTireTempComponent(txt_tireCarcassPosX2, (txt_tireCarcassPosY2 + tempOffsetY), tempTextWidthEngine, tempTextHeightEngine, tempTextWidth, TelemetryValueTypes.RR_BrakeTemp, tempAlignL)) { IsHidden = !isTexturesVisible };

            // Line thickness is at least 2 and rounded down to an even number: 18*0.15 gives 2 at
            // 500x650, and a computed 5 would become 4.
            var lineThickness = Math.Max(2, (int)(tempTextWidth * 0.15));
            lineThickness = lineThickness - (lineThickness % 2);
            // Lines span the gap between the left icon column and the artwork, trimmed to a whole
            // multiple of the thickness the dotted effect is built from: 123-(9+47) = 67 becomes
            // 66.
            var lineSegmentLength = imageX - (tempIconPosX1 + tempIconSize);
            lineSegmentLength -= lineSegmentLength % (lineThickness);

            // Lines start one thickness clear of the icons, mirrored on the right: x1 58 and x2
            // 442 at 500x650.
            int x1 = tempIconPosX1 + tempIconSize + lineThickness;
            int x2 = tempIconPosX2 - lineThickness;

            // Row centres: y1/y2 on the surface icons (157 and 533), y3/y4 first on the carcass
            // icons (81 and 457) at 500x650.
            int y1 = tempIconPosY1 + tempIconSize / 2;
            int y2 = tempIconPosY2 + tempIconSize / 2;
            int y3 = tempIconPosY1 + tempIconSize / 2 - tempOffsetY;
            int y4 = tempIconPosY2 + tempIconSize / 2 - tempOffsetY;
            var lineColor = new SKColor(59, 85, 106);

            // One PathEffect instance is shared by all twelve lines.
            var pathEffect = new PathEffect(PathEffect.LineEffect.Dots, lineThickness);
            // Surface lines run straight from the icon to the artwork edge at the icon's centre
            // height.
            _lineTyreSurfaceTempFL = new PathEntity(x1, y1, x1 + lineSegmentLength, y1, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };
            _lineTyreSurfaceTempFR = new PathEntity(x2, y1, x2 - lineSegmentLength, y1, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };
            _lineTyreSurfaceTempRL = new PathEntity(x1, y2, x1 + lineSegmentLength, y2, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };
            _lineTyreSurfaceTempRR = new PathEntity(x2, y2, x2 - lineSegmentLength, y2, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };

            var lineSegmentVOffset = (int)(fitWidth * 0.1);
            var lineSegmentVOffset2 = (int)(fitWidth * 0.08);

            _lineTyreCarcassTempFL = new PathEntity(new float[] { x1, x1 + lineSegmentLength - lineSegmentVOffset, x1 + lineSegmentLength + lineSegmentVOffset }, new float[] { y3, y3, y3 + tempIconSize / 1.4f }, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };
            _lineTyreCarcassTempFR = new PathEntity(new float[] { x2, x2 - lineSegmentLength + lineSegmentVOffset, x2 - lineSegmentLength - lineSegmentVOffset }, new float[] { y3, y3, y3 + tempIconSize / 1.4f }, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };
            _lineTyreCarcassTempRL = new PathEntity(new float[] { x1, x1 + lineSegmentLength - lineSegmentVOffset2, x1 + lineSegmentLength + lineSegmentVOffset2 }, new float[] { y4, y4, y4 + tempIconSize / 1.4f }, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };
            _lineTyreCarcassTempRR = new PathEntity(new float[] { x2, x2 - lineSegmentLength + lineSegmentVOffset2, x2 - lineSegmentLength - lineSegmentVOffset2 }, new float[] { y4, y4, y4 + tempIconSize / 1.4f }, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };

            // y1 and y2 come out the same as before; y3 and y4 now move to the brake icon centres,
            // 233 and 609 at 500x650.
            y1 = tempIconPosY1 + tempIconSize / 2;
            y2 = tempIconPosY2 + tempIconSize / 2;
            y3 = tempIconPosY1 + tempIconSize / 2 + tempOffsetY;
            y4 = tempIconPosY2 + tempIconSize / 2 + tempOffsetY;

            // Brake lines run horizontally past the artwork edge and then rise, front lines by
            // half of tempOffsetY and rear lines by a quarter. Front-left at 500x650 runs (58,233)
            // to (149,233) to (187,195).
            var lineSegmentVOffset3 = (int)(fitWidth * 0.25);
            var lineSegmentVOffset4 = (int)(fitWidth * 0.25);

            _lineBrakeTempFL = new PathEntity(new float[] { x1, x1 + lineSegmentLength + lineSegmentVOffset, x1 + lineSegmentLength + lineSegmentVOffset3 }, new float[] { y3, y3, y3 - tempOffsetY / 2 }, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };
            _lineBrakeTempFR = new PathEntity(new float[] { x2, x2 - lineSegmentLength - lineSegmentVOffset, x2 - lineSegmentLength - lineSegmentVOffset3 }, new float[] { y3, y3, y3 - tempOffsetY / 2 }, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };
            _lineBrakeTempRL = new PathEntity(new float[] { x1, x1 + lineSegmentLength + lineSegmentVOffset2, x1 + lineSegmentLength + lineSegmentVOffset4 }, new float[] { y4, y4, y4 - tempOffsetY / 4 }, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };
            _lineBrakeTempRR = new PathEntity(new float[] { x2, x2 - lineSegmentLength - lineSegmentVOffset2, x2 - lineSegmentLength - lineSegmentVOffset4 }, new float[] { y4, y4, y4 - tempOffsetY / 4 }, lineColor, lineThickness, Scale, 0.0f, pathEffect) { Visible = isTexturesVisible };

            // Chassis
            var componentTintColor = new SKColor(112, 128, 149);

            // The chassis must be built before any TranslateRect call below, which divides its
            // size by the raw image size.
            _chassis = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_chassis.png");
            _tiresAndEngine = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png") { Visible = false };

            _bodyWork1 = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_bodywork.png", componentTintColor);
            _bodyWork2 = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_bodywork2.png", componentTintColor);

            // Each part is a fitted-frame entity on a shared sheet, given a rectangle in raw
            // 520x1300 coordinates scaled by TranslateRect. The initial Lime tints last until the
            // first Update or Reset.
            _engine = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(160, 720, 200, 220), SKColors.Lime);
            _gearbox = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(160, 940, 200, 240), componentTintColor);

            _brakeDiscFL = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(110, 270, 50, 80), SKColors.Lime);
            _brakeDiscFR = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(360, 270, 50, 80), SKColors.Lime);
            _brakeDiscRL = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(110, 1100, 50, 80), SKColors.Lime);
            _brakeDiscRR = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(360, 1100, 50, 80), SKColors.Lime);

            _tyreCarcassFL = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tirescarcass.png", TranslateRect(0, 210, 120, 200), SKColors.Lime);
            _tyreCarcassFR = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tirescarcass.png", TranslateRect(400, 210, 120, 200), SKColors.Lime);
            _tyreCarcassRL = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tirescarcass.png", TranslateRect(0, 1030, 120, 200), SKColors.Lime);
            _tyreCarcassRR = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tirescarcass.png", TranslateRect(400, 1030, 120, 200), SKColors.Lime);

            // Surface parts reuse the carcass rectangles, but on the tiresengine sheet.
            _tyreSurfaceFL = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(0, 210, 120, 200), SKColors.Lime);
            _tyreSurfaceFR = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(400, 210, 120, 200), SKColors.Lime);
            _tyreSurfaceRL = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(0, 1030, 120, 200), SKColors.Lime);
            _tyreSurfaceRR = new ImageEntity(imageX, imageY, fitWidth, fitHeight, @"resource://TelemetryRendering.Resources.f1_mfd_tiresengine.png", TranslateRect(400, 1030, 120, 200), SKColors.Lime);

            // Elements holds every image and line entity but none of the Text labels. Artwork
            // parts come first, then lines, then icons, with each BG entry ahead of its carcass
            // icon and each FG entry after its surface icon.
            Elements = new List<ILayoutEntity>
            {
                // MFD
                _chassis,
                _tiresAndEngine,
                _bodyWork1,
                _bodyWork2,

                _engine,
                _gearbox,

                _brakeDiscFL,
                _brakeDiscFR,
                _brakeDiscRL,
                _brakeDiscRR,

                _tyreSurfaceFL,
                _tyreSurfaceFR,
                _tyreSurfaceRL,
                _tyreSurfaceRR,

                _tyreCarcassFL,
                _tyreCarcassFR,
                _tyreCarcassRL,
                _tyreCarcassRR,

                // Connector lines
                _lineTyreSurfaceTempFL,
                _lineTyreSurfaceTempFR,
                _lineTyreSurfaceTempRL,
                _lineTyreSurfaceTempRR,
                _lineTyreCarcassTempFL,
                _lineTyreCarcassTempFR,
                _lineTyreCarcassTempRL,
                _lineTyreCarcassTempRR,
                _lineBrakeTempFL,
                _lineBrakeTempFR,
                _lineBrakeTempRL,
                _lineBrakeTempRR,

                // Temperatures

                _iconTyreCarcassBGFL,
                _iconTyreCarcassBGFR,
                _iconTyreCarcassBGRL,
                _iconTyreCarcassBGRR,

                _iconTyreCarcassFL,
                _iconTyreCarcassFR,
                _iconTyreCarcassRL,
                _iconTyreCarcassRR,

                _iconTyreSurfaceFL,
                _iconTyreSurfaceFR,
                _iconTyreSurfaceRL,
                _iconTyreSurfaceRR,
                _iconTyreSurfaceFGFL,
                _iconTyreSurfaceFGFR,
                _iconTyreSurfaceFGRL,
                _iconTyreSurfaceFGRR,

                _iconBrakeFL,
                _iconBrakeFR,
                _iconBrakeRL,
                _iconBrakeRR
            };
        }

        /// <summary>
        /// Creates a text label for displaying tire temperature.
        /// </summary>
        /// <param name="x">X position of the label</param>
        /// <param name="y">Y position of the label</param>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <param name="fontSize">Font size</param>
        /// <param name="valueType">Telemetry value type for the tire temperature</param>
        /// <param name="alignment">Alignment</param>
        private PageComponent CreateTireTempComponent(int x, int y, int w, int h, int fontSize, TelemetryValueTypes valueType, AlignmentMethods alignment)
        {
            // Builds the description of a read-out rather than the Text itself: a Text page
            // component showing the current value of valueType with a temperature unit postfix,
            // white on transparent, in the given font size and alignment.
            return new PageComponent(
                PageComponentTypes.Text,
                x, y, w, h,
                Anchor.None,
                new TextParams()
                {
                    ValueType = valueType,
                    ValueSource = TelemetryValueSources.CurrentValue,
                    TextColor = SKColors.White,
                    BackgroundColor = SKColors.Transparent,
                    FontType = TextFontTypes.DefaultNarrow,
                    FontSize = fontSize,
                    TextAlignment = alignment,
                    PostfixType = TextPostfixTypes.UOM_Temperature
                }
                );
        }

        /// <summary>
        /// Width and height scale independently, from the raw size to the fitted size held by
        /// _chassis.
        /// </summary>
        private SKRect TranslateRect(int x, int y, int width, int height)
        {
            // Note: input values are in the coordinate range of the raw 520x1300 MFD image. Scale to current size.
            var scaleX = _chassis.Width / MFD_RawImageSize.Width;
            var scaleY = _chassis.Height / MFD_RawImageSize.Height;

            // Each value is truncated to an integer. At a fitted 253x634, the front-left disc
            // (110,270,50,80) becomes (53,131,24,39).
            return SKRect.Create((int)(x * scaleX), (int)(y * scaleY), (int)(width * scaleX), (int)(height * scaleY));
        }

        /// <summary>
        /// Brake bands: Aqua below 100, Lime from 100 through 699, then 20-unit steps blending
        /// toward Yellow at 780, Orange at 880 and OrangeRed at 980, with Red from 1080 up.
        /// </summary>
        private SortedList<decimal, SKColorEx> CreateDefaultBrakeTempColorRange()
        {
            var cColdest = SKColors.Aqua;
            var cCold = SKColors.Lime;
            var cOptimal = SKColors.Yellow;
            var cWarm = SKColors.Orange;
            var cHot = SKColors.OrangeRed;
            var cHottest = SKColors.Red;

            // Keys must be distinct, because the collection initializer calls Add, which throws on
            // a duplicate key. The int literals convert to decimal keys alongside 0m.
            var res = new SortedList<decimal, SKColorEx>()
            {
                { 0m, cColdest },
                { 100m, cCold },
                { 680, cCold },
                { 700, cCold.Blend(cOptimal, 20) },
                { 720, cCold.Blend(cOptimal, 40) },
                { 740, cCold.Blend(cOptimal, 60) },
                { 760, cCold.Blend(cOptimal, 80) },
                { 780, cOptimal },
                { 800, cOptimal.Blend(cWarm, 20)},
                { 820, cOptimal.Blend(cWarm, 40) },
                { 840, cOptimal.Blend(cWarm, 60) },
                { 860, cOptimal.Blend(cWarm, 80) },
                { 880, cWarm },
                { 900, cWarm.Blend(cHot, 20) },
                { 920, cWarm.Blend(cHot, 40) },
                { 940, cWarm.Blend(cHot, 60) },
                { 960, cWarm.Blend(cHot, 80) },
                { 980, cHot },
                { 1000, cHot.Blend(cHottest, 20) },
                { 1020, cHot.Blend(cHottest, 40) },
                { 1040, cHot.Blend(cHottest, 60) },
                { 1060, cHot.Blend(cHottest, 80) },
                { 1080, cHottest },
            };

            return res;
        }

        /// <summary>
        /// Engine bands are narrow: Aqua below 80, Lime from 80 through 130, single-unit blend
        /// steps to Yellow at 135, and Red from 140.
        /// </summary>
        private SortedList<decimal, SKColorEx> CreateDefaultEngineTempColorRange()
        {
            var cColdest = SKColors.Aqua;
            var cCold = SKColors.Lime;
            var cOptimal = SKColors.Yellow;
            var cHottest = SKColors.Red;

            var res = new SortedList<decimal, SKColorEx>()
            {
                { 0m, cColdest },
                { 80, cCold },
                { 130, cCold },
                { 131, cCold.Blend(cOptimal, 20) },
                { 132, cCold.Blend(cOptimal, 40) },
                { 133, cCold.Blend(cOptimal, 60) },
                { 134, cCold.Blend(cOptimal, 80) },
                { 135, cOptimal },
                { 136, cOptimal.Blend(cHottest, 20) },
                { 137, cOptimal.Blend(cHottest, 40) },
                { 138, cOptimal.Blend(cHottest, 60) },
                { 139, cOptimal.Blend(cHottest, 80) },
                { 140, cHottest }
            };

            return res;
        }

        /// <summary>
        /// Carcass bands: Aqua below 74, blends from 74 to 77, Lime from 78 through 100, blends to
        /// Yellow at 105, and Red from 110.
        /// </summary>
        private SortedList<decimal, SKColorEx> CreateDefaultTyreCarcassTempColorRange()
        {
            var cColdest = SKColors.Aqua;
            var cCold = SKColors.Lime;
            var cOptimal = SKColors.Yellow;
            var cHottest = SKColors.Red;

            var res = new SortedList<decimal, SKColorEx>()
            {
                { 0m, cColdest },
                { 74, cColdest.Blend(cCold, 20) },
                { 75, cColdest.Blend(cCold, 40) },
                { 76, cColdest.Blend(cCold, 60) },
                { 77, cColdest.Blend(cCold, 80) },
                { 78, cCold },
                { 101, cCold.Blend(cOptimal, 20) },
                { 102, cCold.Blend(cOptimal, 40) },
                { 103, cCold.Blend(cOptimal, 60) },
                { 104, cCold.Blend(cOptimal, 80) },
                { 105, cOptimal },
                { 106, cOptimal.Blend(cHottest, 20) },
                { 107, cOptimal.Blend(cHottest, 40) },
                { 108, cOptimal.Blend(cHottest, 60) },
                { 109, cOptimal.Blend(cHottest, 80) },
                { 110, cHottest }
            };

            return res;
        }

        /// <summary>
        /// Surface bands use Orange rather than Yellow as the middle colour: Aqua below 54, blends
        /// every 2 units up to 60, Lime from 62 through 120, blends to Orange at 125, then 2-unit
        /// blends to Red from 135.
        /// </summary>
        private SortedList<decimal, SKColorEx> CreateDefaultTyreSurfaceTempColorRange()
        {
            var cColdest = SKColors.Aqua;
            var cCold = SKColors.Lime;
            var cOptimal = SKColors.Orange;
            var cHottest = SKColors.Red;

            var res = new SortedList<decimal, SKColorEx>()
            {
                { 0m, cColdest },
                { 52, cColdest },
                { 54, cColdest.Blend(cCold, 20) },
                { 56, cColdest.Blend(cCold, 40) },
                { 58, cColdest.Blend(cCold, 60) },
                { 60, cColdest.Blend(cCold, 80) },
                { 62, cCold },
                { 121, cCold.Blend(cOptimal, 20) },
                { 122, cCold.Blend(cOptimal, 40) },
                { 123, cCold.Blend(cOptimal, 60) },
                { 124, cCold.Blend(cOptimal, 80) },
                { 125, cOptimal },
                { 127, cOptimal.Blend(cHottest, 20) },
                { 129, cOptimal.Blend(cHottest, 40) },
                { 131, cOptimal.Blend(cHottest, 60) },
                { 133, cOptimal.Blend(cHottest, 80) },
                { 135, cHottest },
            };

            return res;
        }

        /// <summary>
        /// The component carries no settings of its own.
        /// </summary>
        public override object Editor_CreateDefaultComponentParams()
        {
            return new EmptyParams();
        }

        /// <summary>
        /// Scans keys from highest to lowest and returns the colour of the first key not above
        /// temp, so each key starts a band that runs up to the next key. A brake value of 790
        /// returns the 780 entry (Yellow), and anything at or above 1080 returns Red.
        /// </summary>
        private SKColor? GetBrakeTempColor(float temp)
        {
            for (var i = _brakeTempColorRangeC.Count - 1; i >= 0; i--)
            {
                if ((decimal)temp >= _brakeTempColorRangeC.Keys[i])
                {
                    return _brakeTempColorRangeC.Values[i];
                }
            }

            // Reached only for temperatures below the lowest key, 0. The null is assigned straight
            // to the entity's Tint.
            return null;
        }

        /// <summary>
        /// Same top-down band lookup, over the engine table.
        /// </summary>
        private SKColor? GetEngineTempColor(float temp)
        {
            for (var i = _engineTempColorRangeC.Count - 1; i >= 0; i--)
            {
                if ((decimal)temp >= _engineTempColorRangeC.Keys[i])
                {
                    return _engineTempColorRangeC.Values[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Same top-down band lookup, over the carcass table.
        /// </summary>
        private SKColor? GetTyreCarcassTempColor(float temp)
        {
            for (var i = _tyreCarcassTempColorRangeC.Count - 1; i >= 0; i--)
            {
                if ((decimal)temp >= _tyreCarcassTempColorRangeC.Keys[i])
                {
                    return _tyreCarcassTempColorRangeC.Values[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Same top-down band lookup, over the surface table.
        /// </summary>
        private SKColor? GetTyreSurfaceTempColor(float temp)
        {
            for (var i = _tyreSurfaceTempColorRangeC.Count - 1; i >= 0; i--)
            {
                if ((decimal)temp >= _tyreSurfaceTempColorRangeC.Keys[i])
                {
                    return _tyreSurfaceTempColorRangeC.Values[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the tinted parts and labels to their idle state. Each part takes its table's
        /// colour for 0, which is Aqua in all four tables, and each label resets itself.
        /// </summary>
        public void Reset()
        {
            _brakeDiscFL.Tint = GetBrakeTempColor(0);
            _brakeDiscFR.Tint = GetBrakeTempColor(0);
            _brakeDiscRL.Tint = GetBrakeTempColor(0);
            _brakeDiscRR.Tint = GetBrakeTempColor(0);

            _engine.Tint = GetEngineTempColor(0);

            _tyreCarcassFL.Tint = GetTyreCarcassTempColor(0);
            _tyreCarcassFR.Tint = GetTyreCarcassTempColor(0);
            _tyreCarcassRL.Tint = GetTyreCarcassTempColor(0);
            _tyreCarcassRR.Tint = GetTyreCarcassTempColor(0);

            _tyreSurfaceFL.Tint = GetTyreSurfaceTempColor(0);
            _tyreSurfaceFR.Tint = GetTyreSurfaceTempColor(0);
            _tyreSurfaceRL.Tint = GetTyreSurfaceTempColor(0);
            _tyreSurfaceRR.Tint = GetTyreSurfaceTempColor(0);

            _textEngineTemp.Reset();

            _textTyreCarcassTempFL.Reset();
            _textTyreCarcassTempFR.Reset();
            _textTyreCarcassTempRL.Reset();
            _textTyreCarcassTempRR.Reset();

            _textTyreSurfaceTempFL.Reset();
            _textTyreSurfaceTempFR.Reset();
            _textTyreSurfaceTempRL.Reset();
            _textTyreSurfaceTempRR.Reset();

            _textBrakeTempFL.Reset();
            _textBrakeTempFR.Reset();
            _textBrakeTempRL.Reset();
            _textBrakeTempRR.Reset();
        }

        /// <summary>
        /// Calls inside the 100 ms window are dropped rather than queued, so the display can trail
        /// the latest sample by up to that long.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            // Limit update frequency
            if (Math.Abs(DateTime.UtcNow.Subtract(_lastUpdateDateTimeUTC).TotalMilliseconds) < 100)
            {
                return;
            }

            // The stamp is taken only after the check passes. The Abs lets a backwards clock jump
            // of more than 100 ms through, instead of stalling updates until the clock catches up.
            _lastUpdateDateTimeUTC = DateTime.UtcNow;

            // Set Tint for visible elements
            _brakeDiscFL.Tint = GetBrakeTempColor((int)telemetry.Car.FrontLeft.BrakeTempC);
            _brakeDiscFR.Tint = GetBrakeTempColor((int)telemetry.Car.FrontRight.BrakeTempC);
            _brakeDiscRL.Tint = GetBrakeTempColor((int)telemetry.Car.RearLeft.BrakeTempC);
            _brakeDiscRR.Tint = GetBrakeTempColor((int)telemetry.Car.RearRight.BrakeTempC);

            // Temperatures are truncated to int before the lookup, so fractions never reach a
            // higher band: a water temperature of 130.9 becomes 130 and stays Lime, and -0.5
            // becomes 0 and gets Aqua.
            _engine.Tint = GetEngineTempColor((int)telemetry.Car.WaterTempC);

            _tyreCarcassFL.Tint = GetTyreCarcassTempColor((int)telemetry.Car.FrontLeft.TyreTempC);
            _tyreCarcassFR.Tint = GetTyreCarcassTempColor((int)telemetry.Car.FrontRight.TyreTempC);
            _tyreCarcassRL.Tint = GetTyreCarcassTempColor((int)telemetry.Car.RearLeft.TyreTempC);
            _tyreCarcassRR.Tint = GetTyreCarcassTempColor((int)telemetry.Car.RearRight.TyreTempC);

            _tyreSurfaceFL.Tint = GetTyreSurfaceTempColor((int)telemetry.Car.FrontLeft.TyreSurfaceTempC);
            _tyreSurfaceFR.Tint = GetTyreSurfaceTempColor((int)telemetry.Car.FrontRight.TyreSurfaceTempC);
            _tyreSurfaceRL.Tint = GetTyreSurfaceTempColor((int)telemetry.Car.RearLeft.TyreSurfaceTempC);
            _tyreSurfaceRR.Tint = GetTyreSurfaceTempColor((int)telemetry.Car.RearRight.TyreSurfaceTempC);

            // Side icons copy the part tints just set, so this must come after the part updates.
            // The BG and FG icons are not touched and keep DarkSlateGray.
            _iconBrakeFL.Tint = _brakeDiscFL.Tint;
            _iconBrakeFR.Tint = _brakeDiscFR.Tint;
            _iconBrakeRL.Tint = _brakeDiscRL.Tint;
            _iconBrakeRR.Tint = _brakeDiscRR.Tint;

            _iconTyreCarcassFL.Tint = _tyreCarcassFL.Tint;
            _iconTyreCarcassFR.Tint = _tyreCarcassFR.Tint;
            _iconTyreCarcassRL.Tint = _tyreCarcassRL.Tint;
            _iconTyreCarcassRR.Tint = _tyreCarcassRR.Tint;

            _iconTyreSurfaceFL.Tint = _tyreSurfaceFL.Tint;
            _iconTyreSurfaceFR.Tint = _tyreSurfaceFR.Tint;
            _iconTyreSurfaceRL.Tint = _tyreSurfaceRL.Tint;
            _iconTyreSurfaceRR.Tint = _tyreSurfaceRR.Tint;

            // Labels refresh on the same 100 ms schedule and read their bound value from the
            // telemetry themselves.
            _textEngineTemp.Update(telemetry);

            _textTyreCarcassTempFL.Update(telemetry);
            _textTyreCarcassTempFR.Update(telemetry);
            _textTyreCarcassTempRL.Update(telemetry);
            _textTyreCarcassTempRR.Update(telemetry);

            _textTyreSurfaceTempFL.Update(telemetry);
            _textTyreSurfaceTempFR.Update(telemetry);
            _textTyreSurfaceTempRL.Update(telemetry);
            _textTyreSurfaceTempRR.Update(telemetry);

            _textBrakeTempFL.Update(telemetry);
            _textBrakeTempFR.Update(telemetry);
            _textBrakeTempRL.Update(telemetry);
            _textBrakeTempRR.Update(telemetry);
        }

        /// <summary>
        /// Draws nothing while hidden. Otherwise it syncs resize visibility, makes the base Render
        /// call at the component position, then renders each label at the same origin.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
            {
                return;
            }

            // Hide cluttering elements when tool is being resized
            var isResizing = EditMode == ComponentEditMode.Resizing;
            // Visibility is rewritten only when the resize state changes, or after a rebuilt
            // layout has cleared the stored state.
            if (!_bLastIsResizing.HasValue || isResizing != _bLastIsResizing.Value)
            {
                _bLastIsResizing = isResizing;

                // While resizing, the unsplit sheet replaces the brake, engine, gearbox and tyre
                // parts; chassis, bodywork, icons and lines keep their visibility.
                _tiresAndEngine.Visible = isResizing;

                _brakeDiscFL.Visible = !isResizing;
                _brakeDiscFR.Visible = !isResizing;
                _brakeDiscRL.Visible = !isResizing;
                _brakeDiscRR.Visible = !isResizing;

                _engine.Visible = !isResizing;
                _gearbox.Visible = !isResizing;

                _tyreCarcassFL.Visible = !isResizing;
                _tyreCarcassFR.Visible = !isResizing;
                _tyreCarcassRL.Visible = !isResizing;
                _tyreCarcassRR.Visible = !isResizing;

                _tyreSurfaceFL.Visible = !isResizing;
                _tyreSurfaceFR.Visible = !isResizing;
                _tyreSurfaceRL.Visible = !isResizing;
                _tyreSurfaceRR.Visible = !isResizing;
            }

            // The labels are not in Elements, so they are rendered explicitly after this call with
            // the same X and Y.
            Render(canvas, this.X, this.Y);

            _textEngineTemp.Render(canvas, X, Y);

            _textTyreCarcassTempFL.Render(canvas, X, Y);
            _textTyreCarcassTempFR.Render(canvas, X, Y);
            _textTyreCarcassTempRL.Render(canvas, X, Y);
            _textTyreCarcassTempRR.Render(canvas, X, Y);

            _textTyreSurfaceTempFL.Render(canvas, X, Y);
            _textTyreSurfaceTempFR.Render(canvas, X, Y);
            _textTyreSurfaceTempRL.Render(canvas, X, Y);
            _textTyreSurfaceTempRR.Render(canvas, X, Y);

            _textBrakeTempFL.Render(canvas, X, Y);
            _textBrakeTempFR.Render(canvas, X, Y);
            _textBrakeTempRL.Render(canvas, X, Y);
            _textBrakeTempRR.Render(canvas, X, Y);
        }
    }
}
