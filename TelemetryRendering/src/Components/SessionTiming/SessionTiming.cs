using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

using TelemetryEngine.Telemetry;

using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;

namespace TelemetryRendering.Components.SessionTiming
{
    /// <summary>
    /// Scrollable timing table of the session, one row per driver. The driver order comes from the
    /// shared SessionTimingSorter: the running order in race sessions, the best laps otherwise.
    /// Rows are built once per layout change, and only rows with a driver count towards the scroll
    /// height.
    /// </summary>
    public class SessionTiming : ComponentBase<TelemetryRendering.Layouts.ComponentParams.SessionTimingParams>, IComponent, IComponentWithHelpers
    {
        #region Fields

        /// <summary>
        /// One row per slot of Telemetry.RaceOrder.
        /// </summary>
        private const int MaxDrivers = 64;

        /// <summary>
        /// Stays null until the first telemetry arrives. While it is null, GetColumnLayout returns
        /// no columns.
        /// </summary>
        private GameInterfaces? _lastGameInterface = null;
        private GameCapabilities _lastGameCapabilities;
        private SessionTypes _lastSessionType;
        private RaceStates _lastRaceState;

        private BackgroundEntity _background;
        private SessionTimingHeaderLine _header;

        private int _scaledHeaderHeight = 32;
        private int _scaledRowHeight = 40;

        /// <summary>
        /// Starts at -1 so the first real count of visible rows never matches it and always
        /// triggers a scroll-limit update.
        /// </summary>
        private int _lastVisibleRowCount = -1;

        List<SessionTimingLine> _backingStore_SessionTimingLines = new List<SessionTimingLine>();

        #region Thread Locking

        private object _linesLock = new object();
        #endregion

        #endregion

        #region Properties

        protected override int DefaultWidth => 640;
        protected override int DefaultHeight => 480;

        public string Editor_ComponentName => Strings.PageComponentTypes_SessionTiming;
        protected override bool LockAspect => false;
        public override SKSize? Editor_MinSize { get; } = new SKSize(128, 128);
        public override SKSize? Editor_MaxSize { get; }

        /// <summary>
        /// The lock guards only the swap of the list reference, so the list is replaced as a whole
        /// and never changed in place.
        /// </summary>
        private List<SessionTimingLine> SessionTimingLines { get { lock (_linesLock) { return _backingStore_SessionTimingLines; } } }

        #endregion

