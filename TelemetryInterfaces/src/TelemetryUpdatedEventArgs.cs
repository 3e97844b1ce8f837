using System;

namespace TelemetryInterfaces
{
    public class TelemetryUpdatedEventArgs : EventArgs
    {
        public TelemetryEngine.Telemetry.Telemetry Telemetry { get; }

        /// <summary>
        /// True when the game is replaying part of a lap (e.g. a flashback).
        /// </summary>
        public bool IsLapIsBeingRepeated { get; }

        public TelemetryUpdatedEventArgs(TelemetryEngine.Telemetry.Telemetry telemetry, bool bIsLapIsBeingRepeated)
        {
            Telemetry = telemetry;
            IsLapIsBeingRepeated = bIsLapIsBeingRepeated;
        }
    }
}
