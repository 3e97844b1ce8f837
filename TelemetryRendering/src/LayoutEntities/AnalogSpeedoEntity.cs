/*
 * Draws an analog speedometer as a layout entity with SkiaSharp: a dial face with tick marks and
 * speed numbers, a rotating needle, optional shift LEDs, and digital gear or speed readouts.
 * Update stores the latest telemetry, and Render draws it each frame. Render first calls PreRender
 * whenever the cached bitmaps are missing or MaxSpeed has changed. PreRender composes the static
 * art on a 1024-square build surface, using either the full or the half-cut face layout, and
 * scales it to Width by Height. That step also sets the needle's base rotation, its
 * degrees-per-unit ratio and the scaled LED and digital box positions that Render reads, so
 * drawing must come after a pre-render.
 */
using System;

using SkiaSharp;

using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.Components.RPMIndicator;

using TelemetryEngine;

namespace TelemetryRendering.LayoutEntities
{
    /// <summary>
    /// Owns the SKBitmaps and the SKPaint it creates, so the layout that holds it should dispose
    /// it.
    /// </summary>
    public class AnalogSpeedoEntity : ILayoutEntity, IDisposable
    {
        public float X { get; set; }

        public float Y { get; set; }

        /// <summary>
        /// The 64 by 16 defaults only apply until the constructor overwrites Width and Height.
        /// </summary>
        public float Width { get; set; } = 64;

        public float Height { get; set; } = 16;

        public string FontName { get; set; } = TextEntity.Font_Default;

        /// <summary>
        /// Only the constructor sets FontSize and Alignment.
        /// </summary>
        public float FontSize { get; private set; } = 16;

        public bool IsItalic { get; set; } = false;

        public bool IsBold { get; set; } = true;

        public SKColor TextColor { get; set; } = SKColors.Black;

        public SKColor BarColor { get; set; } = SKColors.Orange;

        public AlignmentMethods Alignment { get; private set; } = AlignmentMethods.TopLeft;

        public SKColor DigitColor { get; set; } = new SKColor(0xF5, 0x2E, 0x29);

        /// <summary>
        /// Chooses the face layout, gear, speed and shift-indicator styles, the start angle, the
        /// sweep length and the tint, and is read on every pre-render and render.
        /// </summary>
        public AnalogSpeedoParams ComponentParams { get; set; }

        private decimal _value = 0;
        private int _maxValue = 320; // e.g. max val for a form before the bar loops back

        private string _gear = "1";
        private decimal _speed = 0;
        private decimal _rpm = 0;
        /// <summary>
        /// The LED thresholds in Render are measured down from this value.
        /// </summary>
        private int _maxRPM = 7000;

        /// <summary>
        /// Holds MaxSpeed as of the last pre-render, so Render can tell when the tick layout and
        /// needle ratio are stale.
        /// </summary>
        private decimal _lastRenderMaxValue;

        /// <summary>
        /// Static dial art at output size, drawn under the needle.
        /// </summary>
        private SKBitmap _speedoBackground;
        /// <summary>
        /// Drawn after the needle, so it sits above it.
        /// </summary>
        private SKBitmap _speedoForeground;
        /// <summary>
        /// Built once on the first pre-render and reused by later rebuilds.
        /// </summary>
        private SKBitmap _yellowLED;
        /// <summary>
        /// Holds 1024-unit build coordinates until the face pre-render rescales it into output
        /// pixels relative to the speedo's top-left.
        /// </summary>
        private SKPoint _yellowPos;
        private SKBitmap _redLED;
        private SKPoint _redPos;
        private SKPoint[] _rpmOffset = new SKPoint[] { };
        /// <summary>
        /// Offset and size in output pixels, relative to the speedo's top-left, set by the face
        /// pre-render.
        /// </summary>
        private SKRect _gearBaseRect;
        private SKRect _speedBaseRect;

        private SKPaint _textPainter;

        // how much ratio of a full sweep the RPM is
        private double _needleRatio;