        public SessionTiming(TelemetryRendering.Layouts.PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        #region Internals

        protected override void CreateComponentLayout()
        {
            _scaledHeaderHeight = (int)(32 * Scale);
            _scaledRowHeight = (int)(40 * Scale);

            _background = new BackgroundEntity(0, 0, this.Width, this.Height, Skins.Timing_BG_Row);

            var columns = GetColumnLayout(_lastGameInterface, _lastSessionType, _lastRaceState, Scale);
            AutoFitColumns((int)Width, columns);

            int currentX = 0, currentY = 0;

            _header = new SessionTimingHeaderLine(currentX, currentY, (int)Width, _scaledHeaderHeight, Anchor.None, columns, Scale);
            // The extra 1 leaves a one-pixel gap below the header. Rows are spaced the same way.
            currentY += _scaledHeaderHeight + 1;

            var lines = new List<SessionTimingLine>();
            for (int i = 0; i < MaxDrivers; i++)
            {
                lines.Add(new SessionTimingLine(currentX, currentY, (int)Width, i, Anchor.None, _scaledRowHeight, columns, Scale));
                currentY += _scaledRowHeight + 1;
            }

            lock (_linesLock)
            {
                _backingStore_SessionTimingLines = lines;
            }

            this.Elements = new List<ILayoutEntity>();

            // Every row starts hidden until drivers arrive.
            UpdateScrollLimits(0);
        }

        /// <summary>
        /// The scroll range is the content height minus the component height, and never less than
        /// zero.
        /// </summary>
        private void UpdateScrollLimits(int visibleRowCount)
        {
            _lastVisibleRowCount = visibleRowCount;

            int totalHeight = _scaledHeaderHeight + 1 + (visibleRowCount * (_scaledRowHeight + 1));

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
        /// Fits the columns to the width as LapTiming does: the tyre column goes when the game
        /// gives no tyre data, whole hide-priority groups go (highest number first) while the base
        /// widths overflow, and any spare width is shared by ResizeFactor.
        /// </summary>
        private void AutoFitColumns(int componentWidth, List<SessionTimingColumn> columns)
        {
            decimal resizeFactorTotal = 0m;
            int baseColumnWidthTotal = 0;

            int maxHidePriority = 0;

            List<SessionTimingColumn> columnsToRemove = new List<SessionTimingColumn>();

            foreach (var column in columns)
            {
                if (column.Type == SessionTimingColumnType.TyreSymbol && !this._lastGameCapabilities.HasFlag(GameCapabilities.TelemetryGameState_TyreFrontLeft_Temp_Outer))
                {
                    columnsToRemove.Add(column);
                    continue;
                }

                baseColumnWidthTotal += column.BaseWidth;
                resizeFactorTotal += column.ResizeFactor;
                column.SetWidthAdjustment(0);

                if (column.HidePriority > maxHidePriority) { maxHidePriority = column.HidePriority; }
            }

            columnsToRemove.ForEach(e => { columns.Remove(e); });

            if (maxHidePriority > 0 && baseColumnWidthTotal > componentWidth)
            {
                var hidePriority = maxHidePriority;

                while (hidePriority > 0)
                {
                    var toBeHidden = columns.Where(e => e.HidePriority == hidePriority).ToList();

                    toBeHidden.ForEach(c =>
                    {
                        baseColumnWidthTotal -= c.BaseWidth;
                        resizeFactorTotal -= c.ResizeFactor;

                        columns.Remove(c);
                    });

                    if (baseColumnWidthTotal <= componentWidth) { break; }

                    hidePriority -= 1;
                }
            }

            // With no resizable columns left, or no spare width, the columns keep their base
            // widths.
            var widthForResize = componentWidth - baseColumnWidthTotal;
            if (resizeFactorTotal <= 0 || widthForResize <= 0) { return; }

            var sizeResizeFactor = widthForResize / resizeFactorTotal;

            decimal factorMultiplierThusFar = 0;
            int totalWidthAdjust = 0;
            int thisAdjust;

            foreach (var column in columns)
            {
                if (column.ResizeFactor == 0) { continue; }
                factorMultiplierThusFar += column.ResizeFactor;
                // Each adjustment is the running target minus what has been handed out so far, so
                // truncation errors don't build up.
                thisAdjust = (int)((factorMultiplierThusFar * sizeResizeFactor) - totalWidthAdjust);
                column.SetWidthAdjustment(thisAdjust);
                totalWidthAdjust += thisAdjust;
            }
        }

        /// <summary>
        /// Race-type sessions are the ones the sorter keeps in running order, plus NASCAR races.
        /// </summary>
        private static bool IsRaceSession(SessionTypes sessionType)
        {
            return sessionType == SessionTypes.Race
                || sessionType == SessionTypes.Practice_Q_Heat
                || sessionType == SessionTypes.Q_Heat_Race
                || sessionType == SessionTypes.NASCAR_Race;
        }

        /// <summary>
        /// A square component counts as landscape; portrait sets use the short driver name and
        /// short sector times. The third argument of each column is its hide priority: 0 is always
        /// kept, higher numbers are hidden first.
        /// </summary>
        public List<SessionTimingColumn> LoadDefault(GameInterfaces gameInterface, SessionTypes sessionType, RaceStates raceState)
        {
            bool bPortrait = Width < Height;
            bool bFinished = raceState > RaceStates.Racing;

            var driverName = bPortrait ? SessionTimingColumnType.DriverNameShort : SessionTimingColumnType.DriverName;
            var s1 = bPortrait ? SessionTimingColumnType.S1Time_Short : SessionTimingColumnType.S1Time_Full;
            var s2 = bPortrait ? SessionTimingColumnType.S2Time_Short : SessionTimingColumnType.S2Time_Full;
            var s3 = bPortrait ? SessionTimingColumnType.S3Time_Short : SessionTimingColumnType.S3Time_Full;

            if (IsRaceSession(sessionType) && !bFinished)
            {
                return new List<SessionTimingColumn>
                {
                    new SessionTimingColumn(SessionTimingColumnType.GSBIndicator,        Scale, 0),
                    new SessionTimingColumn(SessionTimingColumnType.Position_Overall,    Scale, 0),
                    new SessionTimingColumn(driverName,                                  Scale, 0),
                    new SessionTimingColumn(SessionTimingColumnType.CarRaceNumber,       Scale, 5),
                    new SessionTimingColumn(SessionTimingColumnType.CarClass_Short,      Scale, 6),
                    new SessionTimingColumn(SessionTimingColumnType.GapLeader,           Scale, 1),
                    new SessionTimingColumn(SessionTimingColumnType.GapAhead,            Scale, 1),
                    new SessionTimingColumn(SessionTimingColumnType.LastLapTime,         Scale, 2),
                    new SessionTimingColumn(SessionTimingColumnType.FastestLapTime,      Scale, 3),
                    new SessionTimingColumn(SessionTimingColumnType.PositionsGainedLost, Scale, 4),
                    new SessionTimingColumn(SessionTimingColumnType.PenaltyTime,         Scale, 4),
                    new SessionTimingColumn(SessionTimingColumnType.InPits,              Scale, 3),
                    new SessionTimingColumn(SessionTimingColumnType.TyreSymbol,          Scale, 3),
                };
            }

            if (IsRaceSession(sessionType))
            {
                return new List<SessionTimingColumn>
                {
                    new SessionTimingColumn(SessionTimingColumnType.GSBIndicator,        Scale, 0),
                    new SessionTimingColumn(SessionTimingColumnType.Position_Overall,    Scale, 0),
                    new SessionTimingColumn(driverName,                                  Scale, 0),
                    new SessionTimingColumn(SessionTimingColumnType.CarRaceNumber,       Scale, 4),
                    new SessionTimingColumn(SessionTimingColumnType.LapsCompleted,       Scale, 2),
                    new SessionTimingColumn(SessionTimingColumnType.RaceTime,            Scale, 1),
                    new SessionTimingColumn(SessionTimingColumnType.GapLeader,           Scale, 1),
                    new SessionTimingColumn(SessionTimingColumnType.FastestLapTime,      Scale, 2),
                    new SessionTimingColumn(SessionTimingColumnType.PositionsGainedLost, Scale, 3),
                    new SessionTimingColumn(SessionTimingColumnType.PenaltyTime,         Scale, 3),
                };
            }

            if (!bFinished)
            {
                return new List<SessionTimingColumn>
                {
                    new SessionTimingColumn(SessionTimingColumnType.GSBIndicator,        Scale, 0),
                    new SessionTimingColumn(SessionTimingColumnType.Position_Overall,    Scale, 0),
                    new SessionTimingColumn(driverName,                                  Scale, 0),
                    new SessionTimingColumn(SessionTimingColumnType.CarClass_Short,      Scale, 6),
                    new SessionTimingColumn(SessionTimingColumnType.FastestLapTime,      Scale, 0),
                    new SessionTimingColumn(SessionTimingColumnType.FastestLapTimeGap,   Scale, 1),
                    new SessionTimingColumn(SessionTimingColumnType.LastLapTime,         Scale, 2),
                    new SessionTimingColumn(s1,                                          Scale, 4),
                    new SessionTimingColumn(s2,                                          Scale, 4),
                    new SessionTimingColumn(s3,                                          Scale, 4),
                    new SessionTimingColumn(SessionTimingColumnType.LapsCompleted,       Scale, 5),
                    new SessionTimingColumn(SessionTimingColumnType.InPits,              Scale, 3),
                    new SessionTimingColumn(SessionTimingColumnType.TyreSymbol,          Scale, 3),
                };
            }

            return new List<SessionTimingColumn>
            {
                new SessionTimingColumn(SessionTimingColumnType.GSBIndicator,        Scale, 0),
                new SessionTimingColumn(SessionTimingColumnType.Position_Overall,    Scale, 0),
                new SessionTimingColumn(driverName,                                  Scale, 0),
                new SessionTimingColumn(SessionTimingColumnType.FastestLapTime,      Scale, 0),
                new SessionTimingColumn(SessionTimingColumnType.FastestLapTimeGap,   Scale, 1),
                new SessionTimingColumn(SessionTimingColumnType.FastestLapNumber,    Scale, 2),
                new SessionTimingColumn(SessionTimingColumnType.LapsCompleted,       Scale, 3),
                new SessionTimingColumn(s1,                                          Scale, 4),
                new SessionTimingColumn(s2,                                          Scale, 4),
                new SessionTimingColumn(s3,                                          Scale, 4),
            };
        }

        /// <summary>
        /// A saved layout is picked from the racing or finished set, which depends on the race
        /// state: the one for the session type, else the one stored under SessionTypes.Default.
        /// Guid.Empty ("use default"), an unknown id or an empty column list falls back to the
        /// built-in default, as does any exception.
        /// </summary>
        public List<SessionTimingColumn> GetColumnLayout(GameInterfaces? gameInterface, SessionTypes sessionType, RaceStates raceState, decimal scale)
        {
            var columns = new List<SessionTimingColumn>();

            if (gameInterface == null) { return columns; }

            try
            {
                var layoutGuidDict = raceState <= RaceStates.Racing ? ComponentParams?.Layout_Racing : ComponentParams?.Layout_Finished;
                var layouts = ComponentParams?.Layouts;

                Guid? optionLayoutGuid = null;
                if (layoutGuidDict != null && layouts != null)
                {
                    foreach (var key in new[] { sessionType, SessionTypes.Default })
                    {
                        if (layoutGuidDict.ContainsKey(key) && layoutGuidDict[key] != Guid.Empty && layouts.ContainsKey(layoutGuidDict[key]))
                        {
                            optionLayoutGuid = layoutGuidDict[key];
                            break;
                        }
                    }
                }

                if (optionLayoutGuid.HasValue)
                {
                    var layout = layouts[optionLayoutGuid.Value];

                    if (layout?.Columns != null)
                    {
                        // The saved columns are placed in SortID order, and every one gets hide
                        // priority 0.
                        foreach (var column in layout.Columns.OrderBy(e => e.SortID))
                        {
                            columns.Add(new SessionTimingColumn(column.ColumnType, scale, 0));
                        }
                    }
                }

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

        public void Reset()
        {
            var lines = this.SessionTimingLines;
            int count = lines.Count;
            for (int i = 0; i < count; i++)
            {
                lines[i].Reset();
            }

            if (_lastVisibleRowCount != 0)
            {
                UpdateScrollLimits(0);
            }
        }

        /// <summary>
        /// Without the shared helpers the drivers are shown in the running order.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            Update(telemetry, null);
        }

        /// <summary>
        /// A change of game, session type or race state rebuilds every row and column. The drivers
        /// are then given to the rows in the sorter's order; empty slots are skipped, so the rows
        /// with a driver are always the top ones.
        /// </summary>
        public void Update(Telemetry telemetry, ComponentHelpers.ComponentHelpers helpers)
        {
            if (telemetry?.SessionInfo == null) { return; }

            if (_lastGameInterface == null || telemetry.GameInterface != _lastGameInterface.Value || telemetry.SessionInfo.SessionType != _lastSessionType || telemetry.SessionInfo.RaceState != _lastRaceState)
            {
                _lastGameInterface = telemetry.GameInterface;
                _lastGameCapabilities = telemetry.GameCapabilities;
                _lastSessionType = telemetry.SessionInfo.SessionType;
                _lastRaceState = telemetry.SessionInfo.RaceState;
                CreateComponentLayout();
            }

            var order = helpers?.SessionTimingSorter?.ToFastestLapOrder() ?? telemetry.RaceOrder;
            var drivers = order == null ? new List<TelemetryEngine.Telemetry.Driver>() : order.Where(e => e != null).ToList();

            // The fastest session best of all drivers marks the fastest lap and is the reference
            // of the best-lap gaps.
            decimal sessionFastestLapTime = 0;
            foreach (var driver in drivers)
            {
                var lapTime = driver.SessionBestLap?.LapTime ?? 0;
                if (lapTime > 0 && (sessionFastestLapTime <= 0 || lapTime < sessionFastestLapTime))
                {
                    sessionFastestLapTime = lapTime;
                }
            }

            var lines = this.SessionTimingLines;
            int count = lines.Count;
            for (int i = 0; i < count; i++)
            {
                lines[i].Update(i < drivers.Count ? drivers[i] : null, sessionFastestLapTime);
            }

            int visibleRows = Math.Min(drivers.Count, count);
            if (visibleRows != _lastVisibleRowCount)
            {
                UpdateScrollLimits(visibleRows);
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (this.IsHidden) { return; }

            // The list is fetched once so that a rebuild during drawing can't mix rows from two
            // layouts.
            var lines = SessionTimingLines;

            var offsetX = this.X;
            var offsetY = this.Y;

            var scrollY = this.ScrollY;

            _background.Render(canvas, offsetX, offsetY);

            int count = lines.Count;
            for (int i = 0; i < count; i++)
            {
                // Only the rows are shifted by the scroll offset. The background and the header
                // stay fixed.
                lines[i].Render(canvas, offsetX, offsetY - scrollY);
            }

            // The header is drawn after the rows so that rows scrolled up beneath it are covered.
            _header.Render(canvas, offsetX, offsetY);

            base.Render(canvas, offsetX, offsetY);
        }

        #endregion
    }
}
