using System.Collections.Generic;
using System.Globalization;

using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;

using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.LapTiming
{
    /// <summary>
    /// One row of the lap table, showing lap lapNo of the player's lap history. A row is shown for
    /// every lap up to the one the player is driving; rows for later laps are hidden.
    /// </summary>
    public class LapTimingLine : ComponentBase<EmptyParams>
    {
        #region Fields

        /// <summary>
        /// Rows up to this lap are shown before any telemetry and again after a reset, matching
        /// the rows LapTiming shows when it builds its layout.
        /// </summary>
        private const int InitialVisibleLaps = 32;

        private int _lapNo;

        /// <summary>
        /// Set for telemetry that keeps no lap history (LapTiming passes it for PCARS_MOBILE). Such a
        /// row shows its lap number only.
        /// </summary>
        private bool _isDisc;

        private List<LapTimingColumn> _columns;

        /// <summary>
        /// One cell per column, in column order.
        /// </summary>
        private List<ILayoutTextEntity> _cells = new List<ILayoutTextEntity>();

        #endregion

        #region Properties

        protected override int DefaultWidth => 640;
        protected override int DefaultHeight => 46;
        protected override bool LockAspect => false;

        #endregion

        /// <summary>
        /// Takes the columns already fitted to the width; the cells are laid out left to right from
        /// x = 0 of this line.
        /// </summary>
        public LapTimingLine(int x, int y, int width, int lapNo, Anchor anchor, int rowHeight, List<LapTimingColumn> columns, decimal scale, bool isDisc)
            : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor) { Scale = scale })
        {
            _lapNo = lapNo;
            _isDisc = isDisc;
            _columns = columns ?? new List<LapTimingColumn>();

            CreateComponentLayout();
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

            // Odd and even laps get alternating row colours.
            var elements = new List<ILayoutEntity>
            {
                new BackgroundEntity(0, 0, Width, Height, _lapNo % 2 == 1 ? Skins.Timing_BG_Row : Skins.Timing_BG_RowAlternate)
            };

            _cells = new List<ILayoutTextEntity>();

            int currentX = 0;
            foreach (var column in _columns)
            {
                ILayoutTextEntity cell;
                if (column.Type == LapTimingColumnType.TyreSymbol)
                {
                    cell = new TyreSymbolEntity(currentX, 0, column.Width, Height, (float)Scale, TextEntity.Font_Default, 14);
                }
                else
                {
                    cell = new TextEntity(currentX, 0, column.Width, Height, (float)Scale, TextFontTypes.Default, 18, column.Alignment, false);
                }

                cell.TextColor = Skins.Timing_Text_Row;
                cell.Value = column.Type == LapTimingColumnType.LapNumber ? _lapNo.ToString() : "";

                _cells.Add(cell);
                elements.Add(cell);

                currentX += column.Width;
            }

            Elements = elements;
        }

        /// <summary>
        /// A gap is shown only when both times are known (above 0). Faster than the reference is
        /// green, slower is red.
        /// </summary>
        private static void SetGap(ILayoutTextEntity cell, decimal time, decimal referenceTime)
        {
            if (time <= 0 || referenceTime <= 0)
            {
                cell.Value = "";
                return;
            }

            var gap = time - referenceTime;

            cell.Value = gap.ToGapTimeString();
            cell.TextColor = gap < 0 ? Skins.Timing_Text_GapUp : gap > 0 ? Skins.Timing_Text_GapDown : Skins.Timing_Text_Gap;
        }

        /// <summary>
        /// Full sector times read like lap times ("0:32.456"); short ones are seconds to one
        /// decimal ("32.5"). A sector without a time shows the lap time placeholder or nothing.
        /// </summary>
        private static string ToSectorString(decimal sectorTime, bool bShort)
        {
            if (!bShort)
            {
                return sectorTime.ToLapTimeString();
            }

            return sectorTime > 0 ? sectorTime.ToString("0.0", CultureInfo.InvariantCulture) : "";
        }

        #endregion

        #region ILayoutEntity

        /// <summary>
        /// Restores the state the row had when it was built: values cleared, and only the first 32
        /// laps shown.
        /// </summary>
        public void Reset()
        {
            IsHidden = _lapNo > InitialVisibleLaps;

            for (int i = 0; i < _cells.Count; i++)
            {
                _cells[i].TextColor = Skins.Timing_Text_Row;
                _cells[i].Value = _columns[i].Type == LapTimingColumnType.LapNumber ? _lapNo.ToString() : "";
            }
        }

        /// <summary>
        /// Without a player the row keeps what it shows. The lap being driven shows its running
        /// time; completed laps compare with the session best lap and with the lap before.
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            var player = telemetry?.Player;
            if (player == null) { return; }

            IsHidden = _lapNo > player.CurrentLapNum;

            if (IsHidden || _isDisc) { return; }

            var lap = player.GetLapInfoIfExists(_lapNo);
            var previousLap = player.GetLapInfoIfExists(_lapNo - 1);
            var bestLap = player.SessionBestLap;
            bool isCurrentLap = _lapNo == player.CurrentLapNum;

            for (int i = 0; i < _cells.Count; i++)
            {
                var cell = _cells[i];
                cell.TextColor = Skins.Timing_Text_Row;

                switch (_columns[i].Type)
                {
                    case LapTimingColumnType.LapNumber:
                        cell.Value = _lapNo.ToString();
                        if (isCurrentLap) { cell.TextColor = Skins.Timing_Text_Focused; }
                        break;

                    case LapTimingColumnType.LapTime:
                        if (isCurrentLap)
                        {
                            cell.Value = player.CurrentLapTime.ToLapTimeString(player.CurrentLapInvalid);
                            cell.TextColor = player.CurrentLapInvalid ? Skins.Timing_Text_Invalid : Skins.Timing_Text_Focused;
                        }
                        else if (lap == null)
                        {
                            cell.Value = 0m.ToLapTimeString();
                        }
                        else
                        {
                            cell.Value = lap.LapTime.ToLapTimeString(lap.Invalid);
                            // The session best lap is marked; an invalid lap never is.
                            cell.TextColor = lap.Invalid ? Skins.Timing_Text_Invalid
                                : (bestLap != null && bestLap.LapNumber == _lapNo && lap.LapTime > 0) ? Skins.Timing_Text_SB
                                : Skins.Timing_Text_Time;
                        }
                        break;

                    case LapTimingColumnType.S1Time_Full:
                        cell.Value = ToSectorString(lap?.Sector1Time ?? 0, false);
                        break;
                    case LapTimingColumnType.S2Time_Full:
                        cell.Value = ToSectorString(lap?.Sector2Time ?? 0, false);
                        break;
                    case LapTimingColumnType.S3Time_Full:
                        cell.Value = ToSectorString(lap?.Sector3Time ?? 0, false);
                        break;
                    case LapTimingColumnType.S1Time_Short:
                        cell.Value = ToSectorString(lap?.Sector1Time ?? 0, true);
                        break;
                    case LapTimingColumnType.S2Time_Short:
                        cell.Value = ToSectorString(lap?.Sector2Time ?? 0, true);
                        break;
                    case LapTimingColumnType.S3Time_Short:
                        cell.Value = ToSectorString(lap?.Sector3Time ?? 0, true);
                        break;

                    case LapTimingColumnType.PitInOrOut:
                        // A lap that starts and ends in the pits is both an out-lap and an in-lap.
                        cell.Value = lap == null ? ""
                            : lap.PitOut && lap.PitIn ? "OUT/IN"
                            : lap.PitOut ? "OUT"
                            : lap.PitIn ? "IN"
                            : "";
                        cell.TextColor = Skins.Timing_Text_PitInOut;
                        break;

                    case LapTimingColumnType.TyreSymbol:
                        cell.Value = lap?.TyreSymbol?.Symbol ?? "";
                        break;

                    case LapTimingColumnType.LapTimeGap_Best:
                        SetGap(cell, lap?.LapTime ?? 0, bestLap?.LapTime ?? 0);
                        break;
                    case LapTimingColumnType.S1Gap_Best:
                        SetGap(cell, lap?.Sector1Time ?? 0, bestLap?.Sector1Time ?? 0);
                        break;
                    case LapTimingColumnType.S2Gap_Best:
                        SetGap(cell, lap?.Sector2Time ?? 0, bestLap?.Sector2Time ?? 0);
                        break;
                    case LapTimingColumnType.S3Gap_Best:
                        SetGap(cell, lap?.Sector3Time ?? 0, bestLap?.Sector3Time ?? 0);
                        break;

                    case LapTimingColumnType.LapTimeGap_Previous:
                        SetGap(cell, lap?.LapTime ?? 0, previousLap?.LapTime ?? 0);
                        break;
                    case LapTimingColumnType.S1Gap_Previous:
                        SetGap(cell, lap?.Sector1Time ?? 0, previousLap?.Sector1Time ?? 0);
                        break;
                    case LapTimingColumnType.S2Gap_Previous:
                        SetGap(cell, lap?.Sector2Time ?? 0, previousLap?.Sector2Time ?? 0);
                        break;
                    case LapTimingColumnType.S3Gap_Previous:
                        SetGap(cell, lap?.Sector3Time ?? 0, previousLap?.Sector3Time ?? 0);
                        break;

                    case LapTimingColumnType.TopSpeed:
                        if (lap == null || lap.MaxSpeedKPH <= 0)
                        {
                            cell.Value = "";
                        }
                        else
                        {
                            cell.Value = ComponentFactory.UOM_Speed == SyreBex.Enums.UOM_Method_Speed.Imperial
                                ? lap.MaxSpeedKPH.ToMPH(0).ToString(CultureInfo.InvariantCulture)
                                : lap.MaxSpeedKPH.ToKPH(0).ToString(CultureInfo.InvariantCulture);
                        }
                        break;

                    case LapTimingColumnType.PeakRPM:
                        cell.Value = lap != null && lap.MaxRPM > 0 ? lap.MaxRPM.ToString() : "";
                        break;

                    case LapTimingColumnType.TopGear:
                        cell.Value = lap != null && lap.TopGear > 0 ? lap.TopGear.ToString() : "";
                        break;

                    case LapTimingColumnType.FullThrottlePct:
                        cell.Value = lap != null ? lap.LapPctFullThrottle.ToPercentString(false) : "";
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
