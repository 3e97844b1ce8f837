using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

using TelemetryEngine.Telemetry;

using TelemetryRendering.LayoutEntities;
using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;

namespace TelemetryRendering.Components.DataGrid
{
    /// <summary>
    /// Table of text cells laid out from DataGridParams: an optional title row, an optional column
    /// header row, then the data rows, all of equal height. Each cell is fixed text or one
    /// telemetry value, shown the way the Text component shows it (session minimum and maximum
    /// sources, unit postfix, alert colours).
    /// </summary>
    public class DataGrid : ComponentBase<DataGridParams>, IComponent
    {
        #region Fields

        /// <summary>
        /// Row height at scale 1 that the fuel usage template budgets its rows with.
        /// </summary>
        private const int TemplateRowHeight = 32;

        /// <summary>
        /// Every cell that shows text, in layout order. The list is replaced as a whole when the
        /// layout is rebuilt.
        /// </summary>
        private List<DataGridCell> _cells = new List<DataGridCell>();

        /// <summary>
        /// Time of the last update applied; telemetry arriving sooner than UpdateIntervalMS after
        /// it is skipped.
        /// </summary>
        private DateTime _lastUpdate = DateTime.MinValue;

        #endregion

        #region Properties

        protected override int DefaultWidth => 360;
        protected override int DefaultHeight => 180;
        protected override bool LockAspect => false;

        public string Editor_ComponentName => Strings.PageComponentTypes_DataGrid;

        public override SKSize? Editor_MinSize { get; } = new SKSize(64, 32);

        /// <summary>
        /// Null, so the editor imposes no upper size limit.
        /// </summary>
        public override SKSize? Editor_MaxSize { get; }

        #endregion

        public DataGrid(PageComponent pageComponent)
            : base(pageComponent)
        {
            CreateComponentLayout();
        }

        public override object Editor_CreateDefaultComponentParams()
        {
            return GetDefaultParams_Empty();
        }

        #region Internals

        /// <summary>
        /// Rows share the height evenly. Columns with a ColumnWidth keep it (scaled); the columns
        /// at 0 share what is left. A cell spanning several columns takes their summed width.
        /// </summary>
        protected override void CreateComponentLayout()
        {
            if (ComponentParams == null)
            {
                ComponentParams = GetDefaultParams_Empty();
            }

            var gridParams = ComponentParams;

            var columns = gridParams.Columns?.OrderBy(e => e.Key).Select(e => e.Value).Where(e => e != null).ToList() ?? new List<DataGridColumnParams>();
            var rows = gridParams.Rows?.OrderBy(e => e.Key).Select(e => e.Value).Where(e => e != null).ToList() ?? new List<DataGridRowParams>();

            bool hasTitle = HasContent(gridParams.Title);
            bool hasHeader = columns.Any(e => HasContent(e.ColumnHeader));

            int rowCount = rows.Count + (hasTitle ? 1 : 0) + (hasHeader ? 1 : 0);
            int columnCount = Math.Max(1, columns.Count);

            var cells = new List<DataGridCell>();
            var elements = new List<ILayoutEntity>
            {
                new BackgroundEntity(0, 0, Width, Height, Scale, gridParams.BackgroundColor, gridParams.BorderColor, gridParams.BorderWidth)
            };

            if (rowCount > 0)
            {
                float rowHeight = Height / rowCount;
                var columnWidths = GetColumnWidths(columns, columnCount);

                float currentY = 0;

                if (hasTitle)
                {
                    AddCell(elements, cells, gridParams.Title, 0, currentY, Width, rowHeight);
                    currentY += rowHeight;
                }

                if (hasHeader)
                {
                    float currentX = 0;
                    for (int c = 0; c < columnCount; c++)
                    {
                        AddCell(elements, cells, c < columns.Count ? columns[c].ColumnHeader : null, currentX, currentY, columnWidths[c], rowHeight);
                        currentX += columnWidths[c];
                    }
                    currentY += rowHeight;
                }

                for (int r = 0; r < rows.Count; r++)
                {
                    // Rows alternate between the two row colours, starting with RowColor.
                    elements.Add(new BackgroundEntity(0, currentY, Width, rowHeight, r % 2 == 0 ? gridParams.RowColor : gridParams.RowColorAlternate));

                    float currentX = 0;
                    int c = 0;
                    while (c < columnCount)
                    {
                        DataGridCellParams cellParams = null;
                        rows[r].Cells?.TryGetValue(c, out cellParams);

                        // A span is cut at the last column, and anything below 1 counts as 1.
                        int span = Math.Max(1, Math.Min(cellParams?.ColumnSpan ?? 1, columnCount - c));

                        float cellWidth = 0;
                        for (int s = 0; s < span; s++)
                        {
                            cellWidth += columnWidths[c + s];
                        }

                        AddCell(elements, cells, cellParams, currentX, currentY, cellWidth, rowHeight);

                        currentX += cellWidth;
                        c += span;
                    }

                    currentY += rowHeight;
                }
            }

            _cells = cells;
            Elements = elements;
        }

