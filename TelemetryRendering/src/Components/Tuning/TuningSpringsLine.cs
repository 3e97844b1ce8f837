/*
 * Shows one two-row line of spring statistics: a lap label, a Min row and a Max row of per-phase
 * spring values, four travel-limit counters and a lap time. The constructor lays out 44 float
 * cells in Columns, whose indices are tied to the ColumnField enum, plus string label cells, and
 * registers them all in Elements. Update, UpdateAverages and UpdateFastest each fill the cells
 * from one TuningData_Springs record. Update reads that record from the telemetry for the current
 * lap, while the other two receive it as an argument. For straight-line phases, each fill reduces
 * the inner and outer wheel of an axle to one value. HighlightExtents compares the values already
 * in the cells with an extents record, so it gives useful results only after one of those fills.
 * Reset clears values and highlights, and Render draws the line unless it is hidden.
 */
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;

using TelemetryRendering.Layouts;
using TelemetryRendering.Layouts.ComponentParams;
using TelemetryRendering.LayoutEntities;

namespace TelemetryRendering.Components.Tuning
{
  /// <summary>
  /// Within this class, cells are created only in the constructor. Later methods change only their
  /// values, highlights and text colour, so the layout stays fixed once built.
  /// </summary>
  public class TuningSpringsLine : ComponentBaseTuning<EmptyParams>, IComponent
  {
    /// <summary>
    /// Cell order in Columns follows this enum, so (int)ColumnField gives a cell's index. The first
    /// 20 values (Min_*) fill the top row and the next 20 (Max_*) the bottom row. The last four are
    /// travel-limit counts placed after the Max row on the bottom line. Reordering members moves
    /// data between cells.
    /// </summary>
    private enum ColumnField
    {
      /// <summary>
      /// Each corner phase takes four cells in the order OF, IF, IR, OR. Update writes index 0 from
      /// OF and index 1 from IF, matching this order rather than the order of the assignments.
      /// </summary>
      Min_CornerEntry_OF, Min_CornerEntry_IF, Min_CornerEntry_IR, Min_CornerEntry_OR,
      /// <summary>
      /// MidCorner takes indices 4-7, between entry and exit. Cell x positions grow with the index,
      /// so the corner phases read entry, mid, exit from left to right.
      /// </summary>
      Min_MidCorner_OF, Min_MidCorner_IF, Min_MidCorner_IR, Min_MidCorner_OR,
      /// <summary>
      /// CornerExit takes indices 8-11, the last of the per-wheel cells in the Min row.
      /// </summary>
      Min_CornerExit_OF, Min_CornerExit_IF, Min_CornerExit_IR, Min_CornerExit_OR,

      /// <summary>
      /// Straight-line phases have two cells each, front (BF) and rear (BR). Their value combines
      /// the inner and outer wheel of that axle.
      /// </summary>
      Min_Accel_BF, Min_Accel_BR, Min_Brake_BF, Min_Brake_BR,
      /// <summary>
      /// Indices 12-19 run Accel, Brake, HardAccel and HardBraking, with BF before BR in each pair.
      /// So Min_Accel_BF is 12 and Min_HardBraking_BR is 19.
      /// </summary>
      Min_HardAccel_BF, Min_HardAccel_BR, Min_HardBraking_BF, Min_HardBraking_BR,

      /// <summary>
      /// Max_CornerEntry_OF has value 20, the index where the constructor's loop moves to the
      /// second row. Each Max member equals its Min counterpart plus 20.
      /// </summary>
      Max_CornerEntry_OF, Max_CornerEntry_IF, Max_CornerEntry_IR, Max_CornerEntry_OR,
      Max_MidCorner_OF, Max_MidCorner_IF, Max_MidCorner_IR, Max_MidCorner_OR,
      Max_CornerExit_OF, Max_CornerExit_IF, Max_CornerExit_IR, Max_CornerExit_OR,

      /// <summary>
      /// Max_Accel_BF is 32, exactly 20 above Min_Accel_BF, so it sits directly under that cell.
      /// </summary>
      Max_Accel_BF, Max_Accel_BR, Max_Brake_BF, Max_Brake_BR,
      /// <summary>
      /// Max_HardBraking_BR is 39, the last spring cell and the last index that gets the P0 format.
      /// </summary>
      Max_HardAccel_BF, Max_HardAccel_BR, Max_HardBraking_BF, Max_HardBraking_BR,

      /// <summary>
      /// TravelLimit_OF is 40 and TravelLimit_OR is 43, the highest index the constructor creates.
      /// These four cells use the same OF, IF, IR, OR wheel order as the corner cells.
      /// </summary>
      TravelLimit_OF, TravelLimit_IF, TravelLimit_IR, TravelLimit_OR
    }

    /// <summary>
    /// The background rectangle behind both rows. Its width is recalculated at the end of the
    /// constructor so that it covers every cell.
    /// </summary>
    private BackgroundEntity _bg;
    /// <summary>
    /// Lap label spanning both rows. Update writes the lap number here, UpdateAverages writes Avg
    /// and UpdateFastest writes Fast.
    /// </summary>
    public CellEntity<string> LapNumberColumn;
    /// <summary>
    /// Lap time cell spanning both rows at the right end. Every fill method and UpdateLastLap write
    /// it, and it is the only text cell that HighlightExtents touches.
    /// </summary>
    public CellEntity<string> LapTimeColumn;

