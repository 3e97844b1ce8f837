using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces
{
    /// <summary>
    /// The user's licence as a reader sees it.
    /// </summary>
    public interface IInterfaceLicensing
    {
        bool IsLicensed(GameInterfaces game);

        bool IsLicensedForAnalysis(GameInterfaces game);
    }
}
