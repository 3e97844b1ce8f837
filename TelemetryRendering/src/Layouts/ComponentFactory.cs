/*
 * Holds process-wide display settings for fuel, pressure, speed and temperature, and turns a
 * stored PageComponent into the live component that draws it. The four enum settings are static
 * with public setters, so one assignment changes what every reader of the label properties sees
 * from then on. Each label property recomputes its text on every read rather than caching it.
 * CreateComponent is one switch on ComponentType: every case constructs a concrete class and hands
 * it the whole PageComponent, so the new object takes its position, size, anchor and parameters
 * from that record. Types with no case yield null.
 */
using SyreBex.Enums;
using System.Runtime.CompilerServices;
using TelemetryRendering.Components;
using TelemetryRendering.Components.Background;
using TelemetryRendering.Components.DataGrid;
using TelemetryRendering.Components.Driver;
using TelemetryRendering.Components.Gauge;
using TelemetryRendering.Components.Internal;
using TelemetryRendering.Components.LapTiming;
using TelemetryRendering.Components.RPMIndicator;
using TelemetryRendering.Components.SessionTiming;
using TelemetryRendering.Components.ShiftIndicator;
using TelemetryRendering.Components.SteeringIndicator;
using TelemetryRendering.Components.Tuning;
using TelemetryRendering.Components.Tuning.SlipAngle;
using TelemetryRendering.Components.TrackMapping;
using TelemetryRendering.Components.ValueIndicator;

namespace TelemetryRendering.Layouts
{
    public static class ComponentFactory
    {
        /// <summary>
        /// Fuel setting behind UOM_FuelString; because these four settings are static, all callers
        /// share them, with no per-page or per-dashboard copy.
        /// </summary>
        public static UOM_Method_Fuel UOM_Fuel { get; set; }
        public static UOM_Method_Pressure UOM_Pressure { get; set; }
        public static UOM_Method_Speed UOM_Speed { get; set; }
        public static UOM_Method_Temperature UOM_Temperature { get; set; }

        /// <summary>
        /// Only GramsOrMl gives "g"; every other enum value, including an unset default, falls back
        /// to "L".
        /// </summary>
        public static string UOM_FuelString { get { return UOM_Fuel == UOM_Method_Fuel.GramsOrMl ? "g" : "L"; } }

        /// <summary>
        /// Unlike the other labels, pressure has no mapping: the label is the enum member's own
        /// name as ToString gives it, or the number if the value is not a defined member.
        /// </summary>
        public static string UOM_PressureString { get { return UOM_Pressure.ToString(); } }

        /// <summary>
        /// Kmh gives "km/h" and any other value gives "mph".
        /// </summary>
        public static string UOM_SpeedString { get { return UOM_Speed == UOM_Method_Speed.Kmh ? "km/h" : "mph"; } }
        /// <summary>
        /// Distance has no setting of its own and follows the speed choice, so setting UOM_Speed to
        /// Kmh also switches this label to "km".
        /// </summary>
        public static string UOM_DistanceString { get { return UOM_Speed == UOM_Method_Speed.Kmh ? "km" : "mi"; } }
        /// <summary>
        /// Celsius gives "°C"; any other value gives "°F".
        /// </summary>
        public static string UOM_TemperatureString { get { return UOM_Temperature == UOM_Method_Temperature.Celsius ? "°C" : "°F"; } }