    /// <summary>
    /// Row captions to the right of the lap label: MinColumn is on the top row and MaxColumn is
    /// under it. Each fill method sets them to Min % and Max %, and Reset blanks them.
    /// </summary>
    public CellEntity<string> MinColumn;
    public CellEntity<string> MaxColumn;

    /// <summary>
    /// Fixed at construction and read only by Update, to pick which data set of the lap group it
    /// shows.
    /// </summary>
    private TuningSpringSources _springSource;

    /// <summary>
    /// Default size for the base component. The constructor's own layout does not read these
    /// numbers; it builds a block 1890 wide and two rowHeights tall.
    /// </summary>
    protected override int DefaultWidth => 1900;
    protected override int DefaultHeight => 30;

    protected override bool LockAspect => false;
    public string Editor_ComponentName => "Tuning Springs Line";

    /// <summary>
    /// Holds the 44 numeric cells in ColumnField order. Every method indexes it by enum value, so
    /// adding, removing or reordering entries from outside moves data into the wrong cells.
    /// </summary>
    public List<CellEntity<float>> Columns = new List<CellEntity<float>>();

    /// <summary>
    /// Builds a two-row line. The lap number and lap time cells span both rows, the top row holds
    /// 20 Min cells and the bottom row holds 20 Max cells plus 4 travel-limit cells. Every data
    /// cell is 70 wide.
    /// </summary>
    public TuningSpringsLine(TuningSpringSources springSource, int x, int y, int width, int rowHeight, Anchor anchor) : base(new PageComponent(PageComponentTypes.None, x, y, width, rowHeight, anchor))
    {
      // xPos and yPos are offsets inside the component and start at 0.
      int xPos = 0; int yPos = 0;
      _springSource = springSource;

      var bgColor = Skins.TimingHeader_BG;
      var textColor = Skins.TimingHeader_Text;

      var font = TextEntity.Font_Default;
      // A new instance starts with an empty list, so after the loop it holds exactly the 44 cells
      // created there.
      Columns.Clear();

      // The lap number cell is 16 narrower than c_width and the lap time cell is 16 wider, so
      // together they take the same space as two standard cells.
      int c_width = 70;
      // The background covers both rows. The width argument passed here is overwritten after the
      // loop.
      _bg = new BackgroundEntity(
        x: xPos, y: yPos,
        width: width, height: rowHeight * 2,
        backgroundColor: bgColor
      );

      // Lap label: 70 - 16 = 54 wide and two rows tall, at the left edge.
      LapNumberColumn = new CellEntity<string>(xPos, yPos, c_width - 16, rowHeight*2, font, fontSize: 14, align: AlignmentMethods.Center, textColor: SKColors.White);
      
      // Advances past the lap label, so xPos is now 54.
      xPos += c_width - 16;
      // Both captions share x = 54. The Max caption sits one rowHeight lower.
      MinColumn = new CellEntity<string>(xPos, yPos, c_width, rowHeight, font, fontSize: 14, align: AlignmentMethods.Center);
      MaxColumn = new CellEntity<string>(xPos, yPos+rowHeight, c_width, rowHeight, font, fontSize: 14, align: AlignmentMethods.Center);
      // Data cells start at 54 + 70 = 124.
      xPos += c_width;

      // Indices into Columns that get a shaded background. The same slots are used in the Min row
      // (0-19) and in the Max row (20-39), so both rows show the same shading pattern.
      var HighlightColumns = new int[] {
        0, 1, 2, 3,
        8, 9, 10, 11,
        
        14, 15, 18, 19,
        20, 21, 22, 23,

        28, 29, 30, 31,
        34, 35, 38, 39
      };

      // col_xpos walks across a row while xPos keeps the row start, so the loop can return to it
      // at index 20.
      int col_xpos = xPos;
      int col_yPos = yPos;
      // The loop count of 44 must equal the number of ColumnField members. Update indexes Columns
      // by those members, so a smaller count throws when the travel-limit cells are read.
      for (int i = 0; i < 44; i++)
      {
        // At index 20 the x position goes back to the start and y moves down one row, so the Max
        // cells sit directly under their matching Min cells.
        if (i == 20)
        {
          col_xpos = xPos;
          col_yPos += rowHeight;
        }

        // Every data cell has the same size, 70 by rowHeight. Only its position, format and
        // colours differ.
        var cell = new CellEntity<float>(col_xpos, col_yPos, c_width, rowHeight, font, fontSize: 14, align: AlignmentMethods.Center);
        
        // Starts at zero, the same value Reset writes.
        cell.Value = 0;

        // Spring values are fractions shown as percentages with "P0" (0.42 shows as 42%).
        // Travel-limit cells hold raw counts and use "#".
        if (i < 40)
        {
          cell.ValueFmt = "P0";
        }
        else
        {
          cell.ValueFmt = "#";
          cell.HightlightColor = SKColors.DarkRed;
        }

        // These ranges set the highlight colour of the Min and Max cells. Travel-limit cells
        // (40-43) keep the DarkRed set in the else branch above.
        if (i >= 0 && i <= 19)
          cell.HightlightColor = SKColors.DarkBlue;
        else if (i >= 20 && i <= 39)
          cell.HightlightColor = SKColors.DarkRed;

        // Contains does a linear search of 24 entries for each cell. The shaded slots are
        // CornerEntry (0-3), CornerExit (8-11), Brake (14-15) and HardBraking (18-19), plus the
        // same slots shifted by 20 in the Max row. MidCorner, Accel and HardAccel stay unshaded,
        // so shaded and plain groups alternate across the row. Travel-limit cells 40-43 are never
        // shaded.
        if (HighlightColumns.Contains(i))
          cell.BackgroundColor = SKColors.DarkSlateGray;

        // Cells are appended in loop order, so list index i equals ColumnField value i.
        Columns.Add(cell);
        // After index 43, col_xpos is 124 + 24 * 70 = 1804.
        col_xpos += c_width;
      }

      // The lap time cell goes to the right of the widest row. That row is the bottom one, with 24
      // cells.
      xPos = col_xpos;

      // The lap time cell is 70 + 16 = 86 wide at x = 1804. It ends at 1890, the same width the
      // background is given below.
      LapTimeColumn = new CellEntity<string>(xPos, yPos, c_width+16, rowHeight * 2, font, fontSize: 14, align: AlignmentMethods.Center, textColor: SKColors.White);

      Elements = new List<ILayoutEntity>()
      {
        _bg,
        LapNumberColumn,
        LapTimeColumn, 
        MinColumn, MaxColumn
      };
      // Data cells are added after the labels, so they are drawn on top of the background.
      Elements.AddRange(Columns);

      // Recomputes the background width. With 44 columns this is ((44-4)/2)*70 + 7*70 = 20*70 +
      // 490 = 1890, which replaces the width passed to the constructor.
      _bg.Width = ((Columns.Count-4)/2) * c_width + 7* c_width;
    }

