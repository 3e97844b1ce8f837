namespace TelemetryRendering.Layouts
{
    public enum DeviceType
    {
        /// <summary>
        /// PC layout scaling
        /// </summary>
        PC,
        /// <summary>
        /// Mobile device layout scaling
        /// </summary>
        Phone,
        /// <summary>
        /// Tablet layout scaling
        /// </summary>
        Tablet
    }
}
