namespace TelemetryRendering.Components.LapTiming
{
    /// <summary>
    /// One column of the lap table: what it shows, its width at the component's scale, its share
    /// of any spare width and the priority at which it is dropped when the width is too small.
    /// </summary>
    public class LapTimingColumn
    {
        #region Fields

        private int _widthAdjustment;

        #endregion

        #region Properties

        public LapTimingColumnType Type { get; private set; }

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
        /// Numbers and times are centred; nothing in this table is left-aligned.
        /// </summary>
        public AlignmentMethods Alignment { get; private set; } = AlignmentMethods.Center;

        #endregion

        /// <summary>
        /// Widths are given at scale 1 and truncated after scaling, e.g. a 90 wide sector time is
        /// 135 wide at a scale of 1.5.
        /// </summary>
        public LapTimingColumn(LapTimingColumnType type, decimal scale, int hidePriority)
        {
            Type = type;
            HidePriority = hidePriority;

            int width;
            decimal resizeFactor;

            switch (type)
            {
                case LapTimingColumnType.LapNumber:
                    width = 40; resizeFactor = 0m; HeaderText = "Lap";
                    break;
                case LapTimingColumnType.LapTime:
                    width = 100; resizeFactor = 1m; HeaderText = "Time";
                    break;
                case LapTimingColumnType.S1Time_Full:
                    width = 90; resizeFactor = 1m; HeaderText = "S1";
                    break;
                case LapTimingColumnType.S2Time_Full:
                    width = 90; resizeFactor = 1m; HeaderText = "S2";
                    break;
                case LapTimingColumnType.S3Time_Full:
                    width = 90; resizeFactor = 1m; HeaderText = "S3";
                    break;
                case LapTimingColumnType.S1Time_Short:
                    width = 56; resizeFactor = 1m; HeaderText = "S1";
                    break;
                case LapTimingColumnType.S2Time_Short:
                    width = 56; resizeFactor = 1m; HeaderText = "S2";
                    break;
                case LapTimingColumnType.S3Time_Short:
                    width = 56; resizeFactor = 1m; HeaderText = "S3";
                    break;
                case LapTimingColumnType.PitInOrOut:
                    width = 48; resizeFactor = 0m; HeaderText = "Pit";
                    break;
                case LapTimingColumnType.TyreSymbol:
                    width = 40; resizeFactor = 0m; HeaderText = "Tyre";
                    break;
                case LapTimingColumnType.LapTimeGap_Best:
                    width = 80; resizeFactor = 1m; HeaderText = "Best +/-";
                    break;
                case LapTimingColumnType.S1Gap_Best:
                    width = 80; resizeFactor = 1m; HeaderText = "S1 Best";
                    break;
                case LapTimingColumnType.S2Gap_Best:
                    width = 80; resizeFactor = 1m; HeaderText = "S2 Best";
                    break;
                case LapTimingColumnType.S3Gap_Best:
                    width = 80; resizeFactor = 1m; HeaderText = "S3 Best";
                    break;
                case LapTimingColumnType.LapTimeGap_Previous:
                    width = 80; resizeFactor = 1m; HeaderText = "Prev +/-";
                    break;
                case LapTimingColumnType.S1Gap_Previous:
                    width = 80; resizeFactor = 1m; HeaderText = "S1 Prev";
                    break;
                case LapTimingColumnType.S2Gap_Previous:
                    width = 80; resizeFactor = 1m; HeaderText = "S2 Prev";
                    break;
                case LapTimingColumnType.S3Gap_Previous:
                    width = 80; resizeFactor = 1m; HeaderText = "S3 Prev";
                    break;
                case LapTimingColumnType.TopSpeed:
                    width = 64; resizeFactor = 0.5m; HeaderText = "Top Spd";
                    break;
                case LapTimingColumnType.PeakRPM:
                    width = 64; resizeFactor = 0.5m; HeaderText = "RPM";
                    break;
                case LapTimingColumnType.TopGear:
                    width = 40; resizeFactor = 0m; HeaderText = "Gear";
                    break;
                case LapTimingColumnType.FullThrottlePct:
                    width = 56; resizeFactor = 0.5m; HeaderText = "Thr %";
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
