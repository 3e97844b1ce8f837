/*
 * Keeps one AnalysisLap per lap number, fills it from live telemetry, then chooses which finished
 * laps to sync. UpdateFromTelemetry creates or resets the record for the player's current lap and
 * passes each sample into it. FinaliseLap must then be called with the lap's time and flags,
 * because only laps that were both updated and finalised with a positive time count as complete.
 * GetAnalysisLapsForSync selects from those complete laps by sync mode: none, all, the single
 * fastest, or the fastest in each stint between pit laps.
 */
using System.Collections.Generic;
using System.Linq;

using TelemetryEngine.Telemetry;

using SelroLix.Shared.Logging;
using TelemetryProcessing.Enums;

namespace TelemetryProcessing.Entities
{
    /// <summary>
    /// Generates and stores Per-Lap analysis data, sampled by track distance, used for map and graph rendering
    /// </summary>
    public class Analysis
    {
        #region Properties

        /// <summary>
        /// Copied into each AnalysisLap when that lap is created, so a change affects only laps
        /// created afterwards.
        /// </summary>
        public byte SamplesPerMeter { get; set; } = 1;

        #endregion

        #region Fields

        /// <summary>
        /// Lap records keyed by lap number. UpdateFromTelemetry adds and removes entries, and
        /// FinaliseLap marks them finished.
        /// </summary>
        Dictionary<short, AnalysisLap> _lapData { get; set; } = new Dictionary<short, AnalysisLap>();

        #endregion

        #region Constructor(s)

        public Analysis()
        {
        }

        #endregion

        #region Unit Test Constructors

        /// <summary>
        /// Constructor for unit tests only!
        /// </summary>
        /// <param name="UNITTEST_LAPDATA">The current lap data</param>
        public Analysis(Dictionary<short, AnalysisLap> UNITTEST_LAPDATA)
        {
            // The passed dictionary itself is kept, so the test and this instance share the same
            // entries.
            _lapData = UNITTEST_LAPDATA; //override for testing
        }

        #endregion

        #region Methods

        public void FinaliseLap(short lapNum, decimal lapTime, bool bInvalid, bool bInPit)
        {
            // Lap numbers of zero or below, non-positive times and laps with no record are
            // ignored, so a lap that never received telemetry cannot be finalised.
            if (lapNum <= 0 || lapTime <= decimal.Zero)
                return;

            if (!_lapData.ContainsKey(lapNum))
                return;

            _lapData[lapNum].Finalise(lapTime, bInvalid, bInPit);
        }

        public List<AnalysisLap> GetAnalysisLapsForSync(AnalysisSyncMode analysisSyncMode)
        {
            switch (analysisSyncMode)
            {
                // Unknown modes fall through to None and yield an empty list.
                default:
                case AnalysisSyncMode.None:
                    return new List<AnalysisLap>();

                case AnalysisSyncMode.AllLaps:
                    // Returns only complete laps, meaning started, finalised and with a positive
                    // final time; invalid and in-pit laps are still included.
                    return _lapData.Values.Where(e => e.IsComplete).ToList();

                case AnalysisSyncMode.FastestLapOnly:
                    return GetFastestLap();

                case AnalysisSyncMode.FastestPerPitStop:
                    return GetFastestLapsPerPitStop();
            }
        }

        public List<AnalysisLap> GetFastestLap()
        {
            var list = new List<AnalysisLap>();

            // Gives at most one lap: the quickest complete valid lap, or, if there is none, the
            // quickest complete lap of any validity.
            var lap = _lapData.Values.Where(e => e.IsComplete && !e.IsLapInvalid).OrderBy(e => e.FinalLapTime).FirstOrDefault();

            if (lap == null) //no lap completed, add invalids
                lap = _lapData.Values.Where(e => e.IsComplete).OrderBy(e => e.FinalLapTime).FirstOrDefault();

            if (lap != null)
                list.Add(lap);

            return list;
        }