        /// <summary>
        /// Fixed widths first; the rest is split evenly over the automatic columns, and never goes
        /// below zero. For example, 360 wide with one fixed column of 100 leaves 130 for each of two
        /// automatic columns.
        /// </summary>
        private float[] GetColumnWidths(List<DataGridColumnParams> columns, int columnCount)
        {
            var widths = new float[columnCount];

            float fixedTotal = 0;
            int autoCount = 0;

            for (int c = 0; c < columnCount; c++)
            {
                int columnWidth = c < columns.Count ? columns[c].ColumnWidth : 0;
                if (columnWidth > 0)
                {
                    widths[c] = (float)(columnWidth * Scale);
                    fixedTotal += widths[c];
                }
                else
                {
                    autoCount++;
                }
            }

            if (autoCount > 0)
            {
                float autoWidth = Math.Max(0, (Width - fixedTotal) / autoCount);
                for (int c = 0; c < columnCount; c++)
                {
                    if (c >= columns.Count || columns[c].ColumnWidth <= 0)
                    {
                        widths[c] = autoWidth;
                    }
                }
            }

            return widths;
        }

        /// <summary>
        /// Adds the grid line box of one cell and, when the cell has params, its text.
        /// </summary>
        private void AddCell(List<ILayoutEntity> elements, List<DataGridCell> cells, TextParams textParams, float x, float y, float width, float height)
        {
            if (ComponentParams.BorderWidth > 0)
            {
                elements.Add(new BackgroundEntity(x, y, width, height, Scale, Skins.Transparent, ComponentParams.BorderColor, ComponentParams.BorderWidth));
            }

            if (textParams == null)
            {
                return;
            }

            var cell = new DataGridCell(textParams, x, y, width, height, (float)Scale);
            cells.Add(cell);
            elements.Add(cell.Entity);
        }

        private static bool HasContent(TextParams textParams)
        {
            return textParams != null && (textParams.ValueType != TelemetryValueTypes.None || !string.IsNullOrEmpty(textParams.Text));
        }

        #endregion

        #region Default params

        /// <summary>
        /// Two columns by two rows of empty cells, no title.
        /// </summary>
        public static DataGridParams GetDefaultParams_Empty()
        {
            var gridParams = CreateGridParams("", "", "");

            AddRow(gridParams, CreateLabelCell(""), CreateLabelCell(""));
            AddRow(gridParams, CreateLabelCell(""), CreateLabelCell(""));

            return gridParams;
        }

