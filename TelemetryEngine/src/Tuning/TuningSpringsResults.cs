using System.Collections.Concurrent;

namespace TelemetryEngine.Tuning
{
    /// <summary>
    /// Suspension travel lap by lap, and over the laps completed: the average, the extents (lowest
    /// minimum, highest maximum) and the fastest lap's.
    /// </summary>
    public class TuningSpringsResults
    {
        private readonly ConcurrentDictionary<int, TuningSpringsGroup> _laps = new ConcurrentDictionary<int, TuningSpringsGroup>();

        public TuningSpringsGroup SpringAverages { get; set; } = new TuningSpringsGroup();
        public TuningSpringsGroup SpringExtents { get; set; } = new TuningSpringsGroup();
        public TuningSpringsGroup SpringFastest { get; set; } = new TuningSpringsGroup();

        /// <summary>
        /// The figures of a lap, empty until it is driven.
        /// </summary>
        public TuningSpringsGroup SpringsGroupForLap(int lapNum)
        {
            if (!_laps.TryGetValue(lapNum, out var group))
            {
                group = _laps.GetOrAdd(lapNum, new TuningSpringsGroup());
            }

            return group;
        }

        /// <summary>
        /// Works out the averages, extents and fastest over the timed laps before currentLapNum.
        /// </summary>
        internal void Aggregate(int currentLapNum)
        {
            var averages = new TuningSpringsGroup();
            var extents = new TuningSpringsGroup();
            TuningSpringsGroup fastest = null;
            var iLaps = 0;
            foreach (var lap in _laps)
            {
                if (lap.Key >= currentLapNum || lap.Value.All.LapTime <= 0)
                {
                    continue;
                }

                averages.All.Combine(lap.Value.All, iLaps == 0, false);
                averages.NoRumble.Combine(lap.Value.NoRumble, iLaps == 0, false);
                extents.All.Combine(lap.Value.All, iLaps == 0, true);
                extents.NoRumble.Combine(lap.Value.NoRumble, iLaps == 0, true);
                if (fastest == null || lap.Value.All.LapTime < fastest.All.LapTime)
                {
                    fastest = lap.Value;
                }

                iLaps++;
            }

            if (iLaps > 0)
            {
                averages.All.Average(iLaps);
                averages.NoRumble.Average(iLaps);
            }

            SpringAverages = averages;
            SpringExtents = extents;
            SpringFastest = fastest ?? new TuningSpringsGroup();
        }
    }
}
