/*
 * Shows a scrolling table of per-lap timing rows fed by telemetry. Update watches the game
 * interface, session type and race state, and rebuilds the layout whenever any of them changes. A
 * rebuild picks columns (a saved layout from ComponentParams, or an orientation-based default),
 * fits them to the width, then builds a header and 128 row entities, with the first 32 visible.
 * Later Update calls pass telemetry to every row, recount the visible rows and recompute the
 * scroll limit. Render draws the background, then the scrolled rows, then the fixed header. The
 * row list is replaced as a whole under a lock and never edited in place.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

using TelemetryEngine.Telemetry;

using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;

namespace TelemetryRendering.Components.LapTiming
{
    /// <summary>
    /// ComponentParams, typed as LapTimingParams, supplies the saved per-session column layouts
    /// that GetColumnLayout reads.
    /// </summary>
    public class LapTiming : ComponentBase<TelemetryRendering.Layouts.ComponentParams.LapTimingParams>, IComponent
    {
        #region Fields

        /// <summary>
        /// Refreshed only when Update rebuilds the layout; AutoFitColumns reads it to decide
        /// whether the tyre symbol column is kept.
        /// </summary>
        private GameCapabilities _lastGameCapabilities;
        /// <summary>
        /// Null until the first Update. While it is null, GetColumnLayout returns no columns, so
        /// the layout built in the constructor has an empty header and rows.
        /// </summary>
        private GameInterfaces? _lastGameInterface = null;
        /// <summary>
        /// Together with _lastRaceState, selects the column layout; a change in either triggers a
        /// rebuild in Update.
        /// </summary>
        private SessionTypes _lastSessionType;
        private RaceStates _lastRaceState;

        private BackgroundEntity _background;
        private LapTimingHeaderLine _header;

        /// <summary>
        /// Read by Update: when true and the component is not in edit mode, a change in visible row
        /// count scrolls the view to the bottom.
        /// </summary>
        private bool _autoScroll = true;

        /// <summary>
        /// Unscaled starting values; CreateComponentLayout replaces both with 32 and 46 times
        /// Scale.
        /// </summary>
        private int _scaledHeaderHeight = 32;
        private int _scaledRowHeight = 46;

        /// <summary>
        /// Starts at -1 so it can match no real count; UpdateScrollLimits stores the count it last
        /// used.
        /// </summary>
        private int _lastVisibleRowCount = -1;

        /// <summary>
        /// Holds row entities in creation order, lap 1 first. CreateComponentLayout assigns a fresh
        /// list here instead of changing the existing one.
        /// </summary>
        List<LapTimingLine> _backingStore_LapTimingLines = new List<LapTimingLine>();

        #region Thread Locking

        /// <summary>
        /// Guards the swap and the read of _backingStore_LapTimingLines.
        /// </summary>
        private object _linesLock = new object();
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Size used when the page component gives none; the wide default selects the landscape
        /// column sets.
        /// </summary>
        protected override int DefaultWidth => 640;
        protected override int DefaultHeight => 480;

        public string Editor_ComponentName => Strings.PageComponentTypes_LapTiming;
        protected override bool LockAspect => false;
        /// <summary>
        /// Smallest size the editor allows; no maximum is set.
        /// </summary>
        public override SKSize? Editor_MinSize { get; } = new SKSize(128, 128);
        public override SKSize? Editor_MaxSize { get; }
        /// <summary>
        /// The lock covers only fetching the reference. Callers then loop over the list outside the
        /// lock, and rely on CreateComponentLayout replacing the list rather than changing it.
        /// </summary>
        private List<LapTimingLine> LapTimingLines { get { lock (_linesLock) { return _backingStore_LapTimingLines; } } }

        #endregion

        /// <summary>
        /// Builds the layout at once so Render has a background, header and rows before any
        /// telemetry arrives.
        /// </summary>
        public LapTiming(TelemetryRendering.Layouts.PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        #region Internals

        /// <summary>
        /// Rebuilds every drawn entity from the cached game, session and race state. It runs in the
        /// constructor and from Update, so any column or scale change needs a new Update-triggered
        /// rebuild to appear.
        /// </summary>
        protected override void CreateComponentLayout()
        {
            // The cast truncates: at Scale 0.75 the header is 24 and a row is 34, since 46 × 0.75
            // = 34.5.
            _scaledHeaderHeight = (int)(32 * Scale);
            _scaledRowHeight = (int)(46 * Scale);

            // The background covers the whole component and is not scrolled in Render.
            _background = new BackgroundEntity(0, 0, this.Width, this.Height, Skins.Timing_BG_Row);

            // Columns are chosen and fitted before the header and rows are built, because both
            // take the same fitted list.
            var columns = GetColumnLayout(_lastGameInterface, _lastSessionType, _lastRaceState, Scale);
            AutoFitColumns((int)Width, columns);

            int currentX = 0, currentY = 0;

            _header = new LapTimingHeaderLine(currentX, currentY, (int)Width, _scaledHeaderHeight, Anchor.None, columns, Scale);
            // One pixel gap below the header; each row also advances by its height plus one,
            // matching the sum in UpdateScrollLimits.
            currentY += _scaledHeaderHeight + 1;

            // Passed to every row. Update also returns early for this interface, so its rows get
            // no telemetry.
            bool isDiscTelemetry = _lastGameInterface == GameInterfaces.PCARS_MOBILE;

            var tempList = new Dictionary<int, LapTimingLine>();

            int visibleRows = 0;

            // Creates rows for laps 1 to 128 up front. At Scale 1, row i sits at y = 33 + (i − 1)
            // × 47, so row 2 is at 80.
            for (int i = 1; i <= 128; i++)
            {
                var line = new LapTimingLine(currentX, currentY, (int)Width, i, Anchor.None, _scaledRowHeight, columns, Scale, isDiscTelemetry);
                tempList.Add(i, line);
                currentY += _scaledRowHeight + 1;

                // Only laps 1 to 32 start visible. Update and Reset recount IsHidden after each
                // row has been called, so the visible count can later differ from 32.
                line.IsHidden = i > 32;
                if (!line.IsHidden)
                {
                    visibleRows++;
                }
            }

            // The whole list is swapped in one assignment, so a reader sees either the old rows or
            // all 128 new ones.
            lock (_linesLock)
            {
                _backingStore_LapTimingLines = tempList.Values.ToList();
            }

            // Resets the base element list to empty. Background, rows and header are drawn
            // directly by Render instead.
            this.Elements = new List<ILayoutEntity>();

            // Sets the scroll range for the initial 32 visible rows and records that count.
            UpdateScrollLimits(visibleRows);
        }

        /// <summary>
        /// The content height is the header plus one pixel, plus each visible row plus one pixel.
        /// At Scale 1 with 32 rows this is 33 + 32 × 47 = 1537. In a 480-high component the maximum
        /// scroll is 1057.
        /// </summary>
        private void UpdateScrollLimits(int visibleRowCount)
        {
            _lastVisibleRowCount = visibleRowCount;

            int totalHeight = _scaledHeaderHeight + 1 + (visibleRowCount * (_scaledRowHeight + 1));

            // When everything fits, the limit is 0, which leaves no scroll range.
            if (Height < totalHeight)
            {
                SetRuntime_MaxScrollY(totalHeight - Height);
            }
            else
            {
                SetRuntime_MaxScrollY(0);
            }
        }

        /// <summary>
        /// Fits columns to the width in three passes. First it drops unsupported columns and totals
        /// base widths and resize factors. Then, if the total is too wide, it removes columns by
        /// hide priority. Finally it shares any spare width across resizable columns in proportion
        /// to their factors. The list is changed in place.
        /// </summary>
        private void AutoFitColumns(int componentWidth, List<LapTimingColumn> columns)
        {
            decimal resizeFactorTotal = 0m;
            int baseColumnWidthTotal = 0;

            int maxHidePriority = 0;

            List<LapTimingColumn> columnsToRemove = new List<LapTimingColumn>();

            foreach (var column in columns)
            {
                // The tyre symbol column is dropped when the game does not report the front-left
                // outer tyre temperature capability. Removals are collected and applied after the
                // loop, because removing from a list inside its own foreach throws.
                if (column.Type == LapTimingColumnType.TyreSymbol && !this._lastGameCapabilities.HasFlag(GameCapabilities.TelemetryGameState_TyreFrontLeft_Temp_Outer))
                {
                    columnsToRemove.Add(column);
                    continue;
                }

                baseColumnWidthTotal += column.BaseWidth;
                resizeFactorTotal += column.ResizeFactor;
                // Clears any adjustment left from an earlier fit, so a column skipped below keeps
                // width 0 extra.
                column.SetWidthAdjustment(0);

                if (column.HidePriority > maxHidePriority) { maxHidePriority = column.HidePriority; }
            }

            if (columnsToRemove.Count > 0)
            {
                columnsToRemove.ForEach(e => { columns.Remove(e); });
            }

            // With no resizable columns, it returns before the hiding pass. Every remaining column
            // then keeps its base width, even if the total is wider than the component.
            if (resizeFactorTotal == 0) { return; }

            // Hides whole priority groups, highest first, until the base widths fit; priority 0 is
            // never reached. Example: base total 700, width 640, priorities up to 7. The
            // priority-7 columns go first, and the loop stops as soon as the total is 640 or less.
            if (maxHidePriority > 0 && baseColumnWidthTotal > componentWidth)
            {
                var hidePriority = maxHidePriority;

                while (hidePriority > 0)
                {
                    var toBeHidden = columns.Where(e => e.HidePriority == hidePriority).ToList();

                    if (toBeHidden.Count > 0)
                    {
                        toBeHidden.ForEach(c =>
                        {
                            baseColumnWidthTotal -= c.BaseWidth;
                            resizeFactorTotal -= c.ResizeFactor;

                            columns.Remove(c);
                        });
                    }

                    if (baseColumnWidthTotal <= componentWidth) { break; }

                    hidePriority -= 1;
                }
            }

            // Still negative only if hiding every nonzero priority was not enough; columns then
            // keep their base widths with zero adjustments.
            var widthForResize = componentWidth - baseColumnWidthTotal;
            if (widthForResize < 0) { return; }

            // Spare pixels per unit of resize factor, in decimal so the running product below
            // keeps fractions.
            var sizeResizeFactor = widthForResize / resizeFactorTotal;

            decimal factorMultiplierThusFar = 0;
            int totalWidthAdjust = 0;
            int thisAdjust;

            // Each adjustment is the truncated running total minus what was already given out.
            // This keeps truncation from building up across columns. Example: 10 spare pixels,
            // factors 1, 1 and 2, 2.5 per unit. The running totals 2.5, 5 and 10 truncate to 2, 5
            // and 10, giving adjustments 2, 3 and 5, which sum to 10.
            foreach (var column in columns)
            {
                if (column.ResizeFactor == 0) { continue; }
                factorMultiplierThusFar += column.ResizeFactor;
                thisAdjust = (int)((factorMultiplierThusFar * sizeResizeFactor) - totalWidthAdjust);
                column.SetWidthAdjustment(thisAdjust);
                totalWidthAdjust += thisAdjust;
            }
        }

        /// <summary>
        /// Picks the column set by orientation; a square component counts as landscape.
        /// </summary>
        public List<LapTimingColumn> LoadDefault(GameInterfaces gameInterface, SessionTypes sessionType, RaceStates raceState)
        {
            if (Width >= Height)
            {
                return LoadDefault_Landscape(gameInterface, sessionType, raceState);
            }

            return LoadDefault_Portrait(gameInterface, sessionType, raceState);
        }

        /// <summary>
        /// Landscape sets show full sector times with a gap column after each. Each local function
        /// builds new column objects, because AutoFitColumns removes entries and sets width
        /// adjustments on the list it gets.
        /// </summary>
        private List<LapTimingColumn> LoadDefault_Landscape(GameInterfaces gameInterface, SessionTypes sessionType, RaceStates raceState)
        {
            // While on track, practice compares each lap and sector with the previous lap.
            List<LapTimingColumn> LoadPractice_OnTrack()
            {
                return new List<LapTimingColumn>
                {
                    new LapTimingColumn(LapTimingColumnType.LapNumber,      Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTime,        Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTimeGap_Previous,  Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S1Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S1Gap_Previous,       Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S2Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S2Gap_Previous,       Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S3Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S3Gap_Previous,       Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.TopSpeed,       Scale, 4),
                    new LapTimingColumn(LapTimingColumnType.PeakRPM,        Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.TopGear,        Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.FullThrottlePct, Scale, 6),

                    new LapTimingColumn(LapTimingColumnType.PitInOrOut,     Scale, 7),
                    new LapTimingColumn(LapTimingColumnType.TyreSymbol,     Scale, 3),
                };
            }

            // Once finished, practice compares with the best lap instead of the previous one.
            List<LapTimingColumn> LoadPractice_Finished()
            {
                return new List<LapTimingColumn>()
                {
                    new LapTimingColumn(LapTimingColumnType.LapNumber,      Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTime,        Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTimeGap_Best,      Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S1Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S1Gap_Best,           Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S2Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S2Gap_Best,           Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S3Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S3Gap_Best,           Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.TopSpeed,       Scale, 4),
                    new LapTimingColumn(LapTimingColumnType.PeakRPM,        Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.TopGear,        Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.FullThrottlePct, Scale, 6),

                    new LapTimingColumn(LapTimingColumnType.PitInOrOut,     Scale, 7),
                    new LapTimingColumn(LapTimingColumnType.TyreSymbol,     Scale, 3),
                };
            }

            // Qualifying shows the lap gap to best with the same third argument as lap number and
            // time, and orders the later columns differently from practice.
            List<LapTimingColumn> LoadQualifying_OnTrack()
            {
                return new List<LapTimingColumn>()
                {
                    new LapTimingColumn(LapTimingColumnType.LapNumber,      Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTime,        Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTimeGap_Best,  Scale, 0),

                    new LapTimingColumn(LapTimingColumnType.S1Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S1Gap_Best,           Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S2Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S2Gap_Best,           Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S3Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S3Gap_Best,           Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.TopSpeed,       Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.PeakRPM,        Scale, 6),
                    new LapTimingColumn(LapTimingColumnType.TopGear,        Scale, 6),
                    new LapTimingColumn(LapTimingColumnType.FullThrottlePct, Scale, 5),

                    new LapTimingColumn(LapTimingColumnType.PitInOrOut,     Scale, 4),
                    new LapTimingColumn(LapTimingColumnType.TyreSymbol,     Scale, 3),
                };
            }

            // Same column list as LoadQualifying_OnTrack.
            List<LapTimingColumn> LoadQualifying_Finished()
            {
                return new List<LapTimingColumn>()
                {
                    new LapTimingColumn(LapTimingColumnType.LapNumber,      Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTime,        Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTimeGap_Best,  Scale, 0),

                    new LapTimingColumn(LapTimingColumnType.S1Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S1Gap_Best,           Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S2Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S2Gap_Best,           Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S3Time_Full,          Scale, 1),
                    new LapTimingColumn(LapTimingColumnType.S3Gap_Best,           Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.TopSpeed,       Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.PeakRPM,        Scale, 6),
                    new LapTimingColumn(LapTimingColumnType.TopGear,        Scale, 6),
                    new LapTimingColumn(LapTimingColumnType.FullThrottlePct, Scale, 5),

                    new LapTimingColumn(LapTimingColumnType.PitInOrOut,     Scale, 4),
                    new LapTimingColumn(LapTimingColumnType.TyreSymbol,     Scale, 3),
                };
            }

            // Race layouts reuse the qualifying lists unchanged.
            List<LapTimingColumn> LoadRace_OnTrack() { return LoadQualifying_OnTrack(); }

            List<LapTimingColumn> LoadRace_Finished() { return LoadQualifying_Finished(); }

            // NASCAR race and qualifying sessions choose by race state. Any other session type
            // falls through to the practice lists, again by race state.
            if (sessionType == SessionTypes.NASCAR_Race && raceState <= RaceStates.Racing)
            {
                return LoadRace_OnTrack();
            }

            else if (sessionType == SessionTypes.NASCAR_Race && raceState >= RaceStates.Finished)
            {
                return LoadRace_Finished();
            }

            else if (sessionType == SessionTypes.NASCAR_Qualify && raceState <= RaceStates.Racing)
            {
                return LoadQualifying_OnTrack();
            }

            else if (sessionType == SessionTypes.NASCAR_Qualify && raceState >= RaceStates.Finished)
            {
                return LoadQualifying_Finished();
            }

            else if (raceState <= RaceStates.Racing)
            {
                return LoadPractice_OnTrack();
            }

            else if (raceState >= RaceStates.Finished)
            {
                return LoadPractice_Finished();
            }

            // Reached only by a race state ordered strictly between Racing and Finished.
            return LoadPractice_OnTrack();
        }

        /// <summary>
        /// Portrait sets replace full sector times and per-sector gaps with short sector times to
        /// save width. Branch selection matches the landscape method.
        /// </summary>
        private List<LapTimingColumn> LoadDefault_Portrait(GameInterfaces gameInterface, SessionTypes sessionType, RaceStates raceState)
        {
            List<LapTimingColumn> LoadPractice_OnTrack()
            {
                return new List<LapTimingColumn>()
                {
                    new LapTimingColumn(LapTimingColumnType.LapNumber,                      Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTime,                        Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTimeGap_Previous,            Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S1Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.S2Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.S3Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.TopSpeed,                          Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.PeakRPM,                           Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.TopGear,                           Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.FullThrottlePct,                   Scale, 5),

                    new LapTimingColumn(LapTimingColumnType.PitInOrOut,                          Scale, 4),
                    new LapTimingColumn(LapTimingColumnType.TyreSymbol,                          Scale, 3),
                };
            }

            List<LapTimingColumn> LoadPractice_Finished()
            {
                return new List<LapTimingColumn>()
                {
                    new LapTimingColumn(LapTimingColumnType.LapNumber,                      Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTime,                        Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTimeGap_Best,                Scale, 2),

                    new LapTimingColumn(LapTimingColumnType.S1Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.S2Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.S3Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.TopSpeed,                          Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.PeakRPM,                           Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.TopGear,                           Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.FullThrottlePct,                   Scale, 5),

                    new LapTimingColumn(LapTimingColumnType.PitInOrOut,                          Scale, 4),
                    new LapTimingColumn(LapTimingColumnType.TyreSymbol,                          Scale, 3),
                };
            }

            // Unlike the finished list, portrait qualifying on track has no speed, RPM, gear or
            // throttle columns, and uses 3 and 2 for the last two columns.
            List<LapTimingColumn> LoadQualifying_OnTrack()
            {
                return new List<LapTimingColumn>()
                {
                    new LapTimingColumn(LapTimingColumnType.LapNumber,                      Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTime,                        Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTimeGap_Best,                Scale, 0),

                    new LapTimingColumn(LapTimingColumnType.S1Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.S2Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.S3Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.PitInOrOut,                          Scale, 3),
                    new LapTimingColumn(LapTimingColumnType.TyreSymbol,                          Scale, 2),
                };
            }

            List<LapTimingColumn> LoadQualifying_Finished()
            {
                return new List<LapTimingColumn>()
                {
                    new LapTimingColumn(LapTimingColumnType.LapNumber,                      Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTime,                        Scale, 0),
                    new LapTimingColumn(LapTimingColumnType.LapTimeGap_Best,                Scale, 0),

                    new LapTimingColumn(LapTimingColumnType.S1Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.S2Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.S3Time_Short,                   Scale, 1),

                    new LapTimingColumn(LapTimingColumnType.TopSpeed,                          Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.PeakRPM,                           Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.TopGear,                           Scale, 5),
                    new LapTimingColumn(LapTimingColumnType.FullThrottlePct,                   Scale, 5),

                    new LapTimingColumn(LapTimingColumnType.PitInOrOut,                          Scale, 4),
                    new LapTimingColumn(LapTimingColumnType.TyreSymbol,                          Scale, 3),
                };
            }

            List<LapTimingColumn> LoadRace_OnTrack() { return LoadQualifying_OnTrack(); }

            List<LapTimingColumn> LoadRace_Finished() { return LoadQualifying_Finished(); }

            if (sessionType == SessionTypes.NASCAR_Race && raceState <= RaceStates.Racing)
            {
                return LoadRace_OnTrack();
            }

            else if (sessionType == SessionTypes.NASCAR_Race && raceState >= RaceStates.Finished)
            {
                return LoadRace_Finished();
            }

            else if (sessionType == SessionTypes.NASCAR_Qualify && raceState <= RaceStates.Racing)
            {
                return LoadQualifying_OnTrack();
            }

            else if (sessionType == SessionTypes.NASCAR_Qualify && raceState >= RaceStates.Finished)
            {
                return LoadQualifying_Finished();
            }

            else if (raceState <= RaceStates.Racing)
            {
                return LoadPractice_OnTrack();
            }

            else if (raceState >= RaceStates.Finished)
            {
                return LoadPractice_Finished();
            }

            return LoadPractice_OnTrack();
        }

        /// <summary>
        /// Returns a new list holding one column of each listed type in a fixed order, all with 0
        /// as the third argument.
        /// </summary>
        public List<LapTimingColumn> LoadAll()
        {
            var columns = new List<LapTimingColumn>();

            columns.Clear();

            columns.Add(new LapTimingColumn(LapTimingColumnType.LapNumber, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.LapTime, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.LapTimeGap_Best, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.LapTimeGap_Previous, Scale, 0));

            columns.Add(new LapTimingColumn(LapTimingColumnType.S1Time_Full, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.S1Gap_Best, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.S1Gap_Previous, Scale, 0));

            columns.Add(new LapTimingColumn(LapTimingColumnType.S2Time_Full, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.S2Gap_Best, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.S2Gap_Previous, Scale, 0));

            columns.Add(new LapTimingColumn(LapTimingColumnType.S3Time_Full, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.S3Gap_Best, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.S3Gap_Previous, Scale, 0));

            columns.Add(new LapTimingColumn(LapTimingColumnType.S1Time_Short, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.S2Time_Short, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.S3Time_Short, Scale, 0));

            columns.Add(new LapTimingColumn(LapTimingColumnType.TopSpeed, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.PeakRPM, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.TopGear, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.PitInOrOut, Scale, 0));
            columns.Add(new LapTimingColumn(LapTimingColumnType.TyreSymbol, Scale, 0));

            return columns;
        }

        /// <summary>
        /// Prefers a saved layout for the session and falls back to the defaults. The saved layout
        /// comes from ComponentParams: one dictionary for states up to Racing, another for later
        /// states, each mapping session type to a layout Guid. A null game interface yields an
        /// empty list, which is what the constructor's first build gets.
        /// </summary>
        public List<LapTimingColumn> GetColumnLayout(GameInterfaces? gameInterface, SessionTypes sessionType, RaceStates raceState, decimal scale)
        {
            var columns = new List<LapTimingColumn>();

            if (gameInterface == null) { return columns; }

            try
            {
                var layoutGuidDict = raceState <= RaceStates.Racing ? ComponentParams.Layout_Racing : ComponentParams.Layout_Finished;
                // A missing dictionary or session entry gives a null Guid, which leads to the
                // defaults.
                var optionLayoutGuid = layoutGuidDict != null && layoutGuidDict.ContainsKey(sessionType) ? layoutGuidDict[sessionType] : (Guid?)null;

                if (optionLayoutGuid.HasValue && ComponentParams.Layouts.ContainsKey(optionLayoutGuid.Value))
                {
                    var layout = ComponentParams.Layouts[optionLayoutGuid.Value];

                    if (layout?.Columns != null)
                    {
                        // Saved columns are built in SortID order, with the scale argument and 0.
                        // The defaults use the Scale property instead of the scale argument.
                        foreach (var column in layout.Columns.OrderBy(e => e.SortID))
                        {
                            columns.Add(new LapTimingColumn(column.ColumnType, scale, 0));
                        }
                    }
                }

                // A layout that is missing or has no columns also falls back to the defaults.
                if (columns.Count == 0)
                {
                    columns = LoadDefault(gameInterface.Value, sessionType, raceState);
                }

                return columns;
            }
            catch (Exception)
            {
                return LoadDefault(gameInterface.Value, sessionType, raceState);
            }
        }

        #endregion

        #region ILayoutEntity

        /// <summary>
        /// Resets every row and recounts the visible rows. The scroll range is recomputed only if
        /// the count changed. Unlike Update, it never auto-scrolls.
        /// </summary>
        public void Reset()
        {
            int visibleRows = 0;

            var lines = this.LapTimingLines;
            int count = lines.Count;
            for (int i = 0; i < count; i++)
            {
                lines[i].Reset();
                if (!lines[i].IsHidden) { visibleRows++; }
            }

            if (visibleRows != _lastVisibleRowCount)
            {
                UpdateScrollLimits(visibleRows);
            }
        }

        /// <summary>
        /// The first call always rebuilds, because _lastGameInterface starts null. Later calls
        /// rebuild only when the interface, session type or race state differs from the cached
        /// values. Capabilities are stored only at that point.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            if (_lastGameInterface == null || telemetry.GameInterface != _lastGameInterface.Value || telemetry.SessionInfo.SessionType != _lastSessionType || telemetry.SessionInfo.RaceState != _lastRaceState)
            {
                _lastGameInterface = telemetry.GameInterface;
                _lastGameCapabilities = telemetry.GameCapabilities;
                _lastSessionType = telemetry.SessionInfo.SessionType;
                _lastRaceState = telemetry.SessionInfo.RaceState;
                CreateComponentLayout();
            }

            // This interface gets its layout, but its rows are not updated and the scroll range is
            // not recounted.
            if (_lastGameInterface == GameInterfaces.PCARS_MOBILE) { return; }

            var visibleRows = 0;

            var lines = this.LapTimingLines;
            int count = lines.Count;
            // Every row receives telemetry, hidden ones too, so a row can make itself visible;
            // visibility is counted after each row's update.
            for (int i = 0; i < count; i++)
            {
                lines[i].Update(telemetry);
                if (!lines[i].IsHidden) { visibleRows++; }
            }

            // Recomputing only on a change in the count keeps the scroll limit in step without
            // work on every frame.
            if (visibleRows != _lastVisibleRowCount)
            {
                UpdateScrollLimits(visibleRows);

                if (_autoScroll && EditMode == ComponentEditMode.None)
                {
                    // Passes twice the scaled row height; skipped while the component is in any
                    // edit mode.
                    SetRuntime_ScrollToBottom(_scaledRowHeight * 2);
                }
            }
        }

        /// <summary>
        /// Replaces the base Render with a fixed draw order: background, then rows shifted up by
        /// ScrollY, then the header at the unscrolled offset. Rows scrolled up under the header are
        /// therefore covered by it.
        /// </summary>
        public new void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (this.IsHidden) { return; }

            // The list reference is read once, so a rebuild during this frame does not mix old and
            // new rows.
            var lines = LapTimingLines;

            var offsetX = this.X;
            var offsetY = this.Y;

            var scrollY = this.ScrollY;

            _background.Render(canvas, offsetX, offsetY);

            int count = lines.Count;
            for (int i = 0; i < count; i++)
            {
                lines[i].Render(canvas, offsetX, offsetY - scrollY);
            }

            _header.Render(canvas, offsetX, offsetY);

            // Runs the base component's drawing at the same unscrolled offset, after this
            // component's own entities.
            base.Render(canvas, offsetX, offsetY);
        }

        #endregion
    }
}
