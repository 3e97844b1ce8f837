using System.Collections.Generic;
using System.Globalization;

using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;

using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.SessionTiming
{
    /// <summary>
    /// One row of the session timing table, showing the driver SessionTiming puts at this row's
    /// place in the order. A row without a driver is hidden.
    /// </summary>
    public class SessionTimingLine : ComponentBase<EmptyParams>
    {
        #region Fields

        private List<SessionTimingColumn> _columns;

        /// <summary>
        /// One cell per column, in column order.
        /// </summary>
        private List<ILayoutTextEntity> _cells = new List<ILayoutTextEntity>();

        /// <summary>
        /// Zero-based place of the row in the table; it picks the alternating row colour.
        /// </summary>
        private int _rowIndex;

        #endregion

        #region Properties

        protected override int DefaultWidth => 640;
        protected override int DefaultHeight => 40;
        protected override bool LockAspect => false;

        #endregion

        /// <summary>
        /// Takes the columns already fitted to the width; the cells are laid out left to right from
        /// x = 0 of this line. The row starts hidden until a driver is given to it.
        /// </summary>
        public SessionTimingLine(int x, int y, int width, int rowIndex, Anchor anchor, int rowHeight, List<SessionTimingColumn> columns, decimal scale)
            : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor) { Scale = scale })
        {
            _rowIndex = rowIndex;
            _columns = columns ?? new List<SessionTimingColumn>();

            CreateComponentLayout();

            IsHidden = true;
        }

        #region Internals

        protected override void CreateComponentLayout()
        {
            // Nothing is built until the constructor has stored the columns.
            if (_columns == null)
            {
                Elements = new List<ILayoutEntity>();
                return;
            }

            var elements = new List<ILayoutEntity>
            {
                new BackgroundEntity(0, 0, Width, Height, _rowIndex % 2 == 0 ? Skins.Timing_BG_Row : Skins.Timing_BG_RowAlternate)
            };

            _cells = new List<ILayoutTextEntity>();

            int currentX = 0;
            foreach (var column in _columns)
            {
                ILayoutTextEntity cell;
                if (column.Type == SessionTimingColumnType.TyreSymbol)
                {
                    cell = new TyreSymbolEntity(currentX, 0, column.Width, Height, (float)Scale, TextEntity.Font_Default, 14);
                }
                else
                {
                    var text = new TextEntity(currentX, 0, column.Width, Height, (float)Scale, TextFontTypes.Default, 18, column.Alignment, false);
                    text.Padding = new Padding(4, 0, 4, 0);
                    cell = text;
                }

                cell.TextColor = Skins.Timing_Text_Row;
                cell.Value = "";

                // The position number sits on its own dark box.
                if (column.Type == SessionTimingColumnType.Position_Overall)
                {
                    cell.BackgroundColor = Skins.Position_BG;
                }

                _cells.Add(cell);
                elements.Add(cell);

                currentX += column.Width;
            }

            Elements = elements;
        }

        /// <summary>
        /// Sector times of the last completed lap: full ones read like lap times ("0:32.456"),
        /// short ones are seconds to one decimal ("32.5"). No time shows nothing.
        /// </summary>
        private static string ToSectorString(decimal sectorTime, bool bShort)
        {
            if (sectorTime <= 0)
            {
                return "";
            }

            return bShort ? sectorTime.ToString("0.0", CultureInfo.InvariantCulture) : sectorTime.ToLapTimeString();
        }

        #endregion

        #region ILayoutEntity

        /// <summary>
        /// Clears every cell and hides the row.
        /// </summary>
        public void Reset()
        {
            IsHidden = true;

            foreach (var cell in _cells)
            {
                cell.Value = "";
                cell.TextColor = Skins.Timing_Text_Row;
            }
        }

        /// <summary>
        /// Shows driver on this row; null hides the row. sessionFastestLapTime is the fastest
        /// session best of all drivers (0 while nobody has one): the fastest lap is marked and the
        /// other best laps show their gap to it.
        /// </summary>
        public void Update(TelemetryEngine.Telemetry.Driver driver, decimal sessionFastestLapTime)
        {
            IsHidden = driver == null;
            if (driver == null) { return; }

            int position = driver.CurrentPosition;
            var bestLap = driver.SessionBestLap;
            var lastLap = driver.LastLap;

            for (int i = 0; i < _cells.Count; i++)
            {
                var cell = _cells[i];
                cell.TextColor = Skins.Timing_Text_Row;

                switch (_columns[i].Type)
                {
                    case SessionTimingColumnType.GSBIndicator:
                        // Gold, silver and bronze for the podium places.
                        cell.Value = "";
                        cell.BackgroundColor = position == 1 ? Skins.PositionBar_BG_Gold
                            : position == 2 ? Skins.PositionBar_BG_Silver
                            : position == 3 ? Skins.PositionBar_BG_Bronze
                            : Skins.PositionBar_BG_Other;
                        break;

                    case SessionTimingColumnType.Position_Overall:
                        cell.Value = position > 0 ? position.ToString() : "";
                        cell.TextColor = position == 1 ? Skins.Position_Text_Gold
                            : position == 2 ? Skins.Position_Text_Silver
                            : position == 3 ? Skins.Position_Text_Bronze
                            : Skins.Position_Text_LightBlue;
                        break;

                    case SessionTimingColumnType.DriverNameShort:
                        cell.Value = driver.DriverNameShort ?? "";
                        if (driver.IsPlayer) { cell.TextColor = Skins.Timing_Text_Focused; }
                        break;

                    case SessionTimingColumnType.DriverName:
                        cell.Value = driver.DriverName ?? "";
                        if (driver.IsPlayer) { cell.TextColor = Skins.Timing_Text_Focused; }
                        break;

                    case SessionTimingColumnType.CarName:
                        cell.Value = driver.Car?.CarName ?? "";
                        break;

                    case SessionTimingColumnType.CarClass_Full:
                        cell.Value = driver.Car?.ClassName ?? "";
                        break;

                    case SessionTimingColumnType.CarClass_Short:
                        cell.Value = driver.Car?.ClassShortName ?? "";
                        break;

                    case SessionTimingColumnType.CarRaceNumber:
                        cell.Value = driver.Car?.CarRaceNumber ?? "";
                        break;

                    case SessionTimingColumnType.FastestLapNumber:
                        cell.Value = bestLap != null && bestLap.LapNumber > 0 ? bestLap.LapNumber.ToString() : "";
                        break;

                    case SessionTimingColumnType.FastestLapTime:
                        cell.Value = bestLap != null && bestLap.LapTime > 0 ? bestLap.LapTime.ToLapTimeString() : "";
                        if (bestLap != null && bestLap.LapTime > 0 && bestLap.LapTime == sessionFastestLapTime)
                        {
                            cell.TextColor = Skins.Timing_Text_SB;
                        }
                        break;

                    case SessionTimingColumnType.FastestLapTimeGap:
                        // The holder of the fastest lap has no gap.
                        if (bestLap == null || bestLap.LapTime <= 0 || sessionFastestLapTime <= 0 || bestLap.LapTime == sessionFastestLapTime)
                        {
                            cell.Value = "";
                        }
                        else
                        {
                            cell.Value = (bestLap.LapTime - sessionFastestLapTime).ToGapTimeString();
                            cell.TextColor = Skins.Timing_Text_Gap;
                        }
                        break;

                    case SessionTimingColumnType.LapNumber:
                        cell.Value = driver.CurrentLapNum > 0 ? driver.CurrentLapNum.ToString() : "";
                        break;

                    case SessionTimingColumnType.LapsCompleted:
                        cell.Value = driver.LapsCompleted.ToString();
                        break;

                    case SessionTimingColumnType.LastLapTime:
                        cell.Value = lastLap.LapTime > 0 ? lastLap.LapTime.ToLapTimeString(lastLap.Invalid) : "";
                        cell.TextColor = lastLap.Invalid ? Skins.Timing_Text_Invalid : Skins.Timing_Text_Time;
                        break;

                    case SessionTimingColumnType.S1Time_Full:
                        cell.Value = ToSectorString(lastLap.Sector1Time, false);
                        break;
                    case SessionTimingColumnType.S2Time_Full:
                        cell.Value = ToSectorString(lastLap.Sector2Time, false);
                        break;
                    case SessionTimingColumnType.S3Time_Full:
                        cell.Value = ToSectorString(lastLap.Sector3Time, false);
                        break;
                    case SessionTimingColumnType.S1Time_Short:
                        cell.Value = ToSectorString(lastLap.Sector1Time, true);
                        break;
                    case SessionTimingColumnType.S2Time_Short:
                        cell.Value = ToSectorString(lastLap.Sector2Time, true);
                        break;
                    case SessionTimingColumnType.S3Time_Short:
                        cell.Value = ToSectorString(lastLap.Sector3Time, true);
                        break;

                    case SessionTimingColumnType.PenaltyTime:
                        cell.Value = driver.PenaltySeconds > 0 ? $"+{driver.PenaltySeconds}s" : "";
                        cell.TextColor = Skins.Timing_Text_Penalty;
                        break;

                    case SessionTimingColumnType.InPits:
                        cell.Value = driver.InPits ? "PIT" : "";
                        cell.TextColor = Skins.Timing_Text_PitInOut;
                        break;

                    case SessionTimingColumnType.TyreSymbol:
                        // The lap being driven gives the compound once it has one; until then the
                        // last lap's is shown.
                        cell.Value = (driver.CurrentLap.TyreSymbol ?? lastLap.TyreSymbol)?.Symbol ?? "";
                        break;

                    case SessionTimingColumnType.RaceTime:
                        cell.Value = driver.RaceTime > 0 ? driver.RaceTime.ToLapTimeString() : "";
                        break;

                    case SessionTimingColumnType.GapLeader:
                        cell.Value = position > 1 ? driver.DeltaRaceLeader.ToGapTimeString() : "";
                        cell.TextColor = Skins.Timing_Text_GapLeader;
                        break;

                    case SessionTimingColumnType.GapAhead:
                        // A car a lap or more ahead is shown in laps, e.g. "+1 L".
                        if (position <= 1)
                        {
                            cell.Value = "";
                        }
                        else if (driver.DeltaDriverAheadLaps < 0)
                        {
                            cell.Value = $"+{(int)-driver.DeltaDriverAheadLaps} L";
                        }
                        else
                        {
                            cell.Value = driver.DeltaDriverAhead.ToGapTimeString();
                        }
                        cell.TextColor = Skins.Timing_Text_Gap;
                        break;

                    case SessionTimingColumnType.PositionsGainedLost:
                        if (driver.StartingPosition <= 0 || position <= 0)
                        {
                            cell.Value = "";
                        }
                        else
                        {
                            // Starting 5th and running 3rd gives +2.
                            int gained = driver.StartingPosition - position;
                            cell.Value = gained > 0 ? $"+{gained}" : gained.ToString();
                            cell.TextColor = gained > 0 ? Skins.PositionGainLoss_Gain
                                : gained < 0 ? Skins.PositionGainLoss_Loss
                                : Skins.PositionGainLoss_None;
                        }
                        break;

                    case SessionTimingColumnType.TyreAgeSinceLastPitstop:
                        cell.Value = driver.TyreAge.ToString();
                        break;

                    case SessionTimingColumnType.GridRowNumber:
                        // Two cars to a grid row: 1st and 2nd start on row 1, 3rd on row 2.
                        cell.Value = driver.StartingPosition > 0 ? ((driver.StartingPosition + 1) / 2).ToString() : "";
                        break;
                }
            }
        }

        /// <summary>
        /// The row's own position is added to the offsets, so the caller passes the table's origin
        /// (shifted by its scroll).
        /// </summary>
        public new void Render(RenderLayoutSkiaCanvasRendererBase canvas, float xOffset, float yOffset)
        {
            if (IsHidden) { return; }

            base.Render(canvas, X + xOffset, Y + yOffset);
        }

        #endregion
    }
}
