/*
 * Tracks one extreme of the session's ambient and track temperatures: the first update copies the
 * session's values, and each later one keeps the lower (UpdateMin) or higher (UpdateMax) of the
 * held and current values.
 */
using System;

namespace TelemetryEngine.Telemetry
{
    /// <summary>
    /// One extreme (lowest or highest) of the session's temperatures.
    /// </summary>
    public class SessionInfoMetric
    {
        public decimal AmbientTempC { get; set; }
        public decimal TrackTempC { get; set; }

        /// <summary>
        /// bFirst matters because the fields start at 0: without it, Math.Min(0, 25) would keep a
        /// minimum of 0 °C.
        /// </summary>
        internal void UpdateMin(SessionInfo session, bool bFirst)
        {
            AmbientTempC = bFirst ? session.AmbientTempC : Math.Min(AmbientTempC, session.AmbientTempC);
            TrackTempC = bFirst ? session.TrackTempC : Math.Min(TrackTempC, session.TrackTempC);
        }

        internal void UpdateMax(SessionInfo session, bool bFirst)
        {
            AmbientTempC = bFirst ? session.AmbientTempC : Math.Max(AmbientTempC, session.AmbientTempC);
            TrackTempC = bFirst ? session.TrackTempC : Math.Max(TrackTempC, session.TrackTempC);
        }
    }
}
