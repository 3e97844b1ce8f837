using System.Collections.Generic;

namespace SyreBex.BindingModels
{
  /// <summary>
  /// The text shown for a licence on the purchase page: a header, a subheader and its feature
  /// lines.
  /// </summary>
  public class Licensing_AppLicenseDescriptionBindingModel
  {
    #region Properties

    public string Header { get; set; }
    public string Subheader { get; set; }
    public List<Licensing_AppLicenseFeatureLine> FeatureLines { get; set; }

    #endregion
  }

  /// <summary>
  /// One feature line; bIncluded tells whether the licence includes it.
  /// </summary>
  public class Licensing_AppLicenseFeatureLine
  {
    #region Properties

    public string Name { get; set; }
    public bool bIncluded { get; set; }

    #endregion
  }
}
