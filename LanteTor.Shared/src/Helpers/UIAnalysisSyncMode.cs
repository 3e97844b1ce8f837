/*
 * Wraps an AnalysisSyncMode so that a list control can show a localized label for it through
 * ToString. GetAllAnalysisOptions supplies the selectable items, and the chosen mode is read back
 * from the AnalysisSyncMode property.
 */
using System.Collections.Generic;
using LanteTor.Shared;
using TelemetryProcessing.Enums;

namespace LanteTor.Shared.Helpers
{
    public class UIAnalysisSyncMode
    {
        public AnalysisSyncMode AnalysisSyncMode { get; set; }

        public UIAnalysisSyncMode(AnalysisSyncMode mode) { AnalysisSyncMode = mode; }

        /// <summary>
        /// Builds a new list on each call, in the order None, AllLaps, FastestLapOnly,
        /// FastestPerPitStop.
        /// </summary>
        public static List<UIAnalysisSyncMode> GetAllAnalysisOptions()
        {
            return new List<UIAnalysisSyncMode>()
            {
                new UIAnalysisSyncMode(AnalysisSyncMode.None),
                new UIAnalysisSyncMode(AnalysisSyncMode.AllLaps),
                new UIAnalysisSyncMode(AnalysisSyncMode.FastestLapOnly),
                new UIAnalysisSyncMode(AnalysisSyncMode.FastestPerPitStop)
            };
        }

        public override string ToString()
        {
            switch (AnalysisSyncMode)
            {
                case AnalysisSyncMode.None: return Strings.AnalysisSyncMode_None;
                case AnalysisSyncMode.AllLaps: return Strings.AnalysisSyncMode_AllLaps;
                case AnalysisSyncMode.FastestLapOnly: return Strings.AnalysisSyncMode_FastestLapOnly;
                case AnalysisSyncMode.FastestPerPitStop: return Strings.AnalysisSyncMode_FastestPerPitStop;
            }
            // A mode without a localized label falls back to its enum name, so the list still
            // shows readable text for it.
            return AnalysisSyncMode.ToString();

        }
    }
}
