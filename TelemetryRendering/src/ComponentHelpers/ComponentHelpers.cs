/*
 * Bundles the per-frame helpers for the track map, the shift beep and the timing order behind one
 * object. The constructor builds them, Update passes each the same telemetry in a fixed order, and
 * Reset clears them all.
 */
namespace TelemetryRendering.ComponentHelpers;

using SelroLix.Shared.Logging;
using TelemetryEngine.Telemetry;

public class ComponentHelpers : IComponentHelper
{
    public IComponentHelper_TrackMapGenerator TrackMapGenerator { get; }
    public IComponentHelper_ShiftIndicatorBeepTracker ShiftIndicatorBeepTracker { get; }
    public IComponentHelper_SessionTimingSorter SessionTimingSorter { get; }

    public ComponentHelpers(bool bIsEditor)
    {
        // In editor mode no track map generator is built, and the null-conditional calls below
        // then skip it.
        this.TrackMapGenerator = bIsEditor ? null : new TrackMapGenerator();
        this.ShiftIndicatorBeepTracker = new ShiftIndicatorBeepTracker();
        this.SessionTimingSorter = new SessionTimingSorter();
    }

    public void Update(Telemetry telemetry)
    {
        this.TrackMapGenerator?.Update(telemetry);
        this.ShiftIndicatorBeepTracker?.Update(telemetry);
        this.SessionTimingSorter?.Update(telemetry);
    }

    public void Reset()
    {
        this.TrackMapGenerator?.Reset();
        this.ShiftIndicatorBeepTracker?.Reset();
        this.SessionTimingSorter?.Reset();
    }
}