        /// <summary>
        /// The component params must be non-null, because the pre-render and render paths
        /// dereference them directly.
        /// </summary>
        public AnalogSpeedoEntity(float x, float y, float width, float height, float fontSize, AlignmentMethods alignTo, AnalogSpeedoParams componentParams)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Alignment = alignTo;
            FontSize = fontSize;
            ComponentParams = componentParams;
        }

        /// <summary>
        /// Values below 40 are ignored and the previous maximum is kept. A change here makes the
        /// next Render rebuild the dial.
        /// </summary>
        public int MaxSpeed
        {
            get { return _maxValue; }
            set
            {
                if (value >= 40)
                {
                    _maxValue = value;
                }
            }
        }

        /// <summary>
        /// Values below 2000 are ignored and the previous maximum is kept.
        /// </summary>
        public int MaxRPM
        {
            get { return _maxRPM; }
            set
            {
                if (value >= 2000)
                {
                    _maxRPM = value;
                }
            }
        }

        /// <summary>
        /// Negative input is stored as 0, so the needle never turns back past the start angle.
        /// </summary>
        public decimal Value
        {
            get { return _value; }
            set
            {
                if (value >= 0)
                {
                    _value = value;
                }
                else
                {
                    _value = 0;
                }
            }
        }

        /// <summary>
        /// Speed goes both to the clamped Value, which drives the needle, and to the raw _speed,
        /// which drives the digital readout. Too-small maxima are silently dropped by the property
        /// setters.
        /// </summary>
        public void Update(decimal speed, int maxSpeed, string gear, decimal rpm, int maxRPM)
        {
            Value = speed;
            MaxRPM = maxRPM;
            MaxSpeed = maxSpeed;
            _gear = gear;
            _rpm = rpm;
            _speed = speed;
        }

        /// <summary>
        /// Set by RenderNotches to StartAngle and added to every needle rotation in Render.
        /// </summary>
        private double _baseRotation;

