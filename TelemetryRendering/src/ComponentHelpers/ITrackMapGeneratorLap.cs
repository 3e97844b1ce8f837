/*
 * Records one lap for a track map: Update takes the player each tick, Finalise stores the lap
 * time, and ToGeneratedLap builds the map, detecting a closed circuit when given null.
 */
using TelemetryEngine.Telemetry;

using TelemetryInterfaces.TrackMapping;

namespace TelemetryRendering.ComponentHelpers
{
    internal interface ITrackMapGeneratorLap
    {
        bool CanGenerateTrackMap { get; }
        string Status { get; }
        void Update(Driver player);
        void Finalise(decimal lapTime, bool bInvalid, bool bInPit);

        TrackMapDefinition ToGeneratedLap(GameInterfaces gameInterface, bool? bIsClosedCircuit = null);
    }
}
