namespace TelemetryProcessing.Enums
{
  /// <summary>
  /// How should we mode Analysis uploads?
  /// </summary>
  public enum AnalysisSyncMode
  {
    /// <summary>
    /// Don't do any analysis data upload?
    /// </summary>
    None,

    /// <summary>
    /// Add all laps
    /// </summary>
    AllLaps,

    /// <summary>
    /// Add only the fastest lap from each session
    /// </summary>
    FastestLapOnly,

    /// <summary>
    /// Only add the fastest lap per-pit stop
    /// </summary>
    FastestPerPitStop
  }
}
