/*
 * Draws a single telemetry value as a filled bar over the whole component, with an optional
 * centred icon for the damage value types. CreateComponentLayout runs from the constructor. It
 * builds the bar from the configured value type's range and colours and decides whether the value
 * is inverted. Update then reads the current value and writes it to the bar as an integer, and
 * Reset zeroes it. The static methods state which value types the bar accepts, the range each one
 * gets and which ones get an icon.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components.ValueIndicator {
    public class ValueBar : ComponentBase<ValueBarParams>, IComponent {
        #region Fields
        
        private BackgroundEntity _background;
        private BarEntity _bar;
        private ImageEntity _image;
        
        private bool _bInvertValue;
        
        #endregion
        
        #region Overrides of ComponentBase
        
        public override SKSize? Editor_MinSize { get; } = new SKSize(32, 32);

        protected override int DefaultWidth { get => 64; }
        protected override int DefaultHeight { get => 256; }

        protected override bool LockAspect { get => false; }
        
        public string Editor_ComponentName { get => TelemetryRendering.Strings.PageComponentTypes_ValueBar; }
        public override SKSize? Editor_MaxSize { get; }

        public SKColorEx ActiveAlertBackgroundColor { get; private set; }
        public SKColorEx ActiveAlertTextColor { get; private set; }

        #endregion
        
        #region Constructor

        public ValueBar ( PageComponent pageComponent ) : base ( pageComponent ) {
            CreateComponentLayout ();
        }
        
        #endregion
        
        #region Overrides of ComponentLayoutBase

        protected override void CreateComponentLayout () {
            // The font scales with the smaller of the two scale factors against the 64x256
            // default. It is 48 at the default size and stays 48 at 128x256, because the height
            // factor is still 1.
            float xScale = Width / DefaultWidth;
            float yScale = Height / DefaultHeight;
            
            float fontSize = 48 * Math.Min ( xScale, yScale );

            int columns = 1, barMargin = 0;
            // With one column and no margin the bar fills the component exactly: barWidth equals
            // Width and barHeight equals Height, truncated to whole units.
            int barWidth = ( int )( ( Width - ( barMargin * ( columns + 1 ) ) ) / columns ), barHeight = ( int )( Height - barMargin );

            int barY = barMargin, barX = barMargin;
            // The bar's range comes from the value type, and only the types IsSupported accepts
            // get a non-zero range.
            var (minValue,maxValue) = MinAndMaxForValueType(ComponentParams.ValueType);
            // Unset colours fall back to a green bar, white text, a light grey border and a
            // transparent background, and the bar starts at zero.
            _bar = new BarEntity (
                barX, barY, barWidth, barHeight, 
                fontSize,
                ComponentParams.TextAlignment,
                minValue, 
                maxValue,
                ComponentParams.BorderWidth,
                ComponentParams.Alerts
            ) { 
                IsBold = true,
                BarColor = ComponentParams.BarColor ?? SKColors.Green,
                TextColor = ComponentParams.TextColor ?? SKColors.White,
                BorderColor = ComponentParams.BorderColor ?? SKColors.LightGray,
                BackgroundColor = ComponentParams.BackgroundColor ?? SKColors.Transparent,
                Value = 0
            };

            // The icon is a square of 90% of the shorter side, centred. At 64x256 it is 57 wide at
            // x 3, y 99.
            int imageSize = ( int )( Math.Min ( Width, Height ) * 0.9f );
            int imageX = ( int ) ( ( Width - imageSize ) / 2.0 );
            int imageY = ( int ) ( ( Height - imageSize ) / 2.0 );
            
            var imageResourceString = ImageResourceStringForValueType ( ComponentParams.ValueType );
            // Only the three damage types have an icon. For every other type no image entity is
            // created and the bar is the only element.
            if ( !string.IsNullOrEmpty ( imageResourceString ) ) {
                _image = new ImageEntity ( imageX, imageY, imageSize, imageSize,
                    imageResourceString );
            }

            // Inversion is used only when it is requested and the helper allows it for this value
            // type. The result is kept so Update does not re-check it.
            _bInvertValue = ComponentParams.InvertValue && TelemetryValueHelper.CanInvertValueType(ComponentParams.ValueType);
            
            Elements = new List<ILayoutEntity> { _bar };
            if ( _image != null )
                Elements.Add ( _image );
        }

        #endregion

        #region Implementation of IComponent

        public void Reset () {
            _bar.Value = 0;
        }
        
        public void Update ( Telemetry telemetry ) {
            // A missing value becomes 0 through GetValueOrDefault, and the int cast drops the
            // fraction, so 42.9 shows as 42.
            var value = TelemetryValueHelper.RawToDecimal(
                TelemetryValueHelper.GetRawValue_Current (telemetry, ComponentParams.ValueType, false));
                                          
            // An inverted bar shows RangeMaxValue minus the reading: a maximum of 100 and a
            // reading of 30 fill to 70, and a missing reading fills to the maximum.
            if (_bInvertValue)
                _bar.Value = _bar.RangeMaxValue - ( int ) value.GetValueOrDefault ();
            else
                _bar.Value = ( int ) value.GetValueOrDefault ();
        }

        /// <summary>
        /// Accepts exactly the 25 types that MinAndMaxForValueType gives a real range to and
        /// rejects every other type.
        /// </summary>
        public static bool IsSupported(TelemetryValueTypes valueType) => 
            valueType == TelemetryValueTypes.LapProgressPct ||
            valueType == TelemetryValueTypes.SteeringAnglePct ||
            valueType == TelemetryValueTypes.ThrottlePct ||
            valueType == TelemetryValueTypes.BrakePct ||
            valueType == TelemetryValueTypes.ClutchPct ||
            valueType == TelemetryValueTypes.WaterTemp ||
            valueType == TelemetryValueTypes.WaterPressure ||
            valueType == TelemetryValueTypes.OilTemp ||
            valueType == TelemetryValueTypes.OilPressure ||
            valueType == TelemetryValueTypes.FuelLevelPct || 
            valueType == TelemetryValueTypes.DamageAeroPct ||
            valueType == TelemetryValueTypes.DamageEnginePct ||
            valueType == TelemetryValueTypes.DamageTransmissionPct ||
            valueType == TelemetryValueTypes.FL_TyreWearPct ||
            valueType == TelemetryValueTypes.FL_BrakeWearPct ||
            valueType == TelemetryValueTypes.FL_SuspensionWearPct ||
            valueType == TelemetryValueTypes.FR_TyreWearPct ||
            valueType == TelemetryValueTypes.FR_BrakeWearPct ||
            valueType == TelemetryValueTypes.FR_SuspensionWearPct ||
            valueType == TelemetryValueTypes.RL_TyreWearPct ||
            valueType == TelemetryValueTypes.RL_BrakeWearPct ||
            valueType == TelemetryValueTypes.RL_SuspensionWearPct ||
            valueType == TelemetryValueTypes.RR_TyreWearPct ||
            valueType == TelemetryValueTypes.RR_BrakeWearPct ||
            valueType == TelemetryValueTypes.RR_SuspensionWearPct;

        /// <summary>
        /// Percentage types span 0 to 100, and the temperatures and pressures have fixed upper
        /// bounds. Any other type falls through to (0, 0).
        /// </summary>
        public static (int min, int max) MinAndMaxForValueType(TelemetryValueTypes valueType) {
            switch (valueType) {
                case TelemetryValueTypes.LapProgressPct:
                case TelemetryValueTypes.SteeringAnglePct:
                case TelemetryValueTypes.ThrottlePct:
                case TelemetryValueTypes.BrakePct:
                case TelemetryValueTypes.ClutchPct:
                case TelemetryValueTypes.FuelLevelPct:
                case TelemetryValueTypes.DamageAeroPct:
                case TelemetryValueTypes.DamageEnginePct:
                case TelemetryValueTypes.DamageTransmissionPct:
                case TelemetryValueTypes.FL_TyreWearPct:
                case TelemetryValueTypes.FL_BrakeWearPct:
                case TelemetryValueTypes.FL_SuspensionWearPct:
                case TelemetryValueTypes.FR_TyreWearPct:
                case TelemetryValueTypes.FR_BrakeWearPct:
                case TelemetryValueTypes.FR_SuspensionWearPct:
                case TelemetryValueTypes.RL_TyreWearPct:
                case TelemetryValueTypes.RL_BrakeWearPct:
                case TelemetryValueTypes.RL_SuspensionWearPct:
                case TelemetryValueTypes.RR_TyreWearPct:
                case TelemetryValueTypes.RR_BrakeWearPct:
                case TelemetryValueTypes.RR_SuspensionWearPct:
                    return (0, 100);
                case TelemetryValueTypes.WaterTemp:
                    return (0, 150);
                case TelemetryValueTypes.WaterPressure:
                    return (0, 300);
                case TelemetryValueTypes.OilTemp:
                    return (0, 300);
                case TelemetryValueTypes.OilPressure:
                    return (0, 400);
                default:
                    return (0, 0);
            }
        }

        /// <summary>
        /// Returns an embedded resource path for the three damage types and null for the rest,
        /// which CreateComponentLayout treats as no icon.
        /// </summary>
        public static string ImageResourceStringForValueType(TelemetryValueTypes valueType) {
            switch (valueType) {
                case TelemetryValueTypes.DamageAeroPct:
                    return "resource://TelemetryRendering.Resources.aero_icon.png";
                case TelemetryValueTypes.DamageEnginePct:
                    return "resource://TelemetryRendering.Resources.engine_icon.png";
                case TelemetryValueTypes.DamageTransmissionPct:
                    return "resource://TelemetryRendering.Resources.transmission_icon.png";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Draws nothing while hidden; otherwise the Elements are drawn at the component's own
        /// position.
        /// </summary>
        public void Render ( RenderLayoutSkiaCanvasRendererBase canvas) {
            if (IsHidden)
                return;
            
            Render ( canvas, X, Y);
        }

        #endregion
    }
}
