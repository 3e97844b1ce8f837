/*
 * Declares an Update that takes telemetry plus ComponentHelpers, and a read-only BeepTriggered
 * flag.
 */
using TelemetryEngine.Telemetry;
using TelemetryRendering.ComponentHelpers;

namespace TelemetryRendering.Components
{
    public interface IComponentWithHelpers
    {
        void Update(Telemetry telemetry, ComponentHelpers.ComponentHelpers helpers);
    }

    public interface IShiftBeepStateProvider
    {
        bool BeepTriggered { get; }
    }

}