        /// <summary>
        /// The player's fuel figures, one per row under a title. height (at scale 1) is the row
        /// budget: at 32 per row and one row for the title, as many rows are kept as fit, most
        /// important first (640 keeps all 13, 320 keeps the first 9).
        /// </summary>
        public static DataGridParams GetDefaultParams_FuelUsageGrid(int height)
        {
            var gridParams = CreateGridParams("Fuel", "", "");

            var rows = new List<(string Label, TelemetryValueTypes ValueType, TextPostfixTypes Postfix)>
            {
                ("Fuel Level",       TelemetryValueTypes.FuelLevel,                   TextPostfixTypes.UOM_Fuel),
                ("Last Lap",         TelemetryValueTypes.FuelUseLapLast,              TextPostfixTypes.UOM_Fuel),
                ("Avg Lap",          TelemetryValueTypes.FuelUseLapAvg,               TextPostfixTypes.UOM_Fuel),
                ("Laps Left (Last)", TelemetryValueTypes.FuelLapsToEmptyLast,         TextPostfixTypes.None),
                ("Laps Left (Avg)",  TelemetryValueTypes.FuelLapsToEmptyAvg,          TextPostfixTypes.None),
                ("Target / Lap",     TelemetryValueTypes.FuelTargetUsageToFinish,     TextPostfixTypes.UOM_Fuel),
                ("This Lap",         TelemetryValueTypes.CurrentLap_FuelUsageLPerLap, TextPostfixTypes.UOM_Fuel),
                ("Best Lap",         TelemetryValueTypes.BestLap_FuelUsageLPerLap,    TextPostfixTypes.UOM_Fuel),
                ("Per Min (Last)",   TelemetryValueTypes.FuelUseMinLast,              TextPostfixTypes.UOM_Fuel),
                ("Per Min (Avg)",    TelemetryValueTypes.FuelUseMinAvg,               TextPostfixTypes.UOM_Fuel),
                ("Mins Left (Last)", TelemetryValueTypes.FuelMinsToEmptyLast,         TextPostfixTypes.None),
                ("Mins Left (Avg)",  TelemetryValueTypes.FuelMinsToEmptyAvg,          TextPostfixTypes.None),
                ("Fuel Level %",     TelemetryValueTypes.FuelLevelPct,                TextPostfixTypes.None),
            };

            int rowBudget = Math.Max(1, height / TemplateRowHeight - 1);

            foreach (var row in rows.Take(rowBudget))
            {
                AddRow(gridParams, CreateLabelCell(row.Label), CreateValueCell(row.ValueType, TelemetryValueSources.CurrentValue, row.Postfix));
            }

            return gridParams;
        }

        /// <summary>
        /// Session, clock, lap and position, the player's best and last laps, top speed and gear
        /// changes.
        /// </summary>
        public static DataGridParams GetDefaultParams_SessionStatistics()
        {
            var gridParams = CreateGridParams("Session Statistics", "", "");

            AddRow(gridParams, CreateLabelCell("Session"), CreateValueCell(TelemetryValueTypes.SessionName));
            AddRow(gridParams, CreateLabelCell("Time Left"), CreateValueCell(TelemetryValueTypes.SessionTimeRemaining));
            AddRow(gridParams, CreateLabelCell("Lap"), CreateValueCell(TelemetryValueTypes.LapXOfY));
            AddRow(gridParams, CreateLabelCell("Position"), CreateValueCell(TelemetryValueTypes.PositionXOfY));
            AddRow(gridParams, CreateLabelCell("Best Lap"), CreateValueCell(TelemetryValueTypes.FastestLapTime));
            AddRow(gridParams, CreateLabelCell("Last Lap"), CreateValueCell(TelemetryValueTypes.LastLapTime));
            AddRow(gridParams, CreateLabelCell("Top Speed"), CreateValueCell(TelemetryValueTypes.TopSpeed, TelemetryValueSources.CurrentValue, TextPostfixTypes.UOM_Speed));
            AddRow(gridParams, CreateLabelCell("Gear Changes"), CreateValueCell(TelemetryValueTypes.GearChanges));

            return gridParams;
        }

        /// <summary>
        /// Track and air temperature: now, session minimum and session maximum.
        /// </summary>
        public static DataGridParams GetDefaultParams_TrackConditions()
        {
            var gridParams = CreateGridParams("Track Conditions", "", "Now", "Min", "Max");

            foreach (var row in new[] { ("Track", TelemetryValueTypes.TrackTemp), ("Air", TelemetryValueTypes.AmbientTemp) })
            {
                AddRow(gridParams,
                    CreateLabelCell(row.Item1),
                    CreateValueCell(row.Item2, TelemetryValueSources.CurrentValue, TextPostfixTypes.UOM_Temperature),
                    CreateValueCell(row.Item2, TelemetryValueSources.SessionMinimumValue, TextPostfixTypes.UOM_Temperature),
                    CreateValueCell(row.Item2, TelemetryValueSources.SessionMaximumValue, TextPostfixTypes.UOM_Temperature));
            }

            return gridParams;
        }