        /// <summary>
        /// Draws ticks, numbers and dots onto the 1024-square build canvas. It also sets
        /// _baseRotation and _needleRatio, so it must run before any needle rotation is computed.
        /// </summary>
        private void RenderNotches(SKCanvas canvas, RenderLayoutSkiaCanvasRendererBase baseCanvas)
        {
            // Centre of the 1024-square build surface.
            int cCentreX = (512);
            int cCentreY = (512);

            // With 512 as the radius base, the inner radius truncates to 378 and the outer radius
            // to 409.
            int cTickInnerRadius = (int)(512 * 0.74m); // vach that meets where the speed names should be placed
            int cTickOuterRadius = (int)(512 * 0.80m);

            int cMaxSpeed = MaxSpeed; // units per hour

            // Cos and sin measure from the positive x axis, while the needle rotation uses
            // StartAngle itself. Keep the 90-degree offset between them when changing either one.
            double cAngleBetween = (ComponentParams.StartAngle + 90) % 360;
            double cSection = ComponentParams.SweepLength;

            // One tick per 2.5 speed units. For example, MaxSpeed 320 gives 320 * 0.05 * 8 = 128
            // intervals.
            int cMajorIntervals = (int)(((decimal)cMaxSpeed * 0.05m) * 8);
            // Truncates the per-tick angle to two decimals. For example, a 270-degree sweep over
            // 128 intervals is 2.109375, which becomes 2.10.
            double cAngle = (int)((cSection / cMajorIntervals) * 100) * 0.01; // division rounding errors smoof

            _baseRotation = ComponentParams.StartAngle;
            // Degrees per speed unit, equal to cAngle * 0.4. For example, 2.10 gives 0.84, so 320
            // units turn the needle 268.8 degrees, which stays inside the 270 sweep.
            _needleRatio = (cAngle * 8.0) * 0.05;

            double cNumberMultiplier = (Math.PI / 180.0);

            using (var aPainter = new SKPaint())
            {
                // The loop bound is inclusive, so the last tick lands at the end of the truncated
                // sweep.
                for (int i = 0; i <= cMajorIntervals; i++)
                {
                    double aNumberAngle = (((double)i * cAngle) + cAngleBetween) * cNumberMultiplier;
                    // Both endpoints use the same angle, so each tick is a radial segment.
                    float x0 = (float)Math.Cos(aNumberAngle);
                    float y0 = (float)Math.Sin(aNumberAngle);

                    float x1 = (float)Math.Cos(aNumberAngle);
                    float y1 = (float)Math.Sin(aNumberAngle);

                    aPainter.Style = SKPaintStyle.Stroke;
                    // Every fourth tick, that is every 10 units, gets the thicker stroke.
                    if (i % 4 == 0)
                    {
                        // a major gap is also a number gap
                        aPainter.StrokeWidth = 8;
                    }
                    else
                    {
                        aPainter.StrokeWidth = 4;
                    }

                    aPainter.Color = new SKColor((204), (204), (204));
                    aPainter.StrokeCap = SKStrokeCap.Round;
                    aPainter.IsAntialias = true;

                    // The style, width and colour are reset on each pass because the number and
                    // dot branches below change them.
                    canvas.DrawLine(cCentreX + x0 * cTickInnerRadius, cCentreY + y0 * cTickInnerRadius, cCentreX + x1 * cTickOuterRadius, cCentreY + y1 * cTickOuterRadius, aPainter);

                    const int rrOffset = 8;

                    int cNotchInnerRadius = (int)(512 * 0.85m);
                    int cNotchOuterRadius = (int)(512 * 0.89m);

                    // Turns the tick index into its speed label. For example, i = 16 gives (20 /
                    // 8) truncated to 2, times 20, which is 40. The label is only drawn when i % 8
                    // == 0, that is every 20 units.
                    int intervals = (int)((decimal)(i + 4) / 8) * 20;

                    // draw numbers on the major notches
                    if (i % 8 == 0)
                    {
                        // Draws a darker notch just outside the tick ring, pushed out by rrOffset.
                        aPainter.StrokeWidth = 8;
                        aPainter.Color = new SKColor(25, 25, 25, 200);

                        canvas.DrawLine(cCentreX + x0 * (cNotchInnerRadius + rrOffset), cCentreY + y0 * (cNotchInnerRadius + rrOffset), cCentreX + x1 * (cNotchOuterRadius + rrOffset), cCentreY + y1 * (cNotchOuterRadius + rrOffset), aPainter);

                        // The labels sit at radius 378 - 64 = 314, inside the tick ring.
                        int rly = cTickInnerRadius - 64;
                        int digitFontSize = 40;

                        using (var strPainter = baseCanvas.GetStringPainter(intervals.ToString(), TextEntity.Font_Default, digitFontSize, new SKColor(25, 25, 25), true, false))
                        {
                            // An 80 by 80 square centred on the label point, with the font size
                            // used as its half-width.
                            var rec = new SKRect((float)cCentreX + (x0 * rly - digitFontSize), (float)cCentreY + (y0 * rly - digitFontSize), (float)cCentreX + (x0 * rly + digitFontSize), (float)cCentreY + (y0 * rly + digitFontSize));
                            baseCanvas.DrawSimpleText(canvas, rec, intervals.ToString(), AlignmentMethods.TopLeft, strPainter, 0.0f, false);
                        }
                    }
                    else if (i > 0 && i % 4 == 0)
                    {
                        // minor number markers
                        aPainter.Style = SKPaintStyle.Fill;

                        aPainter.Color = new SKColor(25, 25, 25, 200);

                        // Draws dots at the 10-unit marks that have no number (10, 30, 50 and so
                        // on), just outside the tick ring.
                        canvas.DrawCircle(cCentreX + x0 * (cNotchInnerRadius + 12), cCentreY + y0 * (cNotchInnerRadius + 12), 8, aPainter);
                    }
                }
            }
        }

