/*
 * Draws a steering readout in one of two layouts, chosen from the component parameters. The bar
 * layout has a background and a steering bar. The wheel layout has a background, a rotating wheel
 * image and an offset bar beneath it. The constructor builds the layout once and creates only the
 * entities of the chosen layout, so the fields of the other layout stay null and Update and Reset
 * check each one before use. Update copies the car's steering percentage into whichever entities
 * exist, and Render draws them at the component position unless the component is hidden.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using TelemetryEngine.Telemetry;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

using TelemetryRendering.Components.Background;

namespace TelemetryRendering.Components.SteeringIndicator
{
    public class SteeringIndicator : ComponentBase<SteeringIndicatorParams>, IComponent
    {
        BackgroundEntity _background = null;

        /// <summary>
        /// Wheel layout only: the wheel image, whose angle Update sets from the steering
        /// percentage, and the numeric offset bar drawn under it.
        /// </summary>
        ImageEntity _wheel_Image;
        SteeringOffsetBarEntity _wheel_SteeringOffset;

        /// <summary>
        /// Bar layout only; left null when the wheel layout is built.
        /// </summary>
        SteeringBarEntity   _bar_SteeringBar = null;


        protected override int DefaultWidth => 256;
        protected override int DefaultHeight => 256;

        /// <summary>
        /// Locked only when parameters exist and the type is not Bar; with null parameters the
        /// aspect is unlocked as well.
        /// </summary>
        protected override bool LockAspect => ComponentParams != null && ComponentParams.IndicatorType != SteeringIndicatorType.Bar;

        public string Editor_ComponentName => Strings.PageComponentTypes_SteeringIndicator;

        /// <summary>
        /// The bar may shrink to 32x32, while the wheel and the null or unknown case keep a 64x64
        /// minimum.
        /// </summary>
        public override SKSize? Editor_MinSize
        {
            get
            {
                switch (ComponentParams?.IndicatorType)
                {
                    case SteeringIndicatorType.Wheel:
                        return new SKSize(64, 64);

                    case SteeringIndicatorType.Bar:
                        return new SKSize(32, 32);

                    default:
                        return new SKSize(64, 64);
                }
            }
        }

        /// <summary>
        /// A null maximum leaves the bar layout unbounded in the editor; the wheel and any other
        /// case are capped at 256x256.
        /// </summary>
        public override SKSize? Editor_MaxSize
        {
            get
            {
                switch (ComponentParams?.IndicatorType)
                {
                    case SteeringIndicatorType.Wheel:
                        return new SKSize(256, 256);

                    case SteeringIndicatorType.Bar:
                        return null;

                    default:
                        return new SKSize(256, 256);
                }
            }
        }

        public SteeringIndicator(PageComponent pageComponent) : base(pageComponent)
        {
            CreateComponentLayout();
        }

        /// <summary>
        /// Any indicator type other than Bar falls through to the wheel layout.
        /// </summary>
        protected override void CreateComponentLayout()
        {
            if (ComponentParams.IndicatorType == SteeringIndicatorType.Bar)
                CreateComponentLayout_SteeringBar();
            else
                CreateComponentLayout_SteeringWheel();
        }

        /// <summary>
        /// Lays the wheel out on a 112x128 design grid and scales every position by the ratio of
        /// the actual size to that grid. The upper part holds the wheel image and the bottom
        /// 28-unit strip holds the offset bar.
        /// </summary>
        private void CreateComponentLayout_SteeringWheel()
        {
            _background = new BackgroundEntity(0, 0, Width, Height, Scale, ComponentParams.BackgroundColor, ComponentParams.BorderColor, ComponentParams.BorderWidth, ShapeType.Rectangle, 0, 0);

            const int wheelDrawWidth = 112;
            const int wheelDrawHeight = 128;
            const int wheelImageSize = 28;

            const int wheelImageCenterX = wheelDrawWidth / 2;
            // With these constants the wheel centre sits at (56, 50), the middle of the 112x100
            // area above the strip.
            const int wheelImageCenterY = (wheelDrawHeight - wheelImageSize) / 2;

            // Evaluates to 100: the smaller of 112 and 128 - 28 is 100, which is below the 104
            // cap.
            int wheelImageMaxSize = (int)Math.Min((float)Math.Min(wheelDrawWidth, wheelDrawHeight - wheelImageSize), 104f);

            const int wheelSteeringEntityWidth = wheelDrawWidth - 2;
            const float wheelSteeringEntityHeight = 24;

            const int wheelSteeringEntityCenterX = wheelDrawWidth / 2;
            // The strip centre is at 128 - 14 - 1 = 113, one unit above the strip's middle; the
            // width of 110 leaves one unit free on each side.
            const int wheelSteeringEntityCenterY = wheelDrawHeight - wheelImageSize / 2 - 1;

            float sx = Width / wheelDrawWidth;
            float sy = Height / wheelDrawHeight;

            // Takes the smaller of the two scales so the image stays square and fits both
            // directions; each position is the scaled centre minus half the scaled size.
            int iWheelImageSize = (int)Math.Min(wheelImageMaxSize * sx, wheelImageMaxSize * sy);
            int iWheelImageX = (int)(wheelImageCenterX * sx - (iWheelImageSize / 2));
            int iWheelImageY = (int)(wheelImageCenterY * sy - (iWheelImageSize / 2));

            int iSteeringEntityWidth = (int)(wheelSteeringEntityWidth * sx);
            // The bar height scales from the 28-unit strip, while the font size scales from the
            // separate 24-unit value, both by the vertical ratio.
            int iSteeringEntityHeight = (int)(wheelImageSize * sy);
            int iSteeringFontSize = (int)(wheelSteeringEntityHeight * sy);

            int iSteeringEntityX = (int)(wheelSteeringEntityCenterX * sx - (iSteeringEntityWidth / 2));
            int iSteeringEntityY = (int)(wheelSteeringEntityCenterY * sy - (iSteeringEntityHeight / 2));

            _wheel_Image = new ImageEntity(iWheelImageX, iWheelImageY, iWheelImageSize, iWheelImageSize, "resource://TelemetryRendering.Resources.steeringwheel.png");
            _wheel_SteeringOffset = new SteeringOffsetBarEntity(iSteeringEntityX, iSteeringEntityY, iSteeringEntityWidth, iSteeringEntityHeight, iSteeringFontSize, 
                                                                AlignmentMethods.Center, -100, 100);
            // Starts at zero within its -100 to 100 range until the first telemetry arrives.
            _wheel_SteeringOffset.Value = 0;

            // List order is draw order: background first, then the offset bar, with the wheel
            // image on top.
            Elements = new List<ILayoutEntity>()
            {
                _background, _wheel_SteeringOffset, _wheel_Image
            };
        }

        /// <summary>
        /// Both entities span the whole component; the bar is drawn over the background with a -100
        /// to 100 range and starts at zero.
        /// </summary>
        private void CreateComponentLayout_SteeringBar()
        {
            _background = new BackgroundEntity(0, 0, Width, Height, Scale, ComponentParams.BackgroundColor, ComponentParams.BorderColor, ComponentParams.BorderWidth, ShapeType.Rectangle, 0, 0);

            _bar_SteeringBar = new SteeringBarEntity(0, 0, Width, Height, _fontAwesome, -100, 100);
            _bar_SteeringBar.Value = 0;

            Elements = new List<ILayoutEntity>()
            {
                _background, _bar_SteeringBar
            };
        }


        /// <summary>
        /// Sets the bar readouts back to zero; the wheel image angle is left as it is and only
        /// Update sets it back.
        /// </summary>
        public void Reset()
        {
            if (_wheel_SteeringOffset != null)
                _wheel_SteeringOffset.Value = 0;

            if (_bar_SteeringBar != null)
                _bar_SteeringBar.Value = 0;
        }

        /// <summary>
        /// SteeringPct is truncated to an int for the bars but passed unrounded as the wheel image
        /// angle, so 45.7 shows 45 on a bar and sets the angle to 45.7. Without telemetry or car
        /// data, every entity that exists returns to zero.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            if (telemetry?.Car != null)
            {
                if (_wheel_SteeringOffset != null)
                    _wheel_SteeringOffset.Value = (int)telemetry.Car.SteeringPct;

                if (_wheel_Image != null)
                    _wheel_Image.Angle = (float)telemetry.Car.SteeringPct;

                if (_bar_SteeringBar != null)
                    _bar_SteeringBar.Value = (int)telemetry.Car.SteeringPct;
            }
            else
            {
                if (_wheel_SteeringOffset != null)
                    _wheel_SteeringOffset.Value = 0;

                if (_wheel_Image != null)
                    _wheel_Image.Angle = 0;

                if (_bar_SteeringBar != null)
                    _bar_SteeringBar.Value = 0;
            }
        }

        /// <summary>
        /// Draws the element list at the component's own position; a hidden component draws
        /// nothing.
        /// </summary>
        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden) return;

            Render(canvas, X, Y);
        }
    }
}
