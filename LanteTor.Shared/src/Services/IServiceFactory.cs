/*
 * Supplies shared services: logout, the editor sync helper, the licensing helper and a telemetry
 * processor, which takes an optional bForceCreate flag.
 */
using LanteTor.Shared.Helpers;


namespace LanteTor.Shared.Services
{
    public interface IServiceFactory
    {
        void Logout();
        TelemetryRendering.Editor.EditorSyncHelper GetEditorSyncHelper();
        TelemetryProcessing.SelroLixTelemetryProcessor GetTelemetryProcessor(bool bForceCreate = false);
        InterfaceLicensingHelper GetLicensingHelper();
    }
}
