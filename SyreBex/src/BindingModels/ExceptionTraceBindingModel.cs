using System;
using System.ComponentModel.DataAnnotations;

namespace SyreBex.BindingModels
{
  /// <summary>
  /// One exception report as uploaded to the service and saved to disk. The StringLength limits
  /// are read by reflection, so stored traces are cut to what the service accepts.
  /// </summary>
  public class ExceptionTraceBindingModel
  {
    #region Properties

    public DateTimeOffset DateTimeUTC { get; set; }
    [StringLength(128)]
    public string ApplicationName { get; set; }
    [StringLength(128)]
    public string ExceptionCategory { get; set; }
    [StringLength(1024)]
    public string ExceptionMessage { get; set; }
    /// <summary>
    /// Has no length limit.
    /// </summary>
    public string ExceptionStackTrace { get; set; }

    #endregion
  }
}
