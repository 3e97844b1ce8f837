/*
 * Keeps the latest telemetry snapshot and builds driver orderings from it on demand. Update stores
 * the snapshot, the two To...Order methods read it, and Reset drops it. Until the next Update,
 * both methods return an empty array of 64 slots.
 */
namespace TelemetryRendering.ComponentHelpers;

using System.Linq;

using TelemetryEngine.Telemetry;

public class SessionTimingSorter : IComponentHelper_SessionTimingSorter
{
    public Telemetry _lastTelemetry { get; set; }

    public Driver[] ToFastestLapOrder()
    {
        if (_lastTelemetry == null)
        {
            return new Driver[64];
        }

        // Race-type sessions keep the running order exactly as delivered.
        if (_lastTelemetry.SessionInfo.SessionType == SessionTypes.Race
             || _lastTelemetry.SessionInfo.SessionType == SessionTypes.Practice_Q_Heat
             || _lastTelemetry.SessionInfo.SessionType == SessionTypes.Q_Heat_Race)
        {
            return _lastTelemetry.RaceOrder;
        }

        // Drivers with a best lap come first, because false sorts before true. They are then
        // ordered by lap time ascending, with ties broken by position. Null drivers, and drivers
        // whose lap number is 0, count as having no lap.
        return _lastTelemetry.RaceOrder
            .OrderBy(e => (e?.SessionBestLap?.LapNumber ?? default(int)) == default(int))
            .ThenBy(e => e?.SessionBestLap?.LapTime ?? default)
            .ThenBy(e => e?.CurrentPosition ?? default)
            .ToArray();
    }

    public Driver[] ToLastLapOrder()
    {
        if (_lastTelemetry == null)
        {
            return new Driver[64];
        }

        return _lastTelemetry.RaceOrder
            .OrderBy(e => (e?.LastLap?.LapNumber ?? default(int)) == default(int))
            .ThenBy(e => e?.LastLap?.LapTime ?? default)
            .ThenBy(e => e?.CurrentPosition ?? default)
            .ToArray();
    }

    public void Reset()
    {
        _lastTelemetry = null;
    }

    public void Update(Telemetry telemetry)
    {
        this._lastTelemetry = telemetry;
    }
}
