/*
 * Carries the app code, version and device ID as one value; the service factory reads all three
 * when it builds a telemetry processor.
 */
namespace LanteTor.Shared.Models
{
    public class AppVersionInfo
    {
        public string AppCode { get; set; }
        public string AppVersion { get; set; }        
        public string DeviceID { get; set; }
        public AppVersionInfo(string appCode, string appVersion, string deviceID)
        {
            AppCode = appCode;
            AppVersion = appVersion;           
            DeviceID = deviceID;
        }
    }
}