        /// <summary>
        /// Reads c.ComponentType at once, so a null c throws NullReferenceException before any case
        /// is tried. Each call constructs a new object, so two calls with the same PageComponent
        /// give two separate components that share that one record.
        /// </summary>
        public static IComponent CreateComponent(PageComponent c)
        {
            switch (c.ComponentType)
            {
                case PageComponentTypes.Text:
                    return new Components.Text(c);

                case PageComponentTypes.AnalogSpeedo:
                    return new AnalogSpeedo(c);

                case PageComponentTypes.AnalogTacho:
                    return new AnalogTacho(c);

                case PageComponentTypes.Shape:
                    return new Shape(c);

                case PageComponentTypes.BrakeBiasIndicator:
                    return new Components.Gauge.BrakeBiasIndicator(c);

                case PageComponentTypes.BrakeTemps:
                    return new BrakeTemps(c);

                case PageComponentTypes.DataGrid:
                    return new TelemetryRendering.Components.DataGrid.DataGrid(c);

                case PageComponentTypes.DebugBox:
                    return new DebugBox(c);

                case PageComponentTypes.DriverAids:
                    return new TelemetryRendering.Components.Driver.DriverAids(c);

                case PageComponentTypes.Drivetrain:
                    return new Drivetrain(c);

                case PageComponentTypes.GainLossIndicator:
                    return new TelemetryRendering.Components.Gauge.GainLossIndicator(c);

                case PageComponentTypes.GMeter:
                    return new TelemetryRendering.Components.GMeter(c);

                case PageComponentTypes.RPMIndicator:
                    return new TelemetryRendering.Components.RPMIndicator.RPMIndicator(c);

                case PageComponentTypes.ShiftIndicator:
                    return new TelemetryRendering.Components.ShiftIndicator.ShiftIndicator(c);

                case PageComponentTypes.SteeringIndicator:
                    return new TelemetryRendering.Components.SteeringIndicator.SteeringIndicator(c);

                // The editor toolbar comes from the same factory as the drawable components, so it
                // is placed and sized through a PageComponent record like any other.
                case PageComponentTypes.Editor_Toolbar:
                    return new TelemetryRendering.Components.Internal.EditorBar(c);

                case PageComponentTypes.Tuning_DynoGraph:
                    return new TelemetryRendering.Components.Tuning.DynoGraph(c);

                case PageComponentTypes.F1_DamageMFD:
                    return new F1DamageMFD(c);

                case PageComponentTypes.F1_EngineMFD:
                    return new F1EngineMFD(c);

                case PageComponentTypes.F1_TemperatureMFD:
                    return new F1TemperatureMFD(c);

                case PageComponentTypes.Flag:
                    return new Flag(c);

                case PageComponentTypes.FuelGauge:
                    return new TelemetryRendering.Components.Gauge.FuelGauge(c);

                case PageComponentTypes.FuelLevelGauge:
                    return new FuelLevelGauge(c);

                // The enum name and the class name differ here, as in several Tuning cases below;
                // this switch, not matching names, decides which class is built.
                case PageComponentTypes.FuelUsageDataGrid:
                    return new TelemetryRendering.Components.FuelUsageGrid(c);

                case PageComponentTypes.OilGauge:
                    return new TelemetryRendering.Components.Gauge.OilGauge(c);

                case PageComponentTypes.PageBackgroundShiftIndicator:
                    return new PageBackgroundShiftIndicator(c);

                case PageComponentTypes.Tuning_OscillationStats:
                    return new TelemetryRendering.Components.Tuning.OscillationStats(c);

                case PageComponentTypes.LapTiming:
                    return new LapTiming(c);

                case PageComponentTypes.SessionInfoBar:
                    return new TelemetryRendering.Components.SessionInfoBar(c);

                case PageComponentTypes.SessionTiming:
                    return new SessionTiming(c);

                case PageComponentTypes.SuspensionWear:
                    return new TelemetryRendering.Components.SuspensionWear(c);

                case PageComponentTypes.Tuning_SuspensionTravelGrid:
                    return new TelemetryRendering.Components.Tuning.SuspensionTravelGrid(c);

                case PageComponentTypes.TBCGauge:
                    return new TBCGauge(c);

                case PageComponentTypes.TrackMap:
                    return new TrackMap(c);

                // These spreadsheet types map to tabbed-grid classes whose names differ from the
                // enum values.
                case PageComponentTypes.Tuning_TuningSlipSpreadsheet:
                    return new TuningSlipTabbedGrid(c);

                case PageComponentTypes.Tuning_TuningSpringsSpreadsheet:
                    return new TuningSpringsTabbedGrid(c);

                case PageComponentTypes.Tuning_TyreSlipAngleSpreadsheet:
                    return new TuningSlipAngleTabbedGrid(c);

                case PageComponentTypes.Tuning_TyreGripGrid:
                    return new TyreGripGrid(c);

                case PageComponentTypes.TyreTempsAndWear:
                    return new TelemetryRendering.Components.TyreTempsAndWear(c);

                case PageComponentTypes.ValueBar:
                    return new ValueBar(c);

                case PageComponentTypes.ValueIndicator:
                    return new TelemetryRendering.Components.ValueIndicator.ValueIndicator(c);

                case PageComponentTypes.WaterGauge:
                    return new TelemetryRendering.Components.Gauge.WaterGauge(c);

                case PageComponentTypes.Tuning_YawPitchRoll:
                    return new TelemetryRendering.Components.Tuning.YawPitchRoll(c);

                // Any ComponentType without a case, including a value not defined in the enum,
                // lands here and returns null instead of throwing, so callers must check the
                // result before using it.
                default:
                    {
                        return null;
                    }
            }
        }
    }
}
