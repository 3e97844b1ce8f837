using System;
using SyreBex.Enums;

namespace SyreBex.BindingModels
{
  /// <summary>
  /// One user dashboard or page as stored by the service; DataJson holds the serialised item.
  /// </summary>
  public class Dashboard_UserDataBindingModel
  {
    #region Properties

    public Guid DataID { get; set; }
    public UserDataType DataType { get; set; }
    public int DataVersion { get; set; }
    public string Description { get; set; }
    public string DataJson { get; set; }
    public DateTime LastUpdatedDateTimeUTC { get; set; }

    #endregion
  }
}
