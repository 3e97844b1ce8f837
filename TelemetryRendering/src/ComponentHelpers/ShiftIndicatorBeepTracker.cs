/*
 * Decides when a shift-light beep may sound. Update works out from telemetry whether a beep is
 * allowed. BeepReady reports that result and stamps the beep time, which Update then uses to keep
 * beeps at least 100 ms apart.
 */
namespace TelemetryRendering.ComponentHelpers;

using System;

using TelemetryEngine.Telemetry;

public class ShiftIndicatorBeepTracker : IComponentHelper_ShiftIndicatorBeepTracker
{
    private DateTime _lastBeepUTC = DateTime.MinValue;
    private bool _bCanBeep = false;

    public bool BeepReady()
    {
        // A true result is not cleared here, so repeated calls before the next Update all return
        // true.
        if (!_bCanBeep)
        {
            return false;
        }
        _lastBeepUTC = DateTime.UtcNow;
        return true;
    }

    public void Reset()
    {
        _lastBeepUTC = DateTime.MinValue;
        _bCanBeep = false;
    }

    public void Update(Telemetry telemetry)
    {
        // With NumGears of zero or less, the top-gear check passes.
        _bCanBeep = (telemetry?.SessionInfo != null)
            ? (((telemetry?.Car != null)
                 && (telemetry.SessionInfo.RaceState == RaceStates.ReadyGo || telemetry.SessionInfo.RaceState == RaceStates.Racing)
                 && (telemetry?.Car?.SpeedKPH > 16) // no beeping while stopped with engine running (idling)
                 && (telemetry.Car.NumGears <= 0 || telemetry.Car.Gear < telemetry.Car.NumGears) // don't beep again after finishing on the top gear
                 && DateTime.UtcNow.Subtract(_lastBeepUTC).TotalMilliseconds > 100)) // at fastest 10 beeps per second
            : false;
    }
}
