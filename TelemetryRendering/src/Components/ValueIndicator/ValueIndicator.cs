/*
 * Shows one telemetry value as large centred text over a background shape and a gauge ring image,
 * with an optional circular fill that follows a percentage value. CreateComponentLayout runs from
 * the constructor. It fills in missing parameters, builds the background and ring as Elements and
 * creates a separate Text component for the value. Update lets that Text read the telemetry first,
 * then copies its alert colours and raw percentage onto the background and shrinks the font when
 * the text is long. Render draws the Elements and then the Text, and Reset restores the Text and
 * its starting font size.
 */
using System.Collections.Generic;
using SkiaSharp;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces;
using TelemetryRendering.Components.Background;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components.ValueIndicator {
    public class ValueIndicator : ComponentBase<ValueIndicatorParams>, IComponent {
        #region Fields

        private BackgroundEntity _background;
        private ImageEntity _ring;
        private Text _text;
        
        private int _baseFontSize;
        private bool _bUsePercentIndicator;
        private bool _bInvertValue;

        #endregion
        
        #region Overrides of ComponentLayoutBase

        public override SKSize? Editor_MinSize { get; } = new SKSize ( 106, 106 );
        public override SKSize? Editor_MaxSize { get; } = new SKSize(424, 424);

        protected override int DefaultWidth { get => 128; }
        protected override int DefaultHeight { get => 128; }

        protected override bool LockAspect { get => true; }
        
        public string Editor_ComponentName { get => TelemetryRendering.Strings.PageComponentTypes_ValueIndicator; }
        
        #endregion
        
        #region Constructor

        public ValueIndicator ( PageComponent pageComponent ) : base ( pageComponent ) {
            CreateComponentLayout ();
        }
        
        #endregion

        protected override void CreateComponentLayout () {
            // Missing parameters and a missing alert list are replaced with empty defaults, so the
            // reads below and the Text built from them never see null.
            if ( ComponentParams == null )
                ComponentParams = new ValueIndicatorParams ();
            
            if ( ComponentParams.Alerts == null )
                ComponentParams.Alerts = new List<TextValueAlertParams> ();
            
            var ringType = ComponentParams.RingType;
            var bkgColor = ComponentParams.BackgroundColor ?? SKColors.Transparent;

            // Inversion needs both the setting and a value type that the helper can invert.
            _bInvertValue = ComponentParams.InvertValue && TelemetryValueHelper.CanInvertValueType(ComponentParams.ValueType);
            
            // The percentage fill is on only when its colour is set and not fully transparent and
            // the value type is a percentage. This flag then drives the line width, the overlay
            // inset, the font size and raw-value tracking.
            _bUsePercentIndicator = ComponentParams.PercentIndicatorColor != null &&
                                    ComponentParams.PercentIndicatorColor.Alpha > 0 &&
                                    TelemetryValueHelper.IsPercentageValueType(ComponentParams.ValueType);
            
            // With no ring and a visible background colour, the background covers the whole
            // component and takes its border from the value colour, Height/64 wide (2 at 128
            // high). Otherwise it is a 95% inset square: at 128 wide that is 121 wide with a
            // margin of 3.
            if ( ringType == ValueIndicatorRingType.None && bkgColor.Alpha > 0 ) {
                _background = new BackgroundEntity ( 0, 0, Width, Height, 1,
                    bkgColor, ComponentParams.ValueColor, ( int ) ( Height / 64 ), ShapeType.Rectangle, 0 );
            } else {
                int inset = ( int ) ( Width * 0.95 );
                int margin = ( ( int ) Width - inset ) / 2;
                _background = new BackgroundEntity ( margin, margin, inset, inset, 
                    bkgColor );
            }
            
            // The shape is set to a circle after either branch, which replaces the rectangle given
            // to the first constructor.
            _background.Shape = ShapeType.Circle;
            if ( _bUsePercentIndicator ) {
                // The fill path is three border widths thick, 6 at 128 high. With a ring it is
                // drawn about 11% of the height in from the edge, which is 14 at 128 high.
                _background.ShapePathLineWidth = ( int ) ( Height / 64 ) * 3;
                _background.ShapePathOverlayInset = ringType > ValueIndicatorRingType.None ? 
                    ( int ) ( Height * 0.11 ) : 0;
            }

            // The ring type's numeric value is part of the resource name, and the image is created
            // for every ring type, including None.
            _ring = new ImageEntity ( 0, 0, Width, Height, $"resource://TelemetryRendering.Resources.gauge_ring_{(int)ringType}.png" );

            // The base font size is the full height with no ring and no fill, 75% with a ring and
            // 80% with only the fill. At 128 high that gives 128, 96 or 102.
            if ( ringType == ValueIndicatorRingType.None && !_bUsePercentIndicator ) {
                _baseFontSize = ( int ) Height;
            } else {
                if ( ringType != ValueIndicatorRingType.None )
                    _baseFontSize = ( int ) ( Height * 0.75 );
                else
                    _baseFontSize = ( int ) ( Height * 0.8 );
            }

            // The value is handed to a full Text component on its own PageComponent that covers
            // the indicator's area. It is given the indicator's alerts, value type, source, colour
            // and inversion setting, and a transparent background.
            _text = new Text ( new PageComponent ( PageComponentTypes.Text, 0, 0, 
                ( int ) Width, ( int ) Height, Anchor.None, new TextParams {
                    Alerts = ComponentParams.Alerts,
                    BackgroundColor = SKColors.Transparent,
                    FontSize = _baseFontSize,
                    IsBold = true,
                    Text = "",
                    TextAlignment = AlignmentMethods.Center,
                    TextColor = ComponentParams.ValueColor ?? SKColors.White,
                    ValueType = ComponentParams.ValueType,
                    ValueSource = ComponentParams.ValueSource,
                    InvertValue = ComponentParams.InvertValue    
                } ) ) {
                // Update paints the Text's active alert background colour onto this component's
                // background. Raw values are tracked only when the percentage fill needs to read
                // RawValue.
                DeferAlertBackgroundEffects = true,
                TrackRawValue = _bUsePercentIndicator
                
            };

            // The Text is not in Elements. Both Render overloads draw it after the base Elements,
            // so the value is painted over the background and ring.
            Elements = new List<ILayoutEntity> {
                _background, 
                _ring
            };
        }
        
        #region Implementation of IComponent
        
        /// <summary>
        /// Lists the value types the indicator accepts, and any other type returns false.
        /// </summary>
        public static bool IsSupported (TelemetryValueTypes valueType) {
            switch ( valueType ) {
                case TelemetryValueTypes.Speed:
                case TelemetryValueTypes.RPM:
                case TelemetryValueTypes.Gear:
                case TelemetryValueTypes.Position:
                case TelemetryValueTypes.PositionOrdinal:
                case TelemetryValueTypes.PositionXOfY:              
                case TelemetryValueTypes.LapNumber:
                case TelemetryValueTypes.LapsCompleted:
                case TelemetryValueTypes.LapProgressPct:
                case TelemetryValueTypes.SessionTimeRemaining:
                case TelemetryValueTypes.SessionTimeElapsed:
                case TelemetryValueTypes.SessionNumLaps:
                case TelemetryValueTypes.SessionNumPlayers:
                case TelemetryValueTypes.SessionLapsRemaining:
                case TelemetryValueTypes.SessionDistanceTravelled:
                case TelemetryValueTypes.SuggestedGearWhenDifferent:
                case TelemetryValueTypes.SuggestedGear:
                case TelemetryValueTypes.SteeringAnglePct:
                case TelemetryValueTypes.ThrottlePct:
                case TelemetryValueTypes.BrakePct:
                case TelemetryValueTypes.ClutchPct:
                case TelemetryValueTypes.AmbientTemp:
                case TelemetryValueTypes.TrackTemp:
                case TelemetryValueTypes.WaterTemp:
                case TelemetryValueTypes.WaterPressure:
                case TelemetryValueTypes.OilTemp:
                case TelemetryValueTypes.OilPressure:
                case TelemetryValueTypes.FuelLevel:
                case TelemetryValueTypes.FuelLevelPct:
                case TelemetryValueTypes.FuelPressure:
                case TelemetryValueTypes.FuelUseLapAvg:
                case TelemetryValueTypes.FuelUseLapLast:
                case TelemetryValueTypes.FuelUseMinAvg:
                case TelemetryValueTypes.FuelUseMinLast:
                case TelemetryValueTypes.FuelLapsToEmptyAvg:
                case TelemetryValueTypes.FuelLapsToEmptyLast:
                case TelemetryValueTypes.FuelMinsToEmptyAvg:
                case TelemetryValueTypes.FuelMinsToEmptyLast:
                case TelemetryValueTypes.FuelTargetUsageToFinish:
                case TelemetryValueTypes.Horsepower:
                case TelemetryValueTypes.Torque:
                case TelemetryValueTypes.Odometer:
                case TelemetryValueTypes.GearChanges:
                case TelemetryValueTypes.TopSpeed:
                case TelemetryValueTypes.TyreAgeSinceLastPitstop:
                case TelemetryValueTypes.DamageAeroPct:
                case TelemetryValueTypes.DamageEnginePct:
                case TelemetryValueTypes.DamageTransmissionPct:
                case TelemetryValueTypes.FL_TyreTemp:
                case TelemetryValueTypes.FL_TyrePressure:
                case TelemetryValueTypes.FL_TyreWearPct:
                case TelemetryValueTypes.FL_BrakeTemp:
                case TelemetryValueTypes.FL_BrakeWearPct:
                case TelemetryValueTypes.FL_SuspensionWearPct:
                case TelemetryValueTypes.FL_TyreSurfaceTemp:
                case TelemetryValueTypes.FR_TyreTemp:
                case TelemetryValueTypes.FR_TyrePressure:
                case TelemetryValueTypes.FR_TyreWearPct:
                case TelemetryValueTypes.FR_BrakeTemp:
                case TelemetryValueTypes.FR_BrakeWearPct:
                case TelemetryValueTypes.FR_SuspensionWearPct:
                case TelemetryValueTypes.FR_TyreSurfaceTemp:
                case TelemetryValueTypes.RL_TyreTemp:
                case TelemetryValueTypes.RL_TyrePressure:
                case TelemetryValueTypes.RL_TyreWearPct:
                case TelemetryValueTypes.RL_BrakeTemp:
                case TelemetryValueTypes.RL_BrakeWearPct:
                case TelemetryValueTypes.RL_SuspensionWearPct:
                case TelemetryValueTypes.RL_TyreSurfaceTemp:
                case TelemetryValueTypes.RR_TyreTemp:
                case TelemetryValueTypes.RR_TyrePressure:
                case TelemetryValueTypes.RR_TyreWearPct:
                case TelemetryValueTypes.RR_BrakeTemp:
                case TelemetryValueTypes.RR_BrakeWearPct:
                case TelemetryValueTypes.RR_SuspensionWearPct:
                case TelemetryValueTypes.RR_TyreSurfaceTemp:
                case TelemetryValueTypes.CurrentLap_LapNumber:
                case TelemetryValueTypes.CurrentLap_MinSpeedKPH:
                case TelemetryValueTypes.CurrentLap_AvgSpeedKPH:
                case TelemetryValueTypes.CurrentLap_MaxSpeedKPH:
                case TelemetryValueTypes.CurrentLap_MaxRPM:
                case TelemetryValueTypes.CurrentLap_TopGearMaxRPM:
                case TelemetryValueTypes.CurrentLap_TopGear:
                case TelemetryValueTypes.CurrentLap_LapPctFullThrottle:
                case TelemetryValueTypes.CurrentLap_FuelUsageLPerLap:
                case TelemetryValueTypes.CurrentLap_FuelUsageLPerMin:
                case TelemetryValueTypes.LastLap_LapNumber:
                case TelemetryValueTypes.LastLap_MinSpeedKPH:
                case TelemetryValueTypes.LastLap_AvgSpeedKPH:
                case TelemetryValueTypes.LastLap_MaxSpeedKPH:
                case TelemetryValueTypes.LastLap_MaxRPM:
                case TelemetryValueTypes.LastLap_TopGearMaxRPM:
                case TelemetryValueTypes.LastLap_TopGear:
                case TelemetryValueTypes.LastLap_LapPctFullThrottle:
                case TelemetryValueTypes.LastLap_FuelUsageLPerLap:
                case TelemetryValueTypes.LastLap_FuelUsageLPerMin:
                case TelemetryValueTypes.BestLap_LapNumber:
                case TelemetryValueTypes.BestLap_MinSpeedKPH:
                case TelemetryValueTypes.BestLap_AvgSpeedKPH:
                case TelemetryValueTypes.BestLap_MaxSpeedKPH:
                case TelemetryValueTypes.BestLap_MaxRPM:
                case TelemetryValueTypes.BestLap_TopGearMaxRPM:
                case TelemetryValueTypes.BestLap_TopGear:
                case TelemetryValueTypes.BestLap_LapPctFullThrottle:
                case TelemetryValueTypes.BestLap_FuelUsageLPerLap:
                case TelemetryValueTypes.BestLap_FuelUsageLPerMin:
                    return true;
                
                default:
                    return false;
            }
        }

        /// <summary>
        /// The font size has to be restored here because Update only ever lowers it.
        /// </summary>
        public void Reset () {
            _text.Reset ();
            _text.FontSize = _baseFontSize;
        }
        
        public void Update ( Telemetry telemetry ) {
            _text.Update ( telemetry );
            
            // Colour priority is the active alert background, then the configured colour, then
            // transparent, so the background goes back to normal once no alert is active.
            _background.BackgroundColor = _text.ActiveAlertBackgroundColor ?? ComponentParams.BackgroundColor ?? SKColors.Transparent;

            if ( _bUsePercentIndicator ) {
                // The fill reads the Text's raw value, which is only tracked in this mode. The int
                // cast drops the fraction, so 57.8 fills 57.
                var value = TelemetryValueHelper.RawToDecimal(_text.RawValue);
                if (value != null) {
                    _background.ShapePathOverlayPct = (int) value.GetValueOrDefault();

                    // A set, visible alert text colour also colours the fill; otherwise the
                    // configured fill colour is used.
                    _background.ShapePathOverlayColor = _text.ActiveAlertTextColor != null &&
                                                        _text.ActiveAlertTextColor.Alpha > 0
                        ? _text.ActiveAlertTextColor
                        : ComponentParams.PercentIndicatorColor;
                } else {
                    // With no value the fill is emptied and made transparent, rather than keeping
                    // the last reading.
                    _background.ShapePathOverlayPct = 0;
                    _background.ShapePathOverlayColor = SKColors.Transparent;
                }
            }

            // Resize the font to ensure it fits
            int valueLength = _text.Value.Length;
            // The new size is the base size divided by the length over 1.33. A base of 96 with 4
            // characters gives 96 / 3.008, so 31, while 1 character gives 127, which is above the
            // base and ignored.
            if ( valueLength > 0 ) {
                int adjSize = ( int ) ( _baseFontSize / ( valueLength / 1.33m ) );
                // The size is only ever lowered, so once a long value shrinks the text it stays
                // small for shorter values until Reset.
                if ( adjSize > 0 && adjSize < _baseFontSize && adjSize < _text.FontSize )
                    _text.FontSize = adjSize;
            }
        }
        
        /// <summary>
        /// Hides the base Render and draws both the Elements and the Text at the component position
        /// shifted by the offsets, or nothing while hidden.
        /// </summary>
        public new void Render ( RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset ) {
            if (IsHidden)
                return;
            
            base.Render ( canvas, X + xOffset, Y + yOffset );
            _text.Render ( canvas, X + xOffset, Y + yOffset );
        }
        
        /// <summary>
        /// Works like the offset overload with no shift, so the Elements and the Text are drawn at
        /// X and Y.
        /// </summary>
        public new void Render ( RenderLayoutSkiaCanvasRendererBase canvas) {
            if (IsHidden)
                return;
            
            base.Render ( canvas, X, Y );
            _text.Render ( canvas, X, Y );
        }
        #endregion
    }
}
