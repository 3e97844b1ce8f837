namespace TelemetryRendering.Components.SessionTiming
{
    /// <summary>
    /// One column of the session timing table: what it shows, its width at the component's scale,
    /// its share of any spare width and the priority at which it is dropped when the width is too
    /// small.
    /// </summary>
    public class SessionTimingColumn
    {
        #region Fields

        private int _widthAdjustment;

        #endregion

        #region Properties

        public SessionTimingColumnType Type { get; private set; }

        /// <summary>
        /// Width before any spare width is shared out, already multiplied by the scale.
        /// </summary>
        public int BaseWidth { get; private set; }

        /// <summary>
        /// Share of the spare width this column takes, relative to the other columns. A column at
        /// 0 keeps its base width.
        /// </summary>
        public decimal ResizeFactor { get; private set; }

        /// <summary>
        /// 0 is never hidden; higher numbers are hidden first.
        /// </summary>
        public int HidePriority { get; private set; }

        /// <summary>
        /// Drawn width: the base width plus the share of spare width set by SetWidthAdjustment.
        /// </summary>
        public int Width => BaseWidth + _widthAdjustment;

        /// <summary>
        /// Short label shown in the header line.
        /// </summary>
        public string HeaderText { get; private set; }

        /// <summary>
        /// Names are left-aligned; numbers and times are centred.
        /// </summary>
        public AlignmentMethods Alignment { get; private set; } = AlignmentMethods.Center;

        #endregion

        /// <summary>
        /// Widths are given at scale 1 and truncated after scaling, e.g. a 160 wide driver name is
        /// 240 wide at a scale of 1.5.
        /// </summary>
        public SessionTimingColumn(SessionTimingColumnType type, decimal scale, int hidePriority)
        {
            Type = type;
            HidePriority = hidePriority;

            int width;
            decimal resizeFactor;

            switch (type)
            {
                case SessionTimingColumnType.GSBIndicator:
                    width = 8; resizeFactor = 0m; HeaderText = "";
                    break;
                case SessionTimingColumnType.Position_Overall:
                    width = 40; resizeFactor = 0m; HeaderText = "Pos";
                    break;
                case SessionTimingColumnType.DriverNameShort:
                    width = 56; resizeFactor = 0m; HeaderText = "Drv"; Alignment = AlignmentMethods.Left;
                    break;
                case SessionTimingColumnType.DriverName:
                    width = 160; resizeFactor = 2m; HeaderText = "Driver"; Alignment = AlignmentMethods.Left;
                    break;
                case SessionTimingColumnType.CarName:
                    width = 140; resizeFactor = 1m; HeaderText = "Car"; Alignment = AlignmentMethods.Left;
                    break;
                case SessionTimingColumnType.CarClass_Full:
                    width = 100; resizeFactor = 1m; HeaderText = "Class"; Alignment = AlignmentMethods.Left;
                    break;
                case SessionTimingColumnType.CarClass_Short:
                    width = 48; resizeFactor = 0m; HeaderText = "Cls";
                    break;
                case SessionTimingColumnType.CarRaceNumber:
                    width = 40; resizeFactor = 0m; HeaderText = "No";
                    break;
                case SessionTimingColumnType.FastestLapNumber:
                    width = 40; resizeFactor = 0m; HeaderText = "On";
                    break;
                case SessionTimingColumnType.FastestLapTime:
                    width = 100; resizeFactor = 1m; HeaderText = "Best";
                    break;
                case SessionTimingColumnType.FastestLapTimeGap:
                    width = 80; resizeFactor = 1m; HeaderText = "Gap";
                    break;
                case SessionTimingColumnType.LapNumber:
                    width = 40; resizeFactor = 0m; HeaderText = "Lap";
                    break;
                case SessionTimingColumnType.LapsCompleted:
                    width = 40; resizeFactor = 0m; HeaderText = "Laps";
                    break;
                case SessionTimingColumnType.LastLapTime:
                    width = 100; resizeFactor = 1m; HeaderText = "Last";
                    break;
                case SessionTimingColumnType.S1Time_Full:
                    width = 90; resizeFactor = 1m; HeaderText = "S1";
                    break;
                case SessionTimingColumnType.S2Time_Full:
                    width = 90; resizeFactor = 1m; HeaderText = "S2";
                    break;
                case SessionTimingColumnType.S3Time_Full:
                    width = 90; resizeFactor = 1m; HeaderText = "S3";
                    break;
                case SessionTimingColumnType.S1Time_Short:
                    width = 56; resizeFactor = 1m; HeaderText = "S1";
                    break;
                case SessionTimingColumnType.S2Time_Short:
                    width = 56; resizeFactor = 1m; HeaderText = "S2";
                    break;
                case SessionTimingColumnType.S3Time_Short:
                    width = 56; resizeFactor = 1m; HeaderText = "S3";
                    break;
                case SessionTimingColumnType.PenaltyTime:
                    width = 48; resizeFactor = 0m; HeaderText = "Pen";
                    break;
                case SessionTimingColumnType.InPits:
                    width = 40; resizeFactor = 0m; HeaderText = "Pit";
                    break;
                case SessionTimingColumnType.TyreSymbol:
                    width = 40; resizeFactor = 0m; HeaderText = "Tyre";
                    break;
                case SessionTimingColumnType.RaceTime:
                    width = 110; resizeFactor = 1m; HeaderText = "Time";
                    break;
                case SessionTimingColumnType.GapLeader:
                    width = 80; resizeFactor = 1m; HeaderText = "Leader";
                    break;
                case SessionTimingColumnType.GapAhead:
                    width = 80; resizeFactor = 1m; HeaderText = "Int";
                    break;
                case SessionTimingColumnType.PositionsGainedLost:
                    width = 40; resizeFactor = 0m; HeaderText = "+/-";
                    break;
                case SessionTimingColumnType.TyreAgeSinceLastPitstop:
                    width = 40; resizeFactor = 0m; HeaderText = "Age";
                    break;
                case SessionTimingColumnType.GridRowNumber:
                    width = 40; resizeFactor = 0m; HeaderText = "Row";
                    break;
                default:
                    width = 64; resizeFactor = 0m; HeaderText = type.ToString();
                    break;
            }

            BaseWidth = (int)(width * scale);
            ResizeFactor = resizeFactor;
        }

        /// <summary>
        /// Sets the extra width on top of the base width; 0 clears it.
        /// </summary>
        public void SetWidthAdjustment(int widthAdjustment)
        {
            _widthAdjustment = widthAdjustment;
        }
    }
}
