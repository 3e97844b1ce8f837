using SyreBex.Sync;
using System;
using TelemetryInterfaces;

namespace TelemetryProcessing
{
  /// <summary>
  /// Captures telemetry from one attached interface at a time and reports status to listeners.
  /// </summary>
  public interface ITelemetryProcessor
  {
    #region Status stuff

    /// <summary>
    /// Get the Cache Status
    /// </summary>
    /// <returns></returns>
    ProcessorStatus GetStatus();

    /// <summary>
    /// Fired when the Cache Handler does something we care about externally.
    /// </summary>
    event EventHandler<ProcessorStatus> OnStatusUpdated;

    #endregion Status stuff

    #region Public methods

    /// <summary>
    /// Make us start processing telemetry from the passed interface.
    /// </summary>
    /// <param name="telemetryInterface"></param>
    void AttachTelemetryInterface(IInterfaceReader telemetryInterface, SyncOptions options);

    /// <summary>
    /// We shouldn't process telemetry from this Interface anymore.
    /// </summary>
    void DetachTelemetryInterface();

    /// <summary>
    /// Finalise the current Session.
    /// </summary>
    /// <param name="bIsAutoFinalise">Was this an auto-finalise?</param>
    void FinaliseCurrentSession(bool bIsAutoFinalise);
    #endregion Public methods
  }
}