        /// <summary>
        /// Full-face layout: a face image, optional gear and speed boxes, and optional LED sockets.
        /// It then draws the ticks and converts the positions into output pixels with the given
        /// scales.
        /// </summary>
        private void PreRender_FullFace(SKCanvas buildCanvas, RenderLayoutSkiaCanvasRendererBase canvas, decimal xScale, decimal yScale)
        {
            SKRect backgroundRect = SKRect.Create(0, 0, 1024, 1024);
            SKPoint gearPos = new SKPoint(384, 212);
            SKPoint speedoPos = new SKPoint(548, 616);

            _yellowPos = new SKPoint(560, 488);
            _redPos = new SKPoint(_yellowPos.X + 92, _yellowPos.Y);

            SKSize gearSize;
            SKSize speedoSize;

            // The full face image is used only when no digital speed indicator is shown. Otherwise
            // a face that leaves room for the speed box is loaded.
            string analogBackground = "resource://TelemetryRendering.Resources.analogfacefull.png";
            if (ComponentParams.SpeedIndicatorStyle != AnalogSpeedIndicatorStyle.None)
            {
                analogBackground = "resource://TelemetryRendering.Resources.analogface.png";
            }

            using (SKBitmap face = SkiaSharpBase.CreateSKBitmapFromResource(analogBackground))
            using (SKBitmap ledFace = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.leds.png"))
            using (SKBitmap gearBox = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.digitalgearbox.png"))
            using (SKBitmap speedoBox = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.digitalspeedobox.png"))
            {

                gearSize = new SKSize(gearBox.Width, gearBox.Height);
                speedoSize = new SKSize(speedoBox.Width, speedoBox.Height);

                canvas.DrawBitmap(buildCanvas, backgroundRect, face, 0, ComponentParams?.FaceTintColor);

                if (ComponentParams.GearStyle == AnalogSpeedoGearStyle.Gear)
                {
                    buildCanvas.DrawBitmap(gearBox, gearPos.X, gearPos.Y);
                }

                if (ComponentParams.SpeedIndicatorStyle != AnalogSpeedIndicatorStyle.None)
                {
                    buildCanvas.DrawBitmap(speedoBox, speedoPos.X, speedoPos.Y);
                }

                if (ComponentParams.ShiftIndicatorStyle == AnalogSpeedoShiftIndicatorStyle.LED)
                {
                    // Copies the second row of the LED sheet into the dial art at 160 by 160. The
                    // lit LEDs that Render adds come from the sheet's top row.
                    buildCanvas.DrawBitmap(ledFace, new SKRect(320, 160, 480, 320), SKRect.Create(_yellowPos.X, _yellowPos.Y, 160, 160));
                    buildCanvas.DrawBitmap(ledFace, new SKRect(480, 160, 640, 320), SKRect.Create(_redPos.X, _redPos.Y, 160, 160));
                }

                // Runs after the face and boxes are drawn, so the ticks and numbers appear on top
                // of them.
                RenderNotches(buildCanvas, canvas);
            }

            // Must run before _redPos is rescaled, because it reads _redPos.Y, which equals the
            // yellow row at this point. For example, with Width 256 the scale is 0.25, so yellow
            // moves from (560,488) to (140,122).
            _yellowPos = new SKPoint(
                        (int)((int)_yellowPos.X * xScale),
                        (int)((int)_redPos.Y * yScale)
                        );

            _redPos = new SKPoint(
                        (int)((int)_redPos.X * xScale),
                        (int)((int)_redPos.Y * yScale)
                        );

            // Casting to int at each step truncates to whole pixels.
            _gearBaseRect = SKRect.Create(
                                        (int)((int)gearPos.X * xScale),
                                        (int)((int)gearPos.Y * yScale),
                                        (int)((int)gearSize.Width * xScale),
                                        (int)((int)gearSize.Height * yScale)
                                    );

            _speedBaseRect = SKRect.Create(
                                        (int)((int)speedoPos.X * xScale),
                                        (int)((int)speedoPos.Y * yScale),
                                        (int)((int)speedoSize.Width * xScale),
                                        (int)((int)speedoSize.Height * yScale)
                                    );
        }

        /// <summary>
        /// Half-cut layout. It never draws a speed box image, but it still reserves a fixed 230 by
        /// 200 area at (560,640) for the digital readout.
        /// </summary>
        private void PreRender_HalfCut(SKCanvas buildCanvas, RenderLayoutSkiaCanvasRendererBase canvas, decimal xScale, decimal yScale)
        {
            SKRect backgroundRect = SKRect.Create(0, 0, 1024, 1024);
            SKPoint gearPos = new SKPoint(384, 212);
            SKPoint speedoPos = new SKPoint(560, 640);

            _yellowPos = new SKPoint(560, 488);
            _redPos = new SKPoint(_yellowPos.X + 92, _yellowPos.Y);

            SKSize gearSize;
            SKSize speedoSize;

            string analogBackground = "resource://TelemetryRendering.Resources.analogfacehalfcut.png";

            using (SKBitmap face = SkiaSharpBase.CreateSKBitmapFromResource(analogBackground))
            using (SKBitmap ledFace = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.leds.png"))
            using (SKBitmap gearBox = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.digitalgearbox.png"))
            {
                gearSize = new SKSize(gearBox.Width, gearBox.Height);

                // not a square, digital box with different aspect ratio
                speedoSize = new SKSize(230, 200);

                canvas.DrawBitmap(buildCanvas, backgroundRect, face, 0, ComponentParams?.FaceTintColor);

                if (ComponentParams.GearStyle == AnalogSpeedoGearStyle.Gear)
                {
                    buildCanvas.DrawBitmap(gearBox, gearPos.X, gearPos.Y);
                }

                if (ComponentParams.ShiftIndicatorStyle == AnalogSpeedoShiftIndicatorStyle.LED)
                {
                    buildCanvas.DrawBitmap(ledFace, new SKRect(320, 160, 480, 320), SKRect.Create(_yellowPos.X, _yellowPos.Y, 160, 160));
                    buildCanvas.DrawBitmap(ledFace, new SKRect(480, 160, 640, 320), SKRect.Create(_redPos.X, _redPos.Y, 160, 160));
                }

                RenderNotches(buildCanvas, canvas);
            }

            // The same order rule applies as in the full face: yellow reads _redPos.Y before
            // _redPos is replaced.
            _yellowPos = new SKPoint(
                        (int)((int)_yellowPos.X * xScale),
                        (int)((int)_redPos.Y * yScale)
                        );

            _redPos = new SKPoint(
                        (int)((int)_redPos.X * xScale),
                        (int)((int)_redPos.Y * yScale)
                        );

            _gearBaseRect = SKRect.Create(
                                        (int)((int)gearPos.X * xScale),
                                        (int)((int)gearPos.Y * yScale),
                                        (int)((int)gearSize.Width * xScale),
                                        (int)((int)gearSize.Height * yScale)
                                    );

            _speedBaseRect = SKRect.Create(
                                        (int)((int)speedoPos.X * xScale),
                                        (int)((int)speedoPos.Y * yScale),
                                        (int)((int)speedoSize.Width * xScale),
                                        (int)((int)speedoSize.Height * yScale)
                                    );
        }

        /// <summary>
        /// Replaces the cached background and foreground with new bitmaps at the current Width and
        /// Height, and builds the art at a fixed 1024 square so one set of coordinates serves every
        /// output size.
        /// </summary>
        private void PreRender(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            SKRect needleRect = SKRect.Create(0, 0, (int)Width, (int)Height);

            // The old bitmaps are released before they are replaced, because this runs again
            // whenever MaxSpeed changes.
            _speedoBackground?.Dispose();
            _speedoForeground?.Dispose();
            _speedoBackground = new SKBitmap((int)needleRect.Width, (int)needleRect.Height);
            _speedoForeground = new SKBitmap((int)needleRect.Width, (int)needleRect.Height);

            // The scale factors from the 1024-square build space to output pixels. For example,
            // Width 512 gives 0.5.
            decimal xScale = (decimal)_speedoBackground.Width / 1024;
            decimal yScale = (decimal)_speedoBackground.Height / 1024;

            using (SKBitmap backgroundBuild = new SKBitmap(1024, 1024))
            using (SKCanvas buildCanvas = new SKCanvas(backgroundBuild))
            {
                using (SKBitmap background = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.analogbackground.png"))
                using (SKBitmap backgroundOverlay = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.analog_ring_1.png"))
                {
                    // The layer order is the base background, then the ring overlay, then the
                    // chosen face, so each later layer covers the earlier ones.
                    buildCanvas.DrawBitmap(background, 0, 0);
                    buildCanvas.DrawBitmap(backgroundOverlay, 0, 0);

                    // Any style other than HalfCut falls back to the full face.
                    if (ComponentParams.SpeedoStyle == AnalogSpeedoStyle.HalfCut)
                    {
                        PreRender_HalfCut(buildCanvas, canvas, xScale, yScale);
                    }
                    else
                    {
                        PreRender_FullFace(buildCanvas, canvas, xScale, yScale);
                    }

                    if (ComponentParams.ShowUOM)
                    {
                        using (var stringPainter = canvas.GetStringPainter(ComponentFactory.UOM_SpeedString, TextEntity.Font_DefaultNarrow, 32, SKColors.Gray, false, false))
                        {
                            // in point offset units not abs 0 -> max
                            buildCanvas.DrawText(ComponentFactory.UOM_SpeedString, 320, 640, stringPainter);
                        }
                    }
                }

                // High filter quality smooths the downscale from 1024 to the output size.
                using (SKCanvas baseStandardCanvas = new SKCanvas(_speedoBackground))
                using (var qpaint = new SKPaint())
                {
                    qpaint.FilterQuality = SKFilterQuality.High;
                    baseStandardCanvas.DrawBitmap(backgroundBuild, new SKRect(0, 0, _speedoBackground.Width, _speedoBackground.Height), qpaint);
                }
            }

            // Scales the 1024-square build surface into the foreground bitmap that Render draws
            // above the needle.
            using (SKBitmap foregroundBuild = new SKBitmap(1024, 1024))
            using (SKCanvas buildCanvas = new SKCanvas(foregroundBuild))
            {
                using (SKCanvas baseStandardCanvas = new SKCanvas(_speedoForeground))
                using (var qpaint = new SKPaint())
                {
                    qpaint.FilterQuality = SKFilterQuality.High;
                    baseStandardCanvas.DrawBitmap(foregroundBuild, new SKRect(0, 0, _speedoBackground.Width, _speedoBackground.Height), qpaint);
                }
            }

            // The LED size is fixed by the scale at the first build. For example, scale 0.25 gives
            // 40 by 40.
            if (_redLED == null || _yellowLED == null)
            {
                // prevent dup builds since we change the 'look' often
                int sX = (int)(160 * xScale);
                int sY = (int)(160 * yScale);

                _redLED = new SKBitmap(sX, sY);
                _yellowLED = new SKBitmap(sX, sY);

                using (SKCanvas redC = new SKCanvas(_redLED))
                using (SKCanvas yellowC = new SKCanvas(_yellowLED))
                using (SKBitmap ledFace = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.leds.png"))
                {
                    // Yellow is cut from the tile at x 320 to 480 in the sheet's top row, and red
                    // from the tile at x 480 to 640.
                    yellowC.DrawBitmap(ledFace, new SKRect(320, 0, 480, 160), SKRect.Create(0, 0, sX, sY));
                    redC.DrawBitmap(ledFace, new SKRect(480, 0, 640, 160), SKRect.Create(0, 0, sX, sY));
                }
            }
        }

        /// <summary>
        /// Draws one frame at X and Y plus the offsets. The order is background, LEDs, digital
        /// text, needle, then foreground.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            // The paint is built once, from the font settings in place at the first render, and
            // released in Dispose.
            if (_textPainter == null)
            {
                _textPainter = canvas.GetStringPainter(String.Empty, FontName, FontSize, TextColor, IsBold, IsItalic);
            }

            // maxval should not flux drastically, cache any prerendered background
            float lX = X + xOffset;
            float lY = Y + yOffset;

            SKRect speedoRect = SKRect.Create((int)lX, (int)lY, (int)Width, (int)Height);

            // Rebuilding is needed on a MaxSpeed change because the tick count, the labels and
            // _needleRatio all derive from it.
            if (_speedoForeground == null || _speedoBackground == null || _lastRenderMaxValue != MaxSpeed)
            {
                _lastRenderMaxValue = MaxSpeed;
                PreRender(canvas);
            }

            // The background must be drawn first, because every later element is layered over it.
            canvas.DrawBitmap(speedoRect, _speedoBackground, 0);

            float rotation;
            double val = (double)Value;
            // The needle is capped at MaxSpeed plus the whole part of val mod 5. For example,
            // MaxSpeed 320 and val 333.7 give min(323, 333.7) = 323, and 323 * 0.84 = 271.32
            // degrees past the base, rounded to one decimal.
            rotation = (float)(Math.Round((Math.Min((MaxSpeed + (int)(val % 5)), val) * _needleRatio) + _baseRotation, 1));

            if (ComponentParams.ShiftIndicatorStyle == AnalogSpeedoShiftIndicatorStyle.LED)
            {
                // With MaxRPM 7000, yellow lights above 6000 and red above 6500, so both show near
                // the limit.
                if (_rpm > (MaxRPM - 500))
                {
                    canvas.DrawBitmap(SKRect.Create(speedoRect.Left + _redPos.X, speedoRect.Top + _redPos.Y, _redLED.Width, _redLED.Height), _redLED);
                }

                if (_rpm > (MaxRPM - 1000))
                {
                    canvas.DrawBitmap(SKRect.Create(speedoRect.Left + _yellowPos.X, speedoRect.Top + _yellowPos.Y, _yellowLED.Width, _yellowLED.Height), _yellowLED);
                }
            }

            if (ComponentParams.GearStyle == AnalogSpeedoGearStyle.Gear)
            {
                SKRect grec = SKRect.Create(speedoRect.Left + _gearBaseRect.Left, speedoRect.Top + _gearBaseRect.Top, _gearBaseRect.Width, _gearBaseRect.Height);
                // The digit height is 70% of the scaled gear box height.
                canvas.DrawText(grec, _gear, DigitColor, TextEntity.Font_Digital, (int)(_gearBaseRect.Height * 0.7f), AlignmentMethods.Center);
            }

            if (ComponentParams.SpeedIndicatorStyle == AnalogSpeedIndicatorStyle.Speed)
            {
                SKRect rec = SKRect.Create(speedoRect.Left + _speedBaseRect.Left, speedoRect.Top + _speedBaseRect.Top, _speedBaseRect.Width, _speedBaseRect.Height);
                // The readout truncates the raw speed to a whole number, so a negative speed would
                // show here even though the needle clamps it to 0.
                canvas.DrawText(rec, ((int)_speed).ToString(), DigitColor, TextEntity.Font_Digital, (int)(_speedBaseRect.Height * 0.55f), AlignmentMethods.Center);
            }
            else if (ComponentParams.SpeedIndicatorStyle == AnalogSpeedIndicatorStyle.Gear)
            {
                SKRect grec = SKRect.Create(speedoRect.Left + _speedBaseRect.Left, speedoRect.Top + _speedBaseRect.Top, _speedBaseRect.Width, _speedBaseRect.Height);
                // The gear is drawn in the speed box area, but its font size is taken from the
                // gear box height.
                canvas.DrawText(grec, _gear, DigitColor, TextEntity.Font_Digital, (int)(_gearBaseRect.Height * 0.7f), AlignmentMethods.Center);
            }

            // draw needle
            canvas.DrawImage(speedoRect, "resource://TelemetryRendering.Resources.analogneedle.png", rotation);

            // foreground
            canvas.DrawBitmap(speedoRect, _speedoForeground, 0);
        }

        #region IDisposable Support

        /// <summary>
        /// Release runs only once. The disposedValue flag turns any later call into a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _speedoForeground?.Dispose();
                    _speedoBackground?.Dispose();
                    _yellowLED?.Dispose();
                    _redLED?.Dispose();
                    _textPainter?.Dispose();
                }

                disposedValue = true;
            }
        }
        /// <summary>
        /// Becomes true after the first Dispose(bool) call.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Releases the cached bitmaps and paint, and tells the GC to skip finalization for this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