        /// <summary>
        /// The four tyre pressures: front and rear rows, left and right columns.
        /// </summary>
        public static DataGridParams GetDefaultParams_TyrePressures()
        {
            var gridParams = CreateGridParams("Tyre Pressures", "", "Left", "Right");

            AddRow(gridParams,
                CreateLabelCell("Front"),
                CreateValueCell(TelemetryValueTypes.FL_TyrePressure, TelemetryValueSources.CurrentValue, TextPostfixTypes.UOM_Pressure),
                CreateValueCell(TelemetryValueTypes.FR_TyrePressure, TelemetryValueSources.CurrentValue, TextPostfixTypes.UOM_Pressure));
            AddRow(gridParams,
                CreateLabelCell("Rear"),
                CreateValueCell(TelemetryValueTypes.RL_TyrePressure, TelemetryValueSources.CurrentValue, TextPostfixTypes.UOM_Pressure),
                CreateValueCell(TelemetryValueTypes.RR_TyrePressure, TelemetryValueSources.CurrentValue, TextPostfixTypes.UOM_Pressure));

            return gridParams;
        }

        /// <summary>
        /// The four tyre temperatures in columns, with rows for now, session minimum and session
        /// maximum.
        /// </summary>
        public static DataGridParams GetDefaultParams_TyreTemps()
        {
            var gridParams = CreateGridParams("Tyre Temperatures", "", "FL", "FR", "RL", "RR");

            var sources = new[]
            {
                ("Now", TelemetryValueSources.CurrentValue),
                ("Min", TelemetryValueSources.SessionMinimumValue),
                ("Max", TelemetryValueSources.SessionMaximumValue),
            };

            foreach (var source in sources)
            {
                AddRow(gridParams,
                    CreateLabelCell(source.Item1),
                    CreateValueCell(TelemetryValueTypes.FL_TyreTemp, source.Item2, TextPostfixTypes.UOM_Temperature),
                    CreateValueCell(TelemetryValueTypes.FR_TyreTemp, source.Item2, TextPostfixTypes.UOM_Temperature),
                    CreateValueCell(TelemetryValueTypes.RL_TyreTemp, source.Item2, TextPostfixTypes.UOM_Temperature),
                    CreateValueCell(TelemetryValueTypes.RR_TyreTemp, source.Item2, TextPostfixTypes.UOM_Temperature));
            }

            return gridParams;
        }

        /// <summary>
        /// Grid colours from the skin, a one-pixel border and one automatic-width column per
        /// header text. An empty title or header hides that row.
        /// </summary>
        private static DataGridParams CreateGridParams(string title, params string[] columnHeaders)
        {
            var gridParams = new DataGridParams()
            {
                Title = new TextParams()
                {
                    Text = title,
                    ValueType = TelemetryValueTypes.None,
                    TextColor = Skins.Gauge_Text_Yellow,
                    FontSize = 16,
                    IsBold = true,
                    TextAlignment = AlignmentMethods.Center,
                },
                UpdateIntervalMS = 0,
                BackgroundColor = Skins.DataGrid_BG,
                BorderColor = Skins.DataGrid_Border,
                BorderWidth = 1,
                RowColor = Skins.DataGrid_BG_Row,
                RowColorAlternate = Skins.DataGrid_BG_RowAlternate,
                Columns = new Dictionary<int, DataGridColumnParams>(),
                Rows = new Dictionary<int, DataGridRowParams>(),
            };

            for (int c = 0; c < columnHeaders.Length; c++)
            {
                gridParams.Columns.Add(c, new DataGridColumnParams()
                {
                    ColumnHeader = new TextParams()
                    {
                        Text = columnHeaders[c],
                        ValueType = TelemetryValueTypes.None,
                        TextColor = Skins.TimingHeader_Text,
                        FontSize = 14,
                        TextAlignment = AlignmentMethods.Center,
                    },
                    ColumnWidth = 0,
                });
            }

            return gridParams;
        }

        /// <summary>
        /// Appends a row whose cells fill the columns from the left, one column each.
        /// </summary>
        private static void AddRow(DataGridParams gridParams, params DataGridCellParams[] cells)
        {
            var row = new DataGridRowParams()
            {
                Cells = new Dictionary<int, DataGridCellParams>(),
            };

            for (int c = 0; c < cells.Length; c++)
            {
                row.Cells.Add(c, cells[c]);
            }

            gridParams.Rows.Add(gridParams.Rows.Count, row);
        }

        private static DataGridCellParams CreateLabelCell(string text)
        {
            return new DataGridCellParams()
            {
                Text = text,
                ValueType = TelemetryValueTypes.None,
                TextColor = Skins.TimingHeader_Text,
                FontSize = 14,
                TextAlignment = AlignmentMethods.Left,
                ShrinkToFit = true,
                ColumnSpan = 1,
            };
        }