    /// <summary>
    /// Blanks the text cells and sets every numeric cell to 0 with no highlight, including the
    /// travel-limit cells. MinColumn and MaxColumn highlights and all text colours stay as they
    /// are.
    /// </summary>
    public void Reset()
    {
      // An empty string leaves the label blank until the next fill writes a lap number, Avg or
      // Fast.
      LapNumberColumn.Value = "";
      LapNumberColumn.Highlight = false;

      LapTimeColumn.Value = "";
      LapTimeColumn.Highlight = false;

      MinColumn.Value = ""; 
      MaxColumn.Value = "";

      // Walks all 44 cells, so no highlight from an earlier lap or an earlier HighlightExtents
      // call survives.
      Columns.ForEach(e =>
      {
        e.Value = 0;
        e.Highlight = false;
      });
    }

    /// <summary>
    /// Overrides the White text colour that the constructor gave the lap label and lap time cells,
    /// and the default text colour of every other cell.
    /// </summary>
    public void SetTextColor(SKColor textColor)
    {
      LapNumberColumn.TextColor = textColor;
      LapTimeColumn.TextColor = textColor;

      MinColumn.TextColor = textColor;
      MaxColumn.TextColor = textColor;

      Columns.ForEach(e => { e.TextColor = textColor; });
    }

