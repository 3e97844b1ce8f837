namespace TelemetryRendering.Layouts
{
    /// <summary>
    /// Numeric values are stored in saved layouts, so never change them. Groups start at fixed
    /// bases: layout items, 10 for timing, 50 for gauges and indicators, 80, 100 for F1, 1000 for
    /// tuning and 9998 for editor items.
    /// </summary>
    public enum PageComponentTypes
    {
        /// <summary>
        /// Zero means no component type.
        /// </summary>
        None = 0,

        Text = 1,

        Image = 2,

        DataGrid = 3,

        Shape = 4,

        PageBackgroundShiftIndicator = 5,

        /// <summary>
        /// Multi row / columned display for Session Timing, e.g. for the entire grid
        /// </summary>
        SessionTiming = 10,

        /// <summary>
        /// Used for displaying the session run/remaining, current lap/total etc
        /// </summary>
        SessionInfoBar = 11,

        /// <summary>
        /// For displaying current lap or sector times
        /// </summary>
        LapTiming = 12,

        TrackMap = 13,


        OilGauge = 50,

        WaterGauge = 51,

        FuelGauge = 52,

        TBCGauge = 53,

        Flag = 54,

        BrakeTemps = 55,

        TyreTempsAndWear = 56,

        ShiftIndicator = 57,

        SteeringIndicator = 58,

        FuelLevelGauge = 59,

        GainLossIndicator = 60,

        RPMIndicator = 61,

        BrakeBiasIndicator = 62,

        DriverAids = 63,

        GMeter = 64,

        AnalogTacho = 65,

        ValueIndicator = 66,

        AnalogSpeedo = 67,

        Drivetrain = 68,

        SuspensionWear = 69,

        ValueBar = 70,



        FuelUsageDataGrid = 80,



        #region F1

        F1_DamageMFD = 100,

        F1_TemperatureMFD = 101,

        F1_EngineMFD = 102,

        #endregion


        #region Tuning

        /// <summary>
        /// Tuning_Start itself marks the base of the range; tuning types are numbered from it.
        /// </summary>
        Tuning_Start = 1000,

        Tuning_OscillationStats = Tuning_Start + 1,

        Tuning_DynoGraph = Tuning_Start + 2,

        Tuning_TyreGripGrid = Tuning_Start + 3,

        Tuning_SuspensionTravelGrid = Tuning_Start + 4,

        Tuning_TuningSlipSpreadsheet = Tuning_Start + 5,

        Tuning_TuningSpringsSpreadsheet = Tuning_Start + 6,

        Tuning_YawPitchRoll = Tuning_Start + 7,

        Tuning_TyreSlipAngleSpreadsheet = Tuning_Start + 8,

        #endregion

        /// <summary>
        /// A set of buttons for driving the editor
        /// </summary>
        Editor_Toolbar = 9998,

        /// <summary>
        /// The highest value, used for a debug box.
        /// </summary>
        DebugBox = 9999
    }
}