        private static DataGridCellParams CreateValueCell(TelemetryValueTypes valueType, TelemetryValueSources valueSource = TelemetryValueSources.CurrentValue, TextPostfixTypes postfixType = TextPostfixTypes.None)
        {
            return new DataGridCellParams()
            {
                ValueType = valueType,
                ValueSource = valueSource,
                PostfixType = postfixType,
                TextColor = SKColors.White,
                FontSize = 18,
                IsBold = true,
                TextAlignment = AlignmentMethods.Center,
                ColumnSpan = 1,
            };
        }

        #endregion

        #region ILayoutEntity

        /// <summary>
        /// Value cells go back to empty and fixed text stays; colours return to the params'.
        /// </summary>
        public void Reset()
        {
            _lastUpdate = DateTime.MinValue;

            var cells = _cells;
            foreach (var cell in cells)
            {
                cell.Reset();
            }
        }

        /// <summary>
        /// Skipped entirely while any required telemetry section is missing, as the Text component
        /// does, and while UpdateIntervalMS has not passed since the last update (0 updates every
        /// time).
        /// </summary>
        public void Update(Telemetry telemetry)
        {
            if (telemetry.SessionInfo == null || telemetry.Player == null || telemetry.Car == null || telemetry.Track == null)
            {
                return;
            }

            var updateIntervalMS = ComponentParams?.UpdateIntervalMS ?? 0;
            if (updateIntervalMS > 0)
            {
                var now = DateTime.UtcNow;
                if ((now - _lastUpdate).TotalMilliseconds < updateIntervalMS)
                {
                    return;
                }
                _lastUpdate = now;
            }

            var cells = _cells;
            foreach (var cell in cells)
            {
                cell.Update(telemetry);
            }
        }

        public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
        {
            if (IsHidden)
                return;

            Render(canvas, X, Y);
        }

        #endregion

        /// <summary>
        /// One text cell: its params, the entity that draws it and the alert state of its value.
        /// </summary>
        private class DataGridCell
        {
            private TelemetryAlertHelper _alertHelper;

            private bool _bInvertValue;

            /// <summary>
            /// Starts at decimal.MaxValue so the first reading always applies the alert colours.
            /// </summary>
            private decimal _lastRawValue = decimal.MaxValue;

            public TextParams Params { get; private set; }

            public TextEntity Entity { get; private set; }

            /// <summary>
            /// Without a font size in the params the text is 8 below the cell height (at scale 1),
            /// and never smaller than 8.
            /// </summary>
            public DataGridCell(TextParams textParams, float x, float y, float width, float height, float scale)
            {
                Params = textParams;

                _alertHelper = new TelemetryAlertHelper(textParams.Alerts);
                _bInvertValue = textParams.InvertValue && TelemetryValueHelper.CanInvertValueType(textParams.ValueType);

                var defaultFontSize = Math.Max(8, (scale > 0 ? height / scale : height) - 8);

                Entity = new TextEntity(x, y, width, height, scale);
                Entity.FontType = textParams.FontType.GetValueOrDefault();
                Entity.FontSize = textParams.FontSize > 0 ? (float)textParams.FontSize : defaultFontSize;
                Entity.Alignment = textParams.TextAlignment;
                Entity.IsBold = textParams.IsBold;
                Entity.IsItalic = textParams.IsItalic;
                Entity.ShrinkToFit = textParams.ShrinkToFit;
                Entity.BorderColor = textParams.BorderColor;
                Entity.BorderWidth = textParams.BorderWidth;
                Entity.Chamfer = textParams.Chamfer;
                Entity.Padding = new Padding(4, 0, 4, 0);

                Reset();
            }

            /// <summary>
            /// Fixed text is shown as is; a value cell is empty until its first update.
            /// </summary>
            public void Reset()
            {
                _lastRawValue = decimal.MaxValue;

                Entity.TextColor = Params.TextColor ?? SKColors.White;
                Entity.BackgroundColor = Params.BackgroundColor ?? Skins.Transparent;
                Entity.Value = Params.ValueType == TelemetryValueTypes.None ? (Params.Text ?? "") : "";
            }

