namespace TelemetryRendering.Components
{
    /// <summary>
    /// Indicates what font type should be used for a text field
    /// </summary>
    public enum TextFontTypes
    {
        /// <summary>
        /// The signage font
        /// </summary>
        Default,

        /// <summary>
        /// The signage font condensed
        /// </summary>
        DefaultNarrow,

        /// <summary>
        /// The digital font
        /// </summary>
        Digital
    }
}
