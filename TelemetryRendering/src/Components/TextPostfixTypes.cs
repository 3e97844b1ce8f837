namespace TelemetryRendering.Components
{
    /// <summary>
    ///  Indicates what sort of postfix to use for a text field
    /// </summary>
    public enum TextPostfixTypes
    {
        None,
        // Note- the order of these values *must-always* be the same as the order of UOM_Method enum in ridescloudpublic library
        UOM_Speed,
        /// <summary>
        /// Values are stored by position, so add new ones only at the end.
        /// </summary>
        UOM_Temperature,
        UOM_Pressure,
        UOM_Fuel
    }
}
