/*
 * Holds a fixed palette of named SkiaSharp colours as public static fields, grouped by the display
 * part each name refers to, with no methods or logic. The fields are not readonly, so any code can
 * reassign one at runtime, and later readers get the new value. SKColor is a value type, so each
 * field holds its own copy, and fields with the same RGB values do not change together.
 */
using SkiaSharp;

namespace TelemetryRendering
{
    public static class Skins
    {
        #region Standard
        /// <summary>
        /// Setting the alpha of black to 0 gives a fully transparent colour. Its RGB channels still
        /// read as black, which only matters where code reads the channels directly.
        /// </summary>
        public static SKColor Transparent = SKColors.Black.WithAlpha(0);
        /// <summary>
        /// A colour built from three channels is fully opaque, with alpha 255. Gauge_Text_Yellow
        /// and SessionInfoBar_SessionName repeat the values 255,179,18, so changing this yellow
        /// means editing all three fields.
        /// </summary>
        public static SKColor Class_BG_Yellow = new SKColor(255, 179, 18);
        public static SKColor Class_BG_LightBlue = new SKColor(47, 204, 255);
        public static SKColor Class_BG_DarkBlue = new SKColor(42, 124, 206);
        public static SKColor Class_BG_Green = new SKColor(140, 253, 19);
        public static SKColor Class_BG_Purple = new SKColor(239, 19, 253);
        public static SKColor Class_Text_Black = SKColors.Black;
        public static SKColor PositionBar_BG_Gold = new SKColor(184, 160, 10);
        public static SKColor PositionBar_BG_Silver = new SKColor(156, 166, 180);
        public static SKColor PositionBar_BG_Bronze = new SKColor(141, 113, 73);
        public static SKColor PositionBar_BG_Other = SKColors.Black;
        public static SKColor Position_BG = new SKColor(23, 33, 43);
        public static SKColor Position_Text_LightBlue = new SKColor(161, 179, 194);
        public static SKColor Position_Text_Gold = new SKColor(255, 215, 0);
        public static SKColor Position_Text_Silver = new SKColor(207, 223, 239);
        public static SKColor Position_Text_Bronze = new SKColor(193, 153, 110);
        /// <summary>
        /// The values 27,28,30 recur in Timing_BG_Row and SessionInfoBar_BG. The values 115,117,122
        /// recur in DataGrid_Border, TBC_Border and Gauge_Text_LightGray.
        /// </summary>
        public static SKColor DataGrid_BG = new SKColor(27, 28, 30);
        public static SKColor DataGrid_Border = new SKColor(115, 117, 122);
        /// <summary>
        /// The values 33,38,41 are shared with TBC_BG and Timing_BG_TimeAlternate. The alternate
        /// row values 17,19,16 match Timing_BG_Time.
        /// </summary>
        public static SKColor DataGrid_BG_Row = new SKColor(33, 38, 41);
        public static SKColor DataGrid_BG_RowAlternate = new SKColor(17, 19, 16);
        public static SKColor TBC_BG = new SKColor(33, 38, 41);
        public static SKColor TBC_Border = new SKColor(115, 117, 122);
        public static SKColor Gauge_Text_Yellow = new SKColor(255, 179, 18);
        public static SKColor Gauge_Text_LightGray = new SKColor(115, 117, 122);
        public static SKColor Widget_Text_WhiteSmoke = new SKColor(220, 220, 220);
        public static SKColor Timing_BG_Row = new SKColor(27, 28, 30);
        public static SKColor Timing_BG_RowAlternate = new SKColor(50, 58, 60);
        public static SKColor Timing_BG_Time = new SKColor(17, 19, 16);
        public static SKColor Timing_BG_TimeAlternate = new SKColor(33, 38, 41);
        /// <summary>
        /// An alpha of 20 out of 255 leaves about 8% opacity, so this shading blends lightly over
        /// whatever row background lies beneath it. Its RGB matches Timing_Text_Gap and
        /// Timing_Text_PitInOut.
        /// </summary>
        public static SKColor Timing_BG_Sector = new SKColor(183, 187, 37).WithAlpha(20);
        public static SKColor Timing_Text_Row = SKColors.White;
        public static SKColor Timing_Text_Time = SKColors.White;
        public static SKColor Timing_Text_Invalid = SKColors.Red;
        public static SKColor Timing_Text_Gap = new SKColor(183, 187, 37);
        public static SKColor Timing_Text_GapLeader = SKColors.Yellow;
        public static SKColor Timing_Text_PitInOut = new SKColor(183, 187, 37);
        public static SKColor Timing_Text_GapUp = new SKColor(69, 181, 10);
        public static SKColor Timing_Text_GapDown = new SKColor(199, 0, 0);
        public static SKColor Timing_Text_Penalty = SKColors.Red;
        public static SKColor Timing_Text_Focused = SKColors.GreenYellow;
        public static SKColor Timing_Text_PB = SKColors.LawnGreen;
        public static SKColor Timing_Text_SB = SKColors.Magenta;
        public static SKColor Timing_SectorDot_InProgress = SKColors.LawnGreen;
        public static SKColor Timing_SectorDot_Completed = SKColors.Gray;
        public static SKColor TimingHeader_BG = SKColors.Black;
        public static SKColor TimingHeader_Text = new SKColor(161, 179, 194);
        /// <summary>
        /// This is the same green as Class_BG_Green.
        /// </summary>
        public static SKColor PositionGainLoss_Gain = new SKColor(140, 253, 19);
        public static SKColor PositionGainLoss_Loss = SKColors.IndianRed;
        public static SKColor PositionGainLoss_None = SKColors.White;
        public static SKColor SessionInfoBar_BG = new SKColor(27, 28, 30);
        /// <summary>
        /// Each channel is about half of the session-name yellow: 255 becomes 128, 179 becomes 90
        /// and 18 becomes 9.
        /// </summary>
        public static SKColor SessionInfoBar_Line = new SKColor(128, 90, 9);
        public static SKColor SessionInfoBar_SessionName = new SKColor(255, 179, 18);
        public static SKColor SteeringBar_BG = SKColors.DarkGoldenrod;
        public static SKColor GainLossBar_Gain = SKColors.GreenYellow;
        public static SKColor GainLossBar_Loss = SKColors.Red;
        public static SKColor TrackMap_BG_Button = new SKColor(50, 58, 60);
        public static SKColor TrackMap_Text_Button = new SKColor(161, 179, 194);
        public static SKColor TrackMap_Text_ButtonOverlay = new SKColor(183, 187, 37);
        public static SKColor EditorBar_BG = new SKColor(50, 58, 60);
        /// <summary>
        /// Each channel is 20 above EditorBar_BG, going from 50,58,60 to 70,78,80. The base values
        /// 50,58,60 also back Timing_BG_RowAlternate and TrackMap_BG_Button.
        /// </summary>
        public static SKColor EditorBar_BG_Button = new SKColor(70, 78, 80);
        /// <summary>
        /// This has the same RGB as Class_BG_Purple.
        /// </summary>
        public static SKColor EditorBar_Border = new SKColor(239, 19, 253);
        public static SKColor EditorBar_HeaderText = SKColors.White;
        public static SKColor EditorBar_HeaderButtonText = SKColors.WhiteSmoke;
        /// <summary>
        /// The values 161,179,194 are shared with Position_Text_LightBlue, TimingHeader_Text and
        /// TrackMap_Text_Button.
        /// </summary>
        public static SKColor EditorBar_AddEditComponent = new SKColor(161, 179, 194);
        public static SKColor EditorBar_RemoveComponent = SKColors.IndianRed;
        #endregion
    }
}
