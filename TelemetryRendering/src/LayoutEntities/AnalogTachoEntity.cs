/*
 * Draws an analog rev counter for a telemetry layout. Update stores the engine speed, the redline,
 * and the gear and speed strings, and works out which shift LEDs are on; Render draws the dial.
 * PreRender composes the static parts on a 1024 by 1024 square buffer and scales them into a
 * cached background bitmap: backdrop, ring, face, digit boxes, baked LED sprites, tick marks and
 * labels. It runs again whenever MaxRPM differs from the value used last time. RenderNotches runs
 * inside that step and also computes the angle constants Render uses for the needle, so the needle
 * math holds only after a pre-render. Each frame stacks the background, LED overlays, digital gear
 * and speed text, the rotated needle and the foreground.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using TelemetryRendering.Components.RPMIndicator;
using SkiaSharp;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.LayoutEntities
{
    /// <summary>
    /// Owns the cached bitmaps and the text painter it creates; call Dispose to release them.
    /// </summary>
    public class AnalogTachoEntity : ILayoutEntity, IDisposable
    {       

        /// <summary>
        /// Redline in RPM; starts at 7000 and changes only through MaxRPM, which ignores values
        /// below 2000.
        /// </summary>
        private decimal _maxValue = 7000;
        private decimal _value;
        private string _gear;
        private string _speed;
        
        /// <summary>
        /// The MaxRPM used by the last pre-render; starting at 0 guarantees a mismatch, and Render
        /// rebuilds the cached face whenever this differs from MaxRPM.
        /// </summary>
        private decimal _lastRenderMaxValue = 0;
       
        /// <summary>
        /// Both take the Width by Height size at pre-render time and are disposed and replaced on
        /// each rebuild.
        /// </summary>
        private SKBitmap _tachoBackground;
        private SKBitmap _tachoForeground;
        /// <summary>
        /// Overlay sprites for the shift LEDs, scaled from 160-pixel squares; created only when
        /// either is null and then kept across later pre-renders.
        /// </summary>
        private SKBitmap _yellowLED;
        /// <summary>
        /// Top-left of the yellow LED, first in 1024-pixel build space and, once the face is built,
        /// in output pixels relative to the tacho's top-left.
        /// </summary>
        private SKPoint _yellowPos;
        private SKBitmap _redLED;
        private SKPoint _redPos;

        /// <summary>
        /// Digit box areas in output pixels relative to the tacho's origin; Render adds the draw
        /// position to them.
        /// </summary>
        private SKRect _gearBaseRect;
        private SKRect _speedBaseRect;

        SKPaint _textPainter;

        private bool disposedValue;
        private SKPoint[] _rpmOffset = new SKPoint[0];

        /// <summary>
        /// Releases the bitmaps and painter only when called from Dispose; disposedValue makes any
        /// later call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _tachoForeground?.Dispose();
                    _tachoBackground?.Dispose();
                    _yellowLED?.Dispose();
                    _redLED?.Dispose();
                    _textPainter?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public float X { get; set; }
        public float Y { get; set; }
        /// <summary>
        /// Output size in pixels; the cached bitmaps take this size at pre-render, and the scale
        /// factors are Width/1024 and Height/1024.
        /// </summary>
        public float Width { get; set; } = 64;
        public float Height { get; set; } = 16;
        public string FontName { get; set; } = TextEntity.Font_Default;
        public float FontSize { get; private set; } = 16;
        public bool IsBold { get; set; } = true;
        public bool IsItalic { get; set; } = false;

        public AlignmentMethods Alignment { get; private set; }

        public SKColor TextColor { get; set; } = SKColors.Black;
        public SKColor BarColor { get; set; } = SKColors.Orange;
        public SKColor DigitColor { get; set; } = new SKColor(245, 46, 41);

        public AnalogTachoParams ComponentParams { get; set; }
        /// <summary>
        /// Needle constants filled in by RenderNotches: _baseRange is the RPM covered by the
        /// compressed first segment (1000, or 2000 when the scale is halved), _baseRotation and
        /// _baseRotation1k are the needle angles at 0 and at that range, and _needleRatio is
        /// degrees per RPM beyond it.
        /// </summary>
        private double _needleRatio;
        private double _baseRange;
        private double _baseRotation;
        private double _baseRotation1k;
        /// <summary>
        /// Shift LED states set by Update; both stay false unless the LED shift indicator style is
        /// selected.
        /// </summary>
        public bool IlluminateRedLED { get; private set; }
        public bool IlluminateYellowLED { get; private set; }

        public AnalogTachoEntity(float x, float y, float width, float height, float fontSize, AlignmentMethods alignTo, AnalogTachoParams componentParams)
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
        /// Values below 2000 are ignored and the previous redline stays, so RenderNotches always
        /// draws at least 12 ticks (2000 gives 2*8-4).
        /// </summary>
        public decimal MaxRPM { get
            {
                return _maxValue;
            }
            set {
                if (value >= 2000)
                    _maxValue = value;
            }
        }

        /// <summary>
        /// Negative RPM is clamped to 0, so the needle angle never goes below _baseRotation.
        /// </summary>
        public decimal Value { get {
                return _value; } 
            set {
                if (value < 0)
                    _value = 0;
                else
                    _value = value;
            } }



        /// <summary>
        /// MaxRPM is set before the LED tests, so they use the new redline; a maxRPM under 2000
        /// leaves the old one in place. With MaxRPM 7000 the yellow LED comes on above 6000 RPM and
        /// the red above 6500, so red is only on while yellow is too.
        /// </summary>
        public void Update(decimal rpm, decimal maxRPM, string gear, string speed)
        {
            Value = rpm;
            MaxRPM = maxRPM;
            _gear = gear;
            _speed = speed;

            if (ComponentParams.ShiftIndicatorStyle == AnalogTachoShiftIndicatorStyle.LED)
            {
                IlluminateRedLED = Value > (MaxRPM - 500);
                IlluminateYellowLED = Value > (MaxRPM - 1000);
            }
            else
            {
                IlluminateRedLED = false;
                IlluminateYellowLED = false;
            }
        }

        /// <summary>
        /// Draws the tick ring, labels and shift band around the centre of the 1024-pixel build
        /// canvas, and stores the needle constants Render relies on. The first 1000 RPM (label 0 to
        /// 1) gets 4 ticks and each further thousand gets 8, one tick per 125 RPM.
        /// </summary>
        private void RenderNotches(SKCanvas canvas, RenderLayoutSkiaCanvasRendererBase baseCanvas)
        {
            // Holds RPM, not thousands. The band limits are taken before any rounding: 7000 gives
            // yellow from 6100 and red from 6500.
            int maxrpmInThousands = (int)MaxRPM;
            int yellowRange = 500;
            int yellowStartPos = maxrpmInThousands - (yellowRange + 400);
            int redStartPos = maxrpmInThousands - yellowRange;
            int mutiplier = 1;

            // A redline that is not a whole thousand is rounded up so the scale ends on a labelled
            // tick; 6500 becomes 7000, while the band limits stay at 5600 and 6000.
            if (maxrpmInThousands % 1000 != 0)
                maxrpmInThousands = ((maxrpmInThousands / 1000 + 1) * 1000);

            // Above 12000 the scale is halved so each label counts two thousand: 15000 gives a
            // 7500 scale, labels 0, 2, 4 and band limits 7050 and 7250, which the band test
            // multiplies back up.
            if (maxrpmInThousands > 12000)
            {
                mutiplier = 2;
                maxrpmInThousands /= mutiplier;
                yellowStartPos /= mutiplier;
                redStartPos /= mutiplier;
            }


            // baseRes is the centre of the 1024 buffer; ticks run radially from 378 to 409 pixels
            // out.
            int baseRes = 512;
            int length1 = (int)(baseRes * 0.74m);
            int length2 = (int)(baseRes * 0.80m);
            double startOffset = (ComponentParams.StartAngle + 90) % 360; // In degrees - 0 = left, 90 top, 180 right, 270 bottom (flows clockwise) - with Y reversed
            double sweepLen = ComponentParams.SweepLength; // In degrees - sweeps clockwise from offset.
            // Tick count is 4 for the first thousand plus 8 per further thousand, so 7000 gives
            // 7*8-4 = 52.
            int numCalips = (int)((maxrpmInThousands * 0.001m) * 8 - 4);
            // Spacing in degrees, truncated to two decimals: a 270 degree sweep over 52 ticks
            // gives 5.19, so the last tick lands at 269.88. The needle constants below use this
            // same truncated value, which keeps the needle on the ticks.
            double perItem = (int)((sweepLen / numCalips) * 100.0) * 0.01;

            // With 5.19 degrees per tick the needle reaches StartAngle+20.76 at 1000 RPM and then
            // turns 0.04152 degrees per RPM.
            _baseRange = (1000 * mutiplier);
            _baseRotation = ComponentParams.StartAngle;
            _baseRotation1k = _baseRotation + (4 * perItem);
            _needleRatio = (perItem * 8 * 0.001) / mutiplier;

            double deg2Rad = 0.0174532925199432957;

            using (var pnt = new SKPaint())
            {
                for (int i = 0; i <= numCalips; i++)
                {

                    // Angle of tick i in radians, in screen coordinates where Y grows downward.
                    double inc = ((i * perItem) + startOffset) * deg2Rad;
                    float cosv = (float)(Math.Cos(inc));
                    float sinv = (float)(Math.Sin(inc));
                    float cosv2 = (float)(Math.Cos(inc));
                    float sinv2 = (float)(Math.Sin(inc));

                    pnt.Style = SKPaintStyle.Stroke;

                    // Every fourth tick, one per 500 RPM, is drawn thicker.
                    if (i % 4 == 0)
                        pnt.StrokeWidth = 8;
                    else
                        pnt.StrokeWidth = 4;

                    pnt.Color = new SKColor(204, 204, 204);
                    pnt.StrokeCap = SKStrokeCap.Round;
                    pnt.IsAntialias = true;

                    canvas.DrawLine(baseRes + (cosv * length1), baseRes + (sinv * length1), baseRes + (cosv2 * length2), baseRes + (sinv2 * length2), pnt);

                    int textRadius1 = (int)(baseRes * 0.85m);
                    int textRadius2 = (int)(baseRes * 0.89m);
                    // listVal is the label number and only matters on label ticks. val is the RPM
                    // this tick stands for, (i+4)*125 times the multiplier: i=4 is 1000, and i=0
                    // reads 500 though it is labelled 0.
                    int listVal = (int)(((i + 4) / 8m)) * mutiplier;
                    int val = (int)(((i + 4) / 8m) * mutiplier * 1000);

                    // Labels go on tick 0 and then on every eighth tick from tick 4, marking 0, 1,
                    // 2 and so on in thousands.
                    if (i == 0 || (i - 4) % 8 == 0)
                    {
                        // Thicker outside line
                        pnt.StrokeWidth = 8;
                        pnt.Color = new SKColor(25, 25, 25, 200);
                        canvas.DrawLine(baseRes + (cosv * (textRadius1 + 8)), baseRes + (sinv * (textRadius1 + 8)),
                                        baseRes + (cosv2 * (textRadius2 + 8)), baseRes + (sinv2 * (textRadius2 + 8)), pnt);
                        // The label sits 64 pixels inside the ticks, centred in a square twice the
                        // text size; the 0 label uses a smaller 50-pixel font.
                        var rad = length1 - 64;
                        var textSize = 80;

                        if (listVal == 0)
                        {
                            textSize = 50;
                            rad = length1 - 64;
                        }

                        using (var smallPaint = baseCanvas.GetStringPainter(listVal.ToString(), TextEntity.Font_Default, textSize, new SKColor(25, 25, 25), true))
                        {

                            SKRect bounds = new SKRect(baseRes + ((cosv * rad) - textSize), baseRes + ((sinv * rad) - textSize),
                                baseRes + ((cosv * rad) + textSize), baseRes + ((sinv * rad) + textSize));

                            baseCanvas.DrawSimpleText(canvas, bounds, listVal.ToString(), AlignmentMethods.Center, smallPaint, 0, false);
                        }
                    }
                    else if (i > 0 && i % 4 == 0)
                    {
                        // Think circle warning denotes a thousand
                        // draw a circle
                        pnt.Style = SKPaintStyle.Fill;
                        // The remaining multiples of 4 (ticks 8, 16 and so on) mark half-thousands
                        // such as 1500 and 2500 with a dot outside the ring.
                        pnt.Color = new SKColor(25, 25, 25, 200);
                        canvas.DrawCircle(baseRes + (cosv * (textRadius1 + 12)), baseRes + (sinv * (textRadius1 + 12)), 8, pnt);
                    }


                    //// Render the yellow band
                    
                    if (val >= (yellowStartPos * mutiplier) && val < (maxrpmInThousands * mutiplier))
                    {
                        // Band segments sit half a tick further on, between ticks. With a 7000
                        // redline they cover 6125 to 6875 RPM, orange below 6500 and red from
                        // there up.
                        inc = ((i * perItem + (perItem * 0.5)) + startOffset) * deg2Rad;
                        cosv = (float)(Math.Cos(inc));
                        sinv = (float)(Math.Sin(inc));
                        cosv2 = (float)(Math.Cos(inc));
                        sinv2 = (float)(Math.Sin(inc));


                        if (val >= (redStartPos * mutiplier))
                            pnt.Color = new SKColor(255, 25, 25);
                        else
                            pnt.Color = new SKColor(255, 132, 25);

                        pnt.StrokeWidth = 4;
                        canvas.DrawLine(baseRes + (cosv * length1), baseRes + (sinv * length1), baseRes + (cosv2 * length2), baseRes + (sinv2 * length2), pnt);
                    
                    }



                }
            }

        }

        /// <summary>
        /// Draws the round face onto the build canvas, picking the image with a speed box when a
        /// speedo style is set. It then adds the gear box, speed box, baked LED sprites and ticks,
        /// and finally converts the box and LED positions to output pixels with the given scales.
        /// </summary>
        private void PreRender_FullFace(SKCanvas buildCanvas, RenderLayoutSkiaCanvasRendererBase canvas, decimal xScale, decimal yScale)
        {
            SKRect renderBounds = SKRect.Create(0, 0, 1024, 1024);
            SKPoint gearBasePos = new SKPoint(384, 212);
            SKPoint speedBasePos = new SKPoint(548, 616);
            // The red LED sits 92 pixels right of the yellow one, at the same height.
            _yellowPos = new SKPoint(560, 488);
            _redPos = new SKPoint(_yellowPos.X + 92, _yellowPos.Y);

            string resourceName = "resource://TelemetryRendering.Resources.analogfacefull.png";
            if (ComponentParams.SpeedoStyle != AnalogTachoSpeedoStyle.None)
                resourceName = "resource://TelemetryRendering.Resources.analogface.png";

            SKSize gearSizeBase, speedSizeBase;

            using (var radialFace = SkiaSharpBase.CreateSKBitmapFromResource(resourceName))
            using (var leds = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.leds.png"))
            using (var gearbox = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.digitalgearbox.png"))
            using (var speedobox = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.digitalspeedobox.png"))
            {
                gearSizeBase = new SKSize(gearbox.Width, gearbox.Height);
                speedSizeBase = new SKSize(speedobox.Width, speedobox.Height);

                // Drawn through the renderer helper with the face tint from the component params.
                canvas.DrawBitmap(buildCanvas, renderBounds, radialFace, 0, ComponentParams?.FaceTintColor);

                if (ComponentParams.GearStyle == AnalogTachoGearStyle.Gear)
                    buildCanvas.DrawBitmap(gearbox, gearBasePos.X, gearBasePos.Y);
                if (ComponentParams.SpeedoStyle != AnalogTachoSpeedoStyle.None)
                    buildCanvas.DrawBitmap(speedobox, speedBasePos.X, speedBasePos.Y);

                if (ComponentParams.ShiftIndicatorStyle == AnalogTachoShiftIndicatorStyle.LED)
                {
                    // Sprites from the second 160-pixel row of leds.png are baked into the face
                    // here; Render overlays the top-row sprites at the same spots when the LEDs
                    // are on.
                    buildCanvas.DrawBitmap(leds, new SKRect(320, 160, 480, 320), SKRect.Create(_yellowPos.X, _yellowPos.Y, 160, 160));
                    buildCanvas.DrawBitmap(leds, new SKRect(480, 160, 640, 320), SKRect.Create(_redPos.X, _redPos.Y, 160, 160));
                }

                RenderNotches(buildCanvas, canvas);
            }


            // Scaling truncates to whole pixels: at a 512-pixel width the yellow LED moves to x
            // 280.
            _yellowPos = new SKPoint((int)((decimal)_yellowPos.X * xScale), (int)((decimal)_redPos.Y * yScale));
            _redPos = new SKPoint((int)((decimal)_redPos.X * xScale), (int)((decimal)_redPos.Y * yScale));

            // Gear box rectangle, scaled from the sprite's own size; at a 0.5 scale its left edge
            // is 192.
            _gearBaseRect = SKRect.Create(
                                (int)((decimal)gearBasePos.X * xScale),
                                (int)((decimal)gearBasePos.Y * yScale),
                                (int)((decimal)gearSizeBase.Width * xScale),
                                (int)((decimal)gearSizeBase.Height * yScale));

            _speedBaseRect = SKRect.Create(
                                (int)((decimal)speedBasePos.X * xScale),
                                (int)((decimal)speedBasePos.Y * yScale),
                                (int)((decimal)speedSizeBase.Width * xScale),
                                (int)((decimal)speedSizeBase.Height * yScale));
        }


        /// <summary>
        /// Same sequence as the full face, but with the half-cut face, no speed box drawn, and a
        /// fixed 230 by 200 speed area at (560, 640).
        /// </summary>
        private void PreRender_HalfCut(SKCanvas buildCanvas, RenderLayoutSkiaCanvasRendererBase canvas, decimal xScale, decimal yScale)
        {
            SKRect renderBounds = SKRect.Create(0, 0, 1024, 1024);
            SKPoint gearBasePos = new SKPoint(384, 212);
            SKPoint speedBasePos = new SKPoint(560, 640);
            _yellowPos = new SKPoint(560, 488);
            _redPos = new SKPoint(_yellowPos.X + 92, _yellowPos.Y);

            SKSize gearSizeBase, speedSizeBase;

            using (var radialFace = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.analogfacehalfcut.png"))
            using (var leds = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.leds.png"))
            using (var gearbox = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.digitalgearbox.png"))
            {
                gearSizeBase = new SKSize(gearbox.Width, gearbox.Height);
                speedSizeBase = new SKSize(230, 200);

                canvas.DrawBitmap(buildCanvas, renderBounds, radialFace, 0, ComponentParams?.FaceTintColor);

                if (ComponentParams.GearStyle == AnalogTachoGearStyle.Gear)
                    buildCanvas.DrawBitmap(gearbox, gearBasePos.X, gearBasePos.Y);

                if (ComponentParams.ShiftIndicatorStyle == AnalogTachoShiftIndicatorStyle.LED)
                {
                    buildCanvas.DrawBitmap(leds, new SKRect(320, 160, 480, 320), SKRect.Create(_yellowPos.X, _yellowPos.Y, 160, 160));
                    buildCanvas.DrawBitmap(leds, new SKRect(480, 160, 640, 320), SKRect.Create(_redPos.X, _redPos.Y, 160, 160));
                }

                RenderNotches(buildCanvas, canvas);
            }
           
            _yellowPos = new SKPoint((int)((decimal)_yellowPos.X * xScale), (int)((decimal)_redPos.Y * yScale));
            _redPos = new SKPoint((int)((decimal)_redPos.X * xScale), (int)((decimal)_redPos.Y * yScale));

            _gearBaseRect = SKRect.Create(
                                (int)((decimal)gearBasePos.X * xScale),
                                (int)((decimal)gearBasePos.Y * yScale),
                                (int)((decimal)gearSizeBase.Width * xScale),
                                (int)((decimal)gearSizeBase.Height * yScale));

            _speedBaseRect = SKRect.Create(
                                (int)((decimal)speedBasePos.X * xScale),
                                (int)((decimal)speedBasePos.Y * yScale),
                                (int)((decimal)speedSizeBase.Width * xScale),
                                (int)((decimal)speedSizeBase.Height * yScale));
        }

        /// <summary>
        /// Rebuilds the cached bitmaps at the current Width and Height. Everything is composed at
        /// 1024 pixels and scaled once, so the drawing code can use fixed coordinates.
        /// </summary>
        private void PreRender(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            SKRect bounds = SKRect.Create(0, 0, (int)Width, (int)Height);

            // Old bitmaps are disposed before replacement, because this runs on every redline
            // change.
            _tachoBackground?.Dispose();
            _tachoForeground?.Dispose();

            _tachoBackground = new SKBitmap((int)bounds.Width, (int)bounds.Height, false);
            _tachoForeground = new SKBitmap((int)bounds.Width, (int)bounds.Height, false);

            // Scales
            var xScale = (decimal)_tachoBackground.Width / 1024;
            // A 300-pixel-tall tacho gives a yScale of 0.29296875.
            var yScale = (decimal)_tachoBackground.Height / 1024;

            // Create a square master buffer complete transparent and render at a base resolution of 1024
            using (var buildBuffer = new SKBitmap(1024, 1024, false))
            {
                using (var buildCanvas = new SKCanvas(buildBuffer))
                {
                    using (var backdrop = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.analogbackground.png"))
                    using (var redline = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.analog_ring_1.png"))
                    {
                        // Draw order sets the layering: backdrop, ring, then face, digit boxes,
                        // LEDs and ticks, then the unit label on top.
                        buildCanvas.DrawBitmap(backdrop, 0, 0);
                        buildCanvas.DrawBitmap(redline, 0, 0);

                        if (ComponentParams.TachoStyle == AnalogTachoStyle.HalfCut)
                            PreRender_HalfCut(buildCanvas, canvas, xScale, yScale);
                        else
                            PreRender_FullFace(buildCanvas, canvas, xScale, yScale);

                    }

                    if (ComponentParams.ShowUOM)
                    {
                        using (var smallPaint = canvas.GetStringPainter(Strings.RPMX1000, TextEntity.Font_DefaultNarrow, 32, SKColors.Gray, false))
                        {
                            // Unit label at a fixed spot in build space.
                            buildCanvas.DrawText(Strings.RPMX1000, 320, 640, smallPaint);
                        }
                    }
                }

                // Scale down to background
                using (var resizeBuildCanvas = new SKCanvas(_tachoBackground))
                {
                    using (var paint = new SKPaint())
                    {
                        // High filter quality smooths the downscale from 1024 to the output size.
                        paint.FilterQuality = SKFilterQuality.High;

                        resizeBuildCanvas.DrawBitmap(buildBuffer,
                                            SKRect.Create(0, 0, _tachoBackground.Width, _tachoBackground.Height),
                                            paint);
                    }
                }
            }

            using (var foreground = new SKBitmap(1024, 1024, false))
            {
                using (var buildCanvas = new SKCanvas(foreground))
                {
                   
                }

                // Scale down to foreground
                using (var resizeBuildCanvas = new SKCanvas(_tachoForeground))
                {
                    using (var paint = new SKPaint())
                    {
                        paint.FilterQuality = SKFilterQuality.High;

                        resizeBuildCanvas.DrawBitmap(foreground,
                                            SKRect.Create(0, 0, _tachoBackground.Width, _tachoBackground.Height),
                                            paint);
                    }
                }
            }

            // The LED overlays are made once, so later pre-renders keep the size from the first
            // one.
            if (_redLED == null || _yellowLED == null)
            {
                int ledW = (int)(160 * xScale);
                int ledH = (int)(160 * yScale);
                _redLED = new SKBitmap(ledW, ledH, false);
                _yellowLED = new SKBitmap(ledW, ledH, false);

                using (var redLedCanvas = new SKCanvas(_redLED))
                {
                    using (var yellowLedCanvas = new SKCanvas(_yellowLED))
                    {
                        using (var ledStrip = SkiaSharpBase.CreateSKBitmapFromResource("resource://TelemetryRendering.Resources.leds.png"))
                        {
                            // Top row of leds.png: x 320 for yellow and 480 for red, each 160
                            // pixels square, stretched to ledW by ledH.
                            yellowLedCanvas.DrawBitmap(ledStrip, SKRect.Create(320, 0, 160, 160), SKRect.Create(0, 0, ledW, ledH));
                            redLedCanvas.DrawBitmap(ledStrip, SKRect.Create(480, 0, 160, 160), SKRect.Create(0, 0, ledW, ledH));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Draws at X,Y shifted by the offsets. If the cache is missing or MaxRPM has changed it is
        /// rebuilt first, which also refreshes the needle constants used below.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            // Created on the first call with the font settings of that moment; later changes to
            // those properties don't reach it.
            if (_textPainter == null)
                _textPainter = canvas.GetStringPainter(string.Empty, FontName, FontSize, TextColor, IsBold, IsItalic);

            float renderOriginX = X + xOffset;
            float renderOriginY = Y + yOffset;

            // Origin and size are truncated to whole pixels, matching the integer size of the
            // cached bitmaps.
            var tachoBackgroundBox = SKRect.Create((int)renderOriginX, (int)renderOriginY, (int)Width, (int)Height);

            if (_tachoForeground == null || _tachoBackground == null || _lastRenderMaxValue != this.MaxRPM)
            {
                _lastRenderMaxValue = this.MaxRPM;
                PreRender(canvas);
            }

            canvas.DrawBitmap(tachoBackgroundBox, _tachoBackground, 0, null);

            float dialValue;
            // Needle angle, rounded to 0.1 degree: below _baseRange it scales linearly across the
            // compressed first segment, and above it adds _needleRatio per RPM. With a 270 degree
            // sweep and a 7000 redline, 500 RPM gives StartAngle+10.4 and 3000 RPM gives
            // StartAngle+103.8.
            double iValue = (double)Value;
            if (iValue >= _baseRange)
            {
                dialValue = (float)Math.Round(((iValue - _baseRange) * _needleRatio) + _baseRotation1k, 1);
            }
            else
            {
                dialValue = (float)Math.Round((iValue / _baseRange) * (_baseRotation1k - _baseRotation) + _baseRotation, 1);
            }



            // Hack - bitmaps as entities
            if (ComponentParams.ShiftIndicatorStyle == AnalogTachoShiftIndicatorStyle.LED)
            {
                // LED positions are already in output pixels relative to the tacho, so only the
                // draw origin is added.
                if (IlluminateRedLED)
                    canvas.DrawBitmap(SKRect.Create(tachoBackgroundBox.Left + _redPos.X, tachoBackgroundBox.Top + _redPos.Y, _redLED.Width, _redLED.Height), _redLED);
                if (IlluminateYellowLED)
                    canvas.DrawBitmap(SKRect.Create(tachoBackgroundBox.Left + _yellowPos.X, tachoBackgroundBox.Top + _yellowPos.Y, _yellowLED.Width, _yellowLED.Height), _yellowLED);
            }

            if (ComponentParams.GearStyle == AnalogTachoGearStyle.Gear)
            {
                var gearRect = SKRect.Create(tachoBackgroundBox.Left + _gearBaseRect.Left, tachoBackgroundBox.Top + _gearBaseRect.Top, _gearBaseRect.Width, _gearBaseRect.Height);

                // Gear digits are sized to 70% of the box height.
                canvas.DrawText(gearRect, _gear, DigitColor, TextEntity.Font_Digital, (int)(_gearBaseRect.Height * 0.7f), AlignmentMethods.Center, false, false, false, 0);
            }

            if (ComponentParams.SpeedoStyle == AnalogTachoSpeedoStyle.Speed)
            {
                var speedRect = SKRect.Create(tachoBackgroundBox.Left + _speedBaseRect.Left, tachoBackgroundBox.Top + _speedBaseRect.Top, _speedBaseRect.Width, _speedBaseRect.Height);
                canvas.DrawText(speedRect, _speed.ToString(), DigitColor, TextEntity.Font_Digital, (int)(_speedBaseRect.Height * 0.55f), AlignmentMethods.Center, false, false, false, 0);
            }
            else if (ComponentParams.SpeedoStyle == AnalogTachoSpeedoStyle.Gear)
            {
                var speedRect = SKRect.Create(tachoBackgroundBox.Left + _speedBaseRect.Left, tachoBackgroundBox.Top + _speedBaseRect.Top, _speedBaseRect.Width, _speedBaseRect.Height);
                // In gear mode the speed box shows the gear string but takes its font size from
                // the gear box height.
                canvas.DrawText(speedRect, _gear, DigitColor, TextEntity.Font_Digital, (int)(_gearBaseRect.Height * 0.7f), AlignmentMethods.Center, false, false, false, 0);
            }

            // Rotate dial from characteristic base rotation by num RPM
            canvas.DrawImage(tachoBackgroundBox, "resource://TelemetryRendering.Resources.analogneedle.png", dialValue);
            // The foreground is drawn last, over the needle.
            canvas.DrawBitmap(tachoBackgroundBox, _tachoForeground, 0, null);
        }
    }
}
