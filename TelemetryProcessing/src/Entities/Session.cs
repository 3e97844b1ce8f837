/*
 * Builds a telemetry session on the inherited binding model, stamping a fresh GUID, local and UTC
 * times and the caller's app, device and game details. It adds a serialized Submitted flag, copies
 * itself by a JSON round trip, and checks whether it is ready to sync, reporting the first failed
 * check.
 */
using Newtonsoft.Json;
using SyreBex.BindingModels;
using System;
using TelemetryEngine.Telemetry;

namespace TelemetryProcessing.Entities
{
  public class Session : Telemetry_SessionBindingModel
  {
    #region Properties

    [JsonProperty("submitted")]
    public bool Submitted { get; set; }

    #endregion Properties

    #region Constructor

    public Session(string appName, string appVersion, string deviceID, string gameInterface, string gameVersion, SessionTypes sessionType)
    {
      // Parameter based fields
      SessionGUID = Guid.NewGuid();
      ApplicationName = appName;
      AppVersion = appVersion;
      DeviceID = deviceID;
      GameInterfaceCode = gameInterface;
      GameVersion = gameVersion;

      // The two clock reads are separate calls, so the local and UTC stamps can differ slightly.
      DateTime = System.DateTime.Now;
      DateTimeUTC = System.DateTime.UtcNow;

      SessionType = (byte)(int)sessionType;
    }

    #endregion Constructor

    #region Public method

    /// <summary>
    /// Safe clone of myself.
    /// </summary>
    /// <returns></returns>
    public Session Clone()
    {
      // Only JSON-serialized members survive the round trip, and nested objects come back as new
      // instances rather than shared references.
      string tmpJson = JsonConvert.SerializeObject(this);
      Session result = JsonConvert.DeserializeObject<Session>(tmpJson);
      return result;
    }

    /// <summary>
    /// Check if our Session is valid for sync.
    /// </summary>
    /// <returns></returns>
    public (bool, string) IsValidForSync()
    {
      bool bIsValid = false;
      string strInvalidReason = "";

      // The checks run in a fixed order and the first failure wins, so a submitted session with no
      // laps reports "No valid lap data".
      if (LapData == null || LapData.Count == 0)
      {
        return (false, "No valid lap data");
      }

      if (ResultsData == null)
      {
        return (false, "No valid results data");
      }

      if (Submitted == true)
      {
        return (false, "Already submitted");
      }

      if (SessionType == (int)SessionTypes.None)
      {
        return (false, "Invalid session type (None)");
      }

      // if we haven't bailed yet, we be valid.
      bIsValid = true;

      // This is reached only when every check passes, so the reason is an empty string.
      return (bIsValid, strInvalidReason);
    }

    #endregion Public method
  }
}
