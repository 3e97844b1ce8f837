namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// Which samples the springs figures cover: all of them, or those off the kerbs.
    /// </summary>
    public enum TuningSpringSources
    {
        NoRumble = 0,
        All = 1,
    }
}
