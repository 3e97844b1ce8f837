/*
 * Contracts for helpers that are fed telemetry through Update and cleared through Reset.
 * Specialised forms add driver ordering by fastest or last lap, a shift beep readiness check, and
 * track map generation state with its status text, map and smoothing flag.
 */
using TelemetryEngine.Telemetry;


namespace TelemetryRendering.ComponentHelpers
{
    public interface IComponentHelper
    {
        void Update(TelemetryEngine.Telemetry.Telemetry telemetry);
        void Reset();
    }

    public interface IComponentHelper_SessionTimingSorter : IComponentHelper
    {
        Driver[] ToFastestLapOrder();
        Driver[] ToLastLapOrder();
    }

    public interface IComponentHelper_ShiftIndicatorBeepTracker : IComponentHelper
    {
        bool BeepReady();
    }

    public interface IComponentHelper_TrackMapGenerator : IComponentHelper
    {
        bool IsGenerating { get; }
        string Status { get; }

        TelemetryInterfaces.TrackMapping.TrackMapDefinition Map { get; }
        bool UsePositionalSmoothing { get; }
    }
}