            /// <summary>
            /// Session minimum and maximum sources are used only where the value type has car or
            /// session metrics; everything else shows the current value.
            /// </summary>
            public void Update(Telemetry telemetry)
            {
                if (Params.ValueType == TelemetryValueTypes.None)
                {
                    return;
                }

                bool bTrackRawValue = _alertHelper.HasAlerts;
                string text;
                object rawValue = null;

                if (Params.ValueSource == TelemetryValueSources.SessionMinimumValue && TelemetryValueHelper.HasCarMetrics(Params.ValueType))
                {
                    text = TelemetryValueHelper.GetValueText_CarMetric(telemetry.Car.Minimums, Params.ValueType, telemetry.GameCapabilities, _bInvertValue);
                    if (bTrackRawValue) { rawValue = TelemetryValueHelper.GetRawValue_CarMetric(telemetry.Car.Minimums, Params.ValueType, telemetry.GameCapabilities, _bInvertValue); }
                }
                else if (Params.ValueSource == TelemetryValueSources.SessionMinimumValue && TelemetryValueHelper.HasSessionInfoMetrics(Params.ValueType))
                {
                    text = TelemetryValueHelper.GetValueText_SessionInfoMetric(telemetry.SessionInfo.Minimums, Params.ValueType, telemetry.GameCapabilities, _bInvertValue);
                    if (bTrackRawValue) { rawValue = TelemetryValueHelper.GetRawValue_SessionInfoMetric(telemetry.SessionInfo.Minimums, Params.ValueType, telemetry.GameCapabilities, _bInvertValue); }
                }
                else if (Params.ValueSource == TelemetryValueSources.SessionMaximumValue && TelemetryValueHelper.HasCarMetrics(Params.ValueType))
                {
                    text = TelemetryValueHelper.GetValueText_CarMetric(telemetry.Car.Maximums, Params.ValueType, telemetry.GameCapabilities, _bInvertValue);
                    if (bTrackRawValue) { rawValue = TelemetryValueHelper.GetRawValue_CarMetric(telemetry.Car.Maximums, Params.ValueType, telemetry.GameCapabilities, _bInvertValue); }
                }
                else if (Params.ValueSource == TelemetryValueSources.SessionMaximumValue && TelemetryValueHelper.HasSessionInfoMetrics(Params.ValueType))
                {
                    text = TelemetryValueHelper.GetValueText_SessionInfoMetric(telemetry.SessionInfo.Maximums, Params.ValueType, telemetry.GameCapabilities, _bInvertValue);
                    if (bTrackRawValue) { rawValue = TelemetryValueHelper.GetRawValue_SessionInfoMetric(telemetry.SessionInfo.Maximums, Params.ValueType, telemetry.GameCapabilities, _bInvertValue); }
                }
                else
                {
                    text = TelemetryValueHelper.GetValueText_Current(telemetry, Params.ValueType, _bInvertValue);
                    if (bTrackRawValue) { rawValue = TelemetryValueHelper.GetRawValue_Current(telemetry, Params.ValueType, _bInvertValue); }
                }

                // The unit goes on after the value, with a space for pressure and speed.
                switch (Params.PostfixType)
                {
                    case TextPostfixTypes.UOM_Pressure:
                        text += " " + ComponentFactory.UOM_PressureString;
                        break;
                    case TextPostfixTypes.UOM_Temperature:
                        text += ComponentFactory.UOM_TemperatureString;
                        break;
                    case TextPostfixTypes.UOM_Speed:
                        text += " " + ComponentFactory.UOM_SpeedString;
                        break;
                    case TextPostfixTypes.UOM_Fuel:
                        text += ComponentFactory.UOM_FuelString;
                        break;
                }

                Entity.Value = text;

                ApplyAlerts(rawValue);
            }

            /// <summary>
            /// Colours are recomputed only when the numeric value changes; a value that is not a
            /// number leaves the last colours on screen.
            /// </summary>
            private void ApplyAlerts(object rawValue)
            {
                if (rawValue == null)
                {
                    return;
                }

                var newRawValue = TelemetryValueHelper.RawToDecimal(rawValue);
                if (!newRawValue.HasValue || newRawValue.Value == _lastRawValue)
                {
                    return;
                }

                _lastRawValue = newRawValue.Value;

                var (alertTextColor, alertBackgroundColor) = _alertHelper.GetAlertColor(_lastRawValue);

                Entity.TextColor = alertTextColor ?? Params.TextColor ?? SKColors.White;
                Entity.BackgroundColor = alertBackgroundColor ?? Params.BackgroundColor ?? Skins.Transparent;
            }
        }
    }
}