    /// <summary>
    /// Fills the whole line for the lap the player is currently on. Each call rereads that lap's
    /// data and overwrites every numeric cell. Spring-cell highlights are left alone; only the
    /// travel-limit highlights change.
    /// </summary>
    public void Update(Telemetry telemetry)
    {
      // The lap number is taken before the data lookup, so the label is filled in even if
      // SpringsGroupForLap fails.
      LapNumberColumn.Value = telemetry.Player.CurrentLapNum.ToString();
      // The captions are written on every fill because Reset blanks them.
      MinColumn.Value = "Min %";
      MaxColumn.Value = "Max %";

      // Assigned in both branches. SpringsGroupForLap receives the same lap number in each branch;
      // only the chosen data set differs.
      TuningData_Springs sd;
      // Selects the kerb-excluded or all-data set for the current lap. Any other source value is
      // treated as All.
      if(_springSource == TuningSpringSources.NoRumble)
      {
        sd = telemetry.TuningResults.Springs.SpringsGroupForLap(telemetry.Player.CurrentLapNum).NoRumble;
      }
      else 
      {
        sd = telemetry.TuningResults.Springs.SpringsGroupForLap(telemetry.Player.CurrentLapNum).All;
      }
      // The lap time of the chosen data set, formatted by the ToLapTimeString extension.
      // HighlightExtents later compares this exact string.
      LapTimeColumn.Value = sd.LapTime.ToLapTimeString();

      // Straight-line cells take the smaller of the inner and outer wheel on each axle. Min uses
      // Math.Min here and Max uses Math.Max further down, so each cell shows the most extreme
      // value of that axle.
      Columns[(int)ColumnField.Min_Accel_BF].Value = System.Math.Min(sd.Acceleration.IF_SpringMin, sd.Acceleration.OF_SpringMin);
      // Example: rear values IR 0.35 and OR 0.22 reduce to 0.22, which shows as 22% in
      // Min_Accel_BR.
      Columns[(int)ColumnField.Min_Accel_BR].Value = System.Math.Min(sd.Acceleration.IR_SpringMin, sd.Acceleration.OR_SpringMin);
      Columns[(int)ColumnField.Min_Brake_BF].Value = System.Math.Min(sd.Braking.IF_SpringMin, sd.Braking.OF_SpringMin);
      Columns[(int)ColumnField.Min_Brake_BR].Value = System.Math.Min(sd.Braking.IR_SpringMin, sd.Braking.OR_SpringMin);
      // Corner phases keep one cell per wheel, so their values are copied directly with no
      // reduction.
      Columns[(int)ColumnField.Min_CornerEntry_IF].Value = sd.CornerEntry.IF_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_OF].Value = sd.CornerEntry.OF_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_IR].Value = sd.CornerEntry.IR_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_OR].Value = sd.CornerEntry.OR_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_IF].Value = sd.CornerExit.IF_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_OF].Value = sd.CornerExit.OF_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_IR].Value = sd.CornerExit.IR_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_OR].Value = sd.CornerExit.OR_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_IF].Value = sd.MidCorner.IF_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_OF].Value = sd.MidCorner.OF_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_IR].Value = sd.MidCorner.IR_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_OR].Value = sd.MidCorner.OR_SpringMin;
      // Hard acceleration and hard braking reduce their axle pairs the same way as the ordinary
      // phases.
      Columns[(int)ColumnField.Min_HardAccel_BF].Value = System.Math.Min(sd.HardAcceleration.IF_SpringMin, sd.HardAcceleration.OF_SpringMin);
      Columns[(int)ColumnField.Min_HardAccel_BR].Value = System.Math.Min(sd.HardAcceleration.IR_SpringMin, sd.HardAcceleration.OR_SpringMin);
      Columns[(int)ColumnField.Min_HardBraking_BF].Value = System.Math.Min(sd.HardBraking.IF_SpringMin, sd.HardBraking.OF_SpringMin);
      Columns[(int)ColumnField.Min_HardBraking_BR].Value = System.Math.Min(sd.HardBraking.IR_SpringMin, sd.HardBraking.OR_SpringMin);

      // Max row: same cells as the Min row, filled from the SpringMax values. Example: front IF
      // 0.80 and OF 0.91 give 0.91 in Max_Accel_BF, shown as 91%.
      Columns[(int)ColumnField.Max_Accel_BF].Value = System.Math.Max(sd.Acceleration.IF_SpringMax, sd.Acceleration.OF_SpringMax);
      Columns[(int)ColumnField.Max_Accel_BR].Value = System.Math.Max(sd.Acceleration.IR_SpringMax, sd.Acceleration.OR_SpringMax);
      Columns[(int)ColumnField.Max_Brake_BF].Value = System.Math.Max(sd.Braking.IF_SpringMax, sd.Braking.OF_SpringMax);
      Columns[(int)ColumnField.Max_Brake_BR].Value = System.Math.Max(sd.Braking.IR_SpringMax, sd.Braking.OR_SpringMax);
      Columns[(int)ColumnField.Max_CornerEntry_IF].Value = sd.CornerEntry.IF_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_OF].Value = sd.CornerEntry.OF_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_IR].Value = sd.CornerEntry.IR_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_OR].Value = sd.CornerEntry.OR_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_IF].Value = sd.CornerExit.IF_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_OF].Value = sd.CornerExit.OF_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_IR].Value = sd.CornerExit.IR_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_OR].Value = sd.CornerExit.OR_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_IF].Value = sd.MidCorner.IF_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_OF].Value = sd.MidCorner.OF_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_IR].Value = sd.MidCorner.IR_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_OR].Value = sd.MidCorner.OR_SpringMax;
      Columns[(int)ColumnField.Max_HardAccel_BF].Value = System.Math.Max(sd.HardAcceleration.IF_SpringMax, sd.HardAcceleration.OF_SpringMax);
      Columns[(int)ColumnField.Max_HardAccel_BR].Value = System.Math.Max(sd.HardAcceleration.IR_SpringMax, sd.HardAcceleration.OR_SpringMax);
      Columns[(int)ColumnField.Max_HardBraking_BF].Value = System.Math.Max(sd.HardBraking.IF_SpringMax, sd.HardBraking.OF_SpringMax);
      Columns[(int)ColumnField.Max_HardBraking_BR].Value = System.Math.Max(sd.HardBraking.IR_SpringMax, sd.HardBraking.OR_SpringMax);

      // Travel-limit cells are highlighted whenever the limit was reached at least once.
      // HighlightExtents does not change these highlights.
      Columns[(int)ColumnField.TravelLimit_OF].Value = sd.OF_TravelLimitReached;
      // Example: a count of 3 shows as 3 and turns the highlight on; a count of 0 turns it off, so
      // a lap without hits clears a highlight left from an earlier lap.
      Columns[(int)ColumnField.TravelLimit_OF].Highlight = sd.OF_TravelLimitReached > 0;

      Columns[(int)ColumnField.TravelLimit_IF].Value = sd.IF_TravelLimitReached;
      Columns[(int)ColumnField.TravelLimit_IF].Highlight = sd.IF_TravelLimitReached > 0;

      Columns[(int)ColumnField.TravelLimit_IR].Value = sd.IR_TravelLimitReached;
      Columns[(int)ColumnField.TravelLimit_IR].Highlight = sd.IR_TravelLimitReached > 0;

      Columns[(int)ColumnField.TravelLimit_OR].Value = sd.OR_TravelLimitReached;
      Columns[(int)ColumnField.TravelLimit_OR].Highlight = sd.OR_TravelLimitReached > 0;
    }

    /// <summary>
    /// Only the lap time cell changes. All other values and every highlight stay as the last fill
    /// left them.
    /// </summary>
    public void UpdateLastLap(decimal lastLapTime)
    {
      LapTimeColumn.Value = lastLapTime.ToLapTimeString();
    }

    /// <summary>
    /// Shows the average-lap row. Travel-limit cells are not written here, so they keep whatever
    /// values and highlights they held before.
    /// </summary>
    public void UpdateAverages(TuningData_Springs avgSpringValues)
    {
      // Avg replaces the lap number; Update writes the number back on its next call.
      LapNumberColumn.Value = "Avg";
      MinColumn.Value = "Min %";
      MaxColumn.Value = "Max %";

      LapTimeColumn.Value = avgSpringValues.LapTime.ToLapTimeString();
      // Uses the same reductions as Update, so HighlightExtents can compare these cells the same
      // way.
      Columns[(int)ColumnField.Min_Accel_BF].Value = System.Math.Min(avgSpringValues.Acceleration.IF_SpringMin, avgSpringValues.Acceleration.OF_SpringMin);
      Columns[(int)ColumnField.Min_Accel_BR].Value = System.Math.Min(avgSpringValues.Acceleration.IR_SpringMin, avgSpringValues.Acceleration.OR_SpringMin);
      Columns[(int)ColumnField.Min_Brake_BF].Value = System.Math.Min(avgSpringValues.Braking.IF_SpringMin, avgSpringValues.Braking.OF_SpringMin);
      Columns[(int)ColumnField.Min_Brake_BR].Value = System.Math.Min(avgSpringValues.Braking.IR_SpringMin, avgSpringValues.Braking.OR_SpringMin);
      Columns[(int)ColumnField.Min_CornerEntry_IF].Value = avgSpringValues.CornerEntry.IF_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_OF].Value = avgSpringValues.CornerEntry.OF_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_IR].Value = avgSpringValues.CornerEntry.IR_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_OR].Value = avgSpringValues.CornerEntry.OR_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_IF].Value = avgSpringValues.CornerExit.IF_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_OF].Value = avgSpringValues.CornerExit.OF_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_IR].Value = avgSpringValues.CornerExit.IR_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_OR].Value = avgSpringValues.CornerExit.OR_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_IF].Value = avgSpringValues.MidCorner.IF_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_OF].Value = avgSpringValues.MidCorner.OF_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_IR].Value = avgSpringValues.MidCorner.IR_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_OR].Value = avgSpringValues.MidCorner.OR_SpringMin;
      Columns[(int)ColumnField.Min_HardAccel_BF].Value = System.Math.Min(avgSpringValues.HardAcceleration.IF_SpringMin, avgSpringValues.HardAcceleration.OF_SpringMin);
      Columns[(int)ColumnField.Min_HardAccel_BR].Value = System.Math.Min(avgSpringValues.HardAcceleration.IR_SpringMin, avgSpringValues.HardAcceleration.OR_SpringMin);
      Columns[(int)ColumnField.Min_HardBraking_BF].Value = System.Math.Min(avgSpringValues.HardBraking.IF_SpringMin, avgSpringValues.HardBraking.OF_SpringMin);
      Columns[(int)ColumnField.Min_HardBraking_BR].Value = System.Math.Min(avgSpringValues.HardBraking.IR_SpringMin, avgSpringValues.HardBraking.OR_SpringMin);

      Columns[(int)ColumnField.Max_Accel_BF].Value = System.Math.Max(avgSpringValues.Acceleration.IF_SpringMax, avgSpringValues.Acceleration.OF_SpringMax);
      Columns[(int)ColumnField.Max_Accel_BR].Value = System.Math.Max(avgSpringValues.Acceleration.IR_SpringMax, avgSpringValues.Acceleration.OR_SpringMax);
      Columns[(int)ColumnField.Max_Brake_BF].Value = System.Math.Max(avgSpringValues.Braking.IF_SpringMax, avgSpringValues.Braking.OF_SpringMax);
      Columns[(int)ColumnField.Max_Brake_BR].Value = System.Math.Max(avgSpringValues.Braking.IR_SpringMax, avgSpringValues.Braking.OR_SpringMax);
      Columns[(int)ColumnField.Max_CornerEntry_IF].Value = avgSpringValues.CornerEntry.IF_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_OF].Value = avgSpringValues.CornerEntry.OF_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_IR].Value = avgSpringValues.CornerEntry.IR_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_OR].Value = avgSpringValues.CornerEntry.OR_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_IF].Value = avgSpringValues.CornerExit.IF_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_OF].Value = avgSpringValues.CornerExit.OF_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_IR].Value = avgSpringValues.CornerExit.IR_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_OR].Value = avgSpringValues.CornerExit.OR_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_IF].Value = avgSpringValues.MidCorner.IF_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_OF].Value = avgSpringValues.MidCorner.OF_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_IR].Value = avgSpringValues.MidCorner.IR_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_OR].Value = avgSpringValues.MidCorner.OR_SpringMax;
      Columns[(int)ColumnField.Max_HardAccel_BF].Value = System.Math.Max(avgSpringValues.HardAcceleration.IF_SpringMax, avgSpringValues.HardAcceleration.OF_SpringMax);
      Columns[(int)ColumnField.Max_HardAccel_BR].Value = System.Math.Max(avgSpringValues.HardAcceleration.IR_SpringMax, avgSpringValues.HardAcceleration.OR_SpringMax);
      Columns[(int)ColumnField.Max_HardBraking_BF].Value = System.Math.Max(avgSpringValues.HardBraking.IF_SpringMax, avgSpringValues.HardBraking.OF_SpringMax);
      Columns[(int)ColumnField.Max_HardBraking_BR].Value = System.Math.Max(avgSpringValues.HardBraking.IR_SpringMax, avgSpringValues.HardBraking.OR_SpringMax);
    }

    /// <summary>
    /// Shows the fastest-lap row. This method fills the same cells as Update, including the
    /// travel-limit cells.
    /// </summary>
    public void UpdateFastest(TuningData_Springs fastestSpringValues)
    {
      // Fast replaces the lap number in the label cell.
      LapNumberColumn.Value = "Fast";

      MinColumn.Value = "Min %";
      MaxColumn.Value = "Max %";

      LapTimeColumn.Value = fastestSpringValues.LapTime.ToLapTimeString();
      Columns[(int)ColumnField.Min_Accel_BF].Value = System.Math.Min(fastestSpringValues.Acceleration.IF_SpringMin, fastestSpringValues.Acceleration.OF_SpringMin);
      Columns[(int)ColumnField.Min_Accel_BR].Value = System.Math.Min(fastestSpringValues.Acceleration.IR_SpringMin, fastestSpringValues.Acceleration.OR_SpringMin);
      Columns[(int)ColumnField.Min_Brake_BF].Value = System.Math.Min(fastestSpringValues.Braking.IF_SpringMin, fastestSpringValues.Braking.OF_SpringMin);
      Columns[(int)ColumnField.Min_Brake_BR].Value = System.Math.Min(fastestSpringValues.Braking.IR_SpringMin, fastestSpringValues.Braking.OR_SpringMin);
      Columns[(int)ColumnField.Min_CornerEntry_IF].Value = fastestSpringValues.CornerEntry.IF_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_OF].Value = fastestSpringValues.CornerEntry.OF_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_IR].Value = fastestSpringValues.CornerEntry.IR_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_OR].Value = fastestSpringValues.CornerEntry.OR_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_IF].Value = fastestSpringValues.CornerExit.IF_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_OF].Value = fastestSpringValues.CornerExit.OF_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_IR].Value = fastestSpringValues.CornerExit.IR_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_OR].Value = fastestSpringValues.CornerExit.OR_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_IF].Value = fastestSpringValues.MidCorner.IF_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_OF].Value = fastestSpringValues.MidCorner.OF_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_IR].Value = fastestSpringValues.MidCorner.IR_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_OR].Value = fastestSpringValues.MidCorner.OR_SpringMin;
      Columns[(int)ColumnField.Min_HardAccel_BF].Value = System.Math.Min(fastestSpringValues.HardAcceleration.IF_SpringMin, fastestSpringValues.HardAcceleration.OF_SpringMin);
      Columns[(int)ColumnField.Min_HardAccel_BR].Value = System.Math.Min(fastestSpringValues.HardAcceleration.IR_SpringMin, fastestSpringValues.HardAcceleration.OR_SpringMin);
      Columns[(int)ColumnField.Min_HardBraking_BF].Value = System.Math.Min(fastestSpringValues.HardBraking.IF_SpringMin, fastestSpringValues.HardBraking.OF_SpringMin);
      Columns[(int)ColumnField.Min_HardBraking_BR].Value = System.Math.Min(fastestSpringValues.HardBraking.IR_SpringMin, fastestSpringValues.HardBraking.OR_SpringMin);

      Columns[(int)ColumnField.Max_Accel_BF].Value = System.Math.Max(fastestSpringValues.Acceleration.IF_SpringMax, fastestSpringValues.Acceleration.OF_SpringMax);
      Columns[(int)ColumnField.Max_Accel_BR].Value = System.Math.Max(fastestSpringValues.Acceleration.IR_SpringMax, fastestSpringValues.Acceleration.OR_SpringMax);
      Columns[(int)ColumnField.Max_Brake_BF].Value = System.Math.Max(fastestSpringValues.Braking.IF_SpringMax, fastestSpringValues.Braking.OF_SpringMax);
      Columns[(int)ColumnField.Max_Brake_BR].Value = System.Math.Max(fastestSpringValues.Braking.IR_SpringMax, fastestSpringValues.Braking.OR_SpringMax);
      Columns[(int)ColumnField.Max_CornerEntry_IF].Value = fastestSpringValues.CornerEntry.IF_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_OF].Value = fastestSpringValues.CornerEntry.OF_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_IR].Value = fastestSpringValues.CornerEntry.IR_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_OR].Value = fastestSpringValues.CornerEntry.OR_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_IF].Value = fastestSpringValues.CornerExit.IF_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_OF].Value = fastestSpringValues.CornerExit.OF_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_IR].Value = fastestSpringValues.CornerExit.IR_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_OR].Value = fastestSpringValues.CornerExit.OR_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_IF].Value = fastestSpringValues.MidCorner.IF_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_OF].Value = fastestSpringValues.MidCorner.OF_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_IR].Value = fastestSpringValues.MidCorner.IR_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_OR].Value = fastestSpringValues.MidCorner.OR_SpringMax;
      Columns[(int)ColumnField.Max_HardAccel_BF].Value = System.Math.Max(fastestSpringValues.HardAcceleration.IF_SpringMax, fastestSpringValues.HardAcceleration.OF_SpringMax);
      Columns[(int)ColumnField.Max_HardAccel_BR].Value = System.Math.Max(fastestSpringValues.HardAcceleration.IR_SpringMax, fastestSpringValues.HardAcceleration.OR_SpringMax);
      Columns[(int)ColumnField.Max_HardBraking_BF].Value = System.Math.Max(fastestSpringValues.HardBraking.IF_SpringMax, fastestSpringValues.HardBraking.OF_SpringMax);
      Columns[(int)ColumnField.Max_HardBraking_BR].Value = System.Math.Max(fastestSpringValues.HardBraking.IR_SpringMax, fastestSpringValues.HardBraking.OR_SpringMax);

      // Unlike UpdateAverages, the fastest-lap fill also sets the four travel-limit counts and
      // their highlights.
      Columns[(int)ColumnField.TravelLimit_OF].Value = fastestSpringValues.OF_TravelLimitReached;
      Columns[(int)ColumnField.TravelLimit_OF].Highlight = fastestSpringValues.OF_TravelLimitReached > 0;

      Columns[(int)ColumnField.TravelLimit_IF].Value = fastestSpringValues.IF_TravelLimitReached;
      Columns[(int)ColumnField.TravelLimit_IF].Highlight = fastestSpringValues.IF_TravelLimitReached > 0;

      Columns[(int)ColumnField.TravelLimit_IR].Value = fastestSpringValues.IR_TravelLimitReached;
      Columns[(int)ColumnField.TravelLimit_IR].Highlight = fastestSpringValues.IR_TravelLimitReached > 0;

      Columns[(int)ColumnField.TravelLimit_OR].Value = fastestSpringValues.OR_TravelLimitReached;
      Columns[(int)ColumnField.TravelLimit_OR].Highlight = fastestSpringValues.OR_TravelLimitReached > 0;
    }

    /// <summary>
    /// Highlights each cell whose value equals the matching value in extents, using the same
    /// min/max reduction that filled the cell. Matching is exact float equality, so the extents
    /// must come from the same source values.
    /// </summary>
    public void HighlightExtents(TuningData_Springs extents)
    {
      // Lap times are compared as formatted strings. Two times that format the same count as a
      // match.
      LapTimeColumn.Highlight = LapTimeColumn.Value == extents.LapTime.ToLapTimeString();

      // Each compared cell gets Highlight true on a match and false otherwise, so this call also
      // clears highlights set by an earlier call. Corner cells compare against the per-wheel
      // extent directly.
      Columns[(int)ColumnField.Min_CornerEntry_IF].Highlight = Columns[(int)ColumnField.Min_CornerEntry_IF].Value == extents.CornerEntry.IF_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_OF].Highlight = Columns[(int)ColumnField.Min_CornerEntry_OF].Value == extents.CornerEntry.OF_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_IR].Highlight = Columns[(int)ColumnField.Min_CornerEntry_IR].Value == extents.CornerEntry.IR_SpringMin;
      Columns[(int)ColumnField.Min_CornerEntry_OR].Highlight = Columns[(int)ColumnField.Min_CornerEntry_OR].Value == extents.CornerEntry.OR_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_IF].Highlight = Columns[(int)ColumnField.Min_CornerExit_IF].Value == extents.CornerExit.IF_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_OF].Highlight = Columns[(int)ColumnField.Min_CornerExit_OF].Value == extents.CornerExit.OF_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_IR].Highlight = Columns[(int)ColumnField.Min_CornerExit_IR].Value == extents.CornerExit.IR_SpringMin;
      Columns[(int)ColumnField.Min_CornerExit_OR].Highlight = Columns[(int)ColumnField.Min_CornerExit_OR].Value == extents.CornerExit.OR_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_IF].Highlight = Columns[(int)ColumnField.Min_MidCorner_IF].Value == extents.MidCorner.IF_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_OF].Highlight = Columns[(int)ColumnField.Min_MidCorner_OF].Value == extents.MidCorner.OF_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_IR].Highlight = Columns[(int)ColumnField.Min_MidCorner_IR].Value == extents.MidCorner.IR_SpringMin;
      Columns[(int)ColumnField.Min_MidCorner_OR].Highlight = Columns[(int)ColumnField.Min_MidCorner_OR].Value == extents.MidCorner.OR_SpringMin;
      // Straight-line cells first reduce the extents with Math.Min, as the fill did. Example: a
      // cell holding 0.28 from min(0.31, 0.28) is highlighted when the extents give IF 0.30 and OF
      // 0.28, because min(0.30, 0.28) is also 0.28.
      Columns[(int)ColumnField.Min_Accel_BF].Highlight = Columns[(int)ColumnField.Min_Accel_BF].Value == System.Math.Min(extents.Acceleration.IF_SpringMin, extents.Acceleration.OF_SpringMin);
      Columns[(int)ColumnField.Min_Accel_BR].Highlight = Columns[(int)ColumnField.Min_Accel_BR].Value == System.Math.Min(extents.Acceleration.IR_SpringMin, extents.Acceleration.OR_SpringMin);
      Columns[(int)ColumnField.Min_Brake_BF].Highlight = Columns[(int)ColumnField.Min_Brake_BF].Value == System.Math.Min(extents.Braking.IF_SpringMin, extents.Braking.OF_SpringMin);
      Columns[(int)ColumnField.Min_Brake_BR].Highlight = Columns[(int)ColumnField.Min_Brake_BR].Value == System.Math.Min(extents.Braking.IR_SpringMin, extents.Braking.OR_SpringMin);
      Columns[(int)ColumnField.Min_HardAccel_BF].Highlight = Columns[(int)ColumnField.Min_HardAccel_BF].Value == System.Math.Min(extents.HardAcceleration.IF_SpringMin, extents.HardAcceleration.OF_SpringMin);
      Columns[(int)ColumnField.Min_HardAccel_BR].Highlight = Columns[(int)ColumnField.Min_HardAccel_BR].Value == System.Math.Min(extents.HardAcceleration.IR_SpringMin, extents.HardAcceleration.OR_SpringMin);
      Columns[(int)ColumnField.Min_HardBraking_BF].Highlight = Columns[(int)ColumnField.Min_HardBraking_BF].Value == System.Math.Min(extents.HardBraking.IF_SpringMin, extents.HardBraking.OF_SpringMin);
      Columns[(int)ColumnField.Min_HardBraking_BR].Highlight = Columns[(int)ColumnField.Min_HardBraking_BR].Value == System.Math.Min(extents.HardBraking.IR_SpringMin, extents.HardBraking.OR_SpringMin);

      // The Max row applies Math.Max to the SpringMax extents, matching the reductions used by the
      // fill methods.
      Columns[(int)ColumnField.Max_CornerEntry_IF].Highlight = Columns[(int)ColumnField.Max_CornerEntry_IF].Value == extents.CornerEntry.IF_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_OF].Highlight = Columns[(int)ColumnField.Max_CornerEntry_OF].Value == extents.CornerEntry.OF_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_IR].Highlight = Columns[(int)ColumnField.Max_CornerEntry_IR].Value == extents.CornerEntry.IR_SpringMax;
      Columns[(int)ColumnField.Max_CornerEntry_OR].Highlight = Columns[(int)ColumnField.Max_CornerEntry_OR].Value == extents.CornerEntry.OR_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_IF].Highlight = Columns[(int)ColumnField.Max_CornerExit_IF].Value == extents.CornerExit.IF_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_OF].Highlight = Columns[(int)ColumnField.Max_CornerExit_OF].Value == extents.CornerExit.OF_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_IR].Highlight = Columns[(int)ColumnField.Max_CornerExit_IR].Value == extents.CornerExit.IR_SpringMax;
      Columns[(int)ColumnField.Max_CornerExit_OR].Highlight = Columns[(int)ColumnField.Max_CornerExit_OR].Value == extents.CornerExit.OR_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_IF].Highlight = Columns[(int)ColumnField.Max_MidCorner_IF].Value == extents.MidCorner.IF_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_OF].Highlight = Columns[(int)ColumnField.Max_MidCorner_OF].Value == extents.MidCorner.OF_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_IR].Highlight = Columns[(int)ColumnField.Max_MidCorner_IR].Value == extents.MidCorner.IR_SpringMax;
      Columns[(int)ColumnField.Max_MidCorner_OR].Highlight = Columns[(int)ColumnField.Max_MidCorner_OR].Value == extents.MidCorner.OR_SpringMax;
      Columns[(int)ColumnField.Max_Accel_BF].Highlight = Columns[(int)ColumnField.Max_Accel_BF].Value == System.Math.Max(extents.Acceleration.IF_SpringMax, extents.Acceleration.OF_SpringMax);
      Columns[(int)ColumnField.Max_Accel_BR].Highlight = Columns[(int)ColumnField.Max_Accel_BR].Value == System.Math.Max(extents.Acceleration.IR_SpringMax, extents.Acceleration.OR_SpringMax);
      Columns[(int)ColumnField.Max_Brake_BF].Highlight = Columns[(int)ColumnField.Max_Brake_BF].Value == System.Math.Max(extents.Braking.IF_SpringMax, extents.Braking.OF_SpringMax);
      Columns[(int)ColumnField.Max_Brake_BR].Highlight = Columns[(int)ColumnField.Max_Brake_BR].Value == System.Math.Max(extents.Braking.IR_SpringMax, extents.Braking.OR_SpringMax);
      Columns[(int)ColumnField.Max_HardAccel_BF].Highlight = Columns[(int)ColumnField.Max_HardAccel_BF].Value == System.Math.Max(extents.HardAcceleration.IF_SpringMax, extents.HardAcceleration.OF_SpringMax);
      Columns[(int)ColumnField.Max_HardAccel_BR].Highlight = Columns[(int)ColumnField.Max_HardAccel_BR].Value == System.Math.Max(extents.HardAcceleration.IR_SpringMax, extents.HardAcceleration.OR_SpringMax);
      Columns[(int)ColumnField.Max_HardBraking_BF].Highlight = Columns[(int)ColumnField.Max_HardBraking_BF].Value == System.Math.Max(extents.HardBraking.IF_SpringMax, extents.HardBraking.OF_SpringMax);
      Columns[(int)ColumnField.Max_HardBraking_BR].Highlight = Columns[(int)ColumnField.Max_HardBraking_BR].Value == System.Math.Max(extents.HardBraking.IR_SpringMax, extents.HardBraking.OR_SpringMax);
    }

    /// <summary>
    /// Position comes from the base component, so the offsets given to the constructor are relative
    /// to X and Y.
    /// </summary>
    public void Render(RenderLayoutSkiaCanvasRendererBase canvas)
    {
      // A hidden line draws nothing, but the other methods keep updating its cell values.
      if (IsHidden)
        return;

      Render(canvas, X, Y);
    }
  }
}