        public List<AnalysisLap> GetFastestLapsPerPitStop()
        {
            var list = new List<AnalysisLap>();

            AnalysisLap preferredLap = null;
            AnalysisLap invalidLap = null;

            // Laps are walked in the dictionary's enumeration order. Each complete in-pit lap
            // closes a stint and emits that stint's fastest valid lap, or its fastest invalid lap
            // if it had no valid one; the pit lap itself is never emitted. The open last stint is
            // emitted after the loop. Example: lap 1 valid 90.1, lap 2 invalid 88.0, lap 3 in pit
            // and lap 4 invalid 91.0 give lap 1, then lap 4.
            foreach (var src in _lapData.Values)
            {
                if (src.IsComplete)
                {
                    if (src.IsInPit) //end of pit-stop cycle
                    {
                        if (preferredLap != null)
                            list.Add(preferredLap);
                        else if (invalidLap != null)
                            list.Add(invalidLap);

                        preferredLap = null;
                        invalidLap = null;
                    }
                    else //not in pit
                    {
                        //valid lap
                        if (!src.IsLapInvalid
                        && (preferredLap == null || src.FinalLapTime < preferredLap.FinalLapTime))
                            preferredLap = src;
                        else if (src.IsLapInvalid && (invalidLap == null || src.FinalLapTime < invalidLap.FinalLapTime))
                            invalidLap = src; //store invalid lap ready in case no valid lap completed during period
                    }
                }
            }

            //add final invalid lap if nothing was set
            if (preferredLap != null)
                list.Add(preferredLap);
            else if (invalidLap != null)
                list.Add(invalidLap);

            return list;
        }

        public void UpdateFromTelemetry(Telemetry telemetry, bool bIsLapIsBeingRepeated)
        {
            // Each of these guards discards the sample: spectating, a race state other than racing
            // or finished, a non-positive track length, or a missing player or car.
            if (telemetry.SessionInfo.IsSpectating)
                return; //do not store analysis when spectating someone else

            //can't do analysis if not racing
            if (telemetry.SessionInfo.RaceState != RaceStates.Racing && telemetry.SessionInfo.RaceState != RaceStates.Finished)
                return;

            if (telemetry.Track.TrackLength <= decimal.Zero)
                return;

            var p = telemetry.Player;
            if (p == null)
                return;

            short lapNum = (short)p.CurrentLapNum;

            if (lapNum <= 0) //invalid lap
                return;

            var c = telemetry.Car;
            if (c == null)
                return;

            // A repeated lap discards its existing record, so the lap is recorded afresh from this
            // sample rather than mixing two attempts.
            if (bIsLapIsBeingRepeated && _lapData.ContainsKey(lapNum))
            {
                this.DebugLog($"Analysis:Update -> Lap {lapNum} is being removed as it is being repeated!");

                _lapData.Remove(lapNum);
            }

            // A negative lap time drops any record for the lap, while a zero time is skipped and
            // keeps the record.
            if (p.CurrentLapTime < decimal.Zero)
            {
                if (_lapData.ContainsKey(lapNum))
                {
                    this.DebugLog($"Analysis:Update -> Lap {lapNum} is being removed, invalid lap time { p.CurrentLapTime }!");

                    _lapData.Remove(lapNum);
                }
                return;
            }

            if (p.CurrentLapTime == decimal.Zero)
                return;

            if (!_lapData.ContainsKey(lapNum))
            {
                this.DebugLog($"Analysis:Update -> Lap {lapNum} analysis record is being created!");

                // The record is sized from the track length and SamplesPerMeter in effect at this
                // moment.
                _lapData.Add(lapNum, new AnalysisLap(lapNum, telemetry.Track.TrackLength, SamplesPerMeter));
            }

            // AnalysisLap.Update decides whether the sample is stored and rejects backward
            // positions and mid-lap starts.
            _lapData[lapNum].Update(
                p.LapDistanceM, 
                p.CurrentLapTime,
                c.ThrottlePct,
                c.BrakePct,
                c.SteeringPct,
                c.Gear,
                c.RPM,
                c.SpeedKPH,
                p.X,
                p.Y,
                p.Z,
                c.GForceLat,
                c.GForceLong
            );
        }

        #endregion

        #region Support Methods

        void DebugLog(string message)
        {
        }

        #endregion
    }
}
