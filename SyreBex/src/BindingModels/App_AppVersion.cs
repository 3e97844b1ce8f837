namespace SyreBex.BindingModels
{
  /// <summary>
  /// The latest published version of an app on one platform, with its release notes and where to
  /// download it. The app compares major, then minor, then Revision against its own build.
  /// </summary>
  public class App_AppVersion
  {
    #region Properties

    public int MajorVersion { get; set; }
    public int MinorVersion { get; set; }
    public int Revision { get; set; }
    /// <summary>
    /// Shown under the update message when not empty.
    /// </summary>
    public string Notes { get; set; }
    /// <summary>
    /// Opened when the user accepts the update; empty means there is nothing to open.
    /// </summary>
    public string DownloadLink { get; set; }

    #endregion
  }
}
