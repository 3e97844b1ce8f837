using System;
using SyreBex.Enums;

namespace SyreBex.BindingModels
{
  /// <summary>
  /// Names the stored item to delete by its data type and ID.
  /// </summary>
  public class Dashboard_DeleteUserDataBindingModel
  {
    #region Properties

    public Guid DataID { get; set; }
    public UserDataType DataType { get; set; }

    #endregion
  }
}
