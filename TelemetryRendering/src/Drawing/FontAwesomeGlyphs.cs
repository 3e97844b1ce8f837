/*
 * Maps readable icon names to one-character strings holding Font Awesome code points, for text
 * drawn with a typeface that has glyphs at those points. Role names such as Ok or Remove forward
 * to the glyph-named properties, so callers can ask for an action and not a specific shape. Every
 * property is expression-bodied, so the string is rebuilt from its code on each read and nothing
 * is cached or shared. The class holds no state, and nothing has to be called first. The strings
 * carry no font of their own: drawn with an ordinary typeface, these private-use code points show
 * as blanks or boxes.
 */
using SkiaSharp;

namespace TelemetryRendering.Drawing
{
    public static class FontAwesomeGlyphs
    {
        // Edit form standard FA unicode codes, given in hex as per the docs

        public static string Ok => check_circle;
        /// <summary>
        /// Cancel and Close both return the times_circle string, so code that compares glyph
        /// strings cannot tell these two roles apart.
        /// </summary>
        public static string Cancel => times_circle;
        public static string Back => arrow_circle_left;
        public static string Close => times_circle;
        public static string SortUp => arrow_circle_up;
        public static string SortDown => arrow_circle_down;
        public static string Add => plus_circle;
        public static string Remove => minus_circle;
        /// <summary>
        /// Info forwards to question_circle, not to a separate info glyph.
        /// </summary>
        public static string Info => question_circle;

        /// <summary>
        /// All codes here fall between 0xF000 and 0xF6A9, below 0x10000, so ConvertFromUtf32
        /// returns a single UTF-16 char and never a surrogate pair; a code in 0xD800–0xDFFF or
        /// above 0x10FFFF would throw ArgumentOutOfRangeException on first read, not at compile
        /// time.
        /// </summary>
        public static string check_circle => char.ConvertFromUtf32(0xF058);
        public static string check => char.ConvertFromUtf32(0xF00C);
        public static string arrow_circle_up => char.ConvertFromUtf32(0xF0AA);
        public static string arrow_circle_down => char.ConvertFromUtf32(0xF0AB);
        public static string arrow_circle_left => char.ConvertFromUtf32(0xF0A8);
        public static string arrow_circle_right => char.ConvertFromUtf32(0xF0A9);
        public static string arrow_up => char.ConvertFromUtf32(0xF062);
        public static string arrow_down => char.ConvertFromUtf32(0xF063);
        public static string arrow_left => char.ConvertFromUtf32(0xF060);
        public static string arrow_right => char.ConvertFromUtf32(0xF061);
        public static string arrow_pointer => char.ConvertFromUtf32(0xF245);
        public static string map_marker_alt => char.ConvertFromUtf32(0xF3C5);
        public static string map_marked => char.ConvertFromUtf32(0xF59F);
        public static string crosshairs => char.ConvertFromUtf32(0xF05B);
        public static string location_arrow => char.ConvertFromUtf32(0xF124);
        public static string user_alt_slash => char.ConvertFromUtf32(0xF4FA);
        public static string user => char.ConvertFromUtf32(0xF007);
        public static string users => char.ConvertFromUtf32(0xF0C0);
        /// <summary>
        /// Variant names such as compress and compress_alt are separate code points, 0xF066 and
        /// 0xF422, and each returns its own string.
        /// </summary>
        public static string compress => char.ConvertFromUtf32(0xF066);
        public static string compress_alt => char.ConvertFromUtf32(0xF422);
        public static string expand => char.ConvertFromUtf32(0xF065);
        public static string expand_alt => char.ConvertFromUtf32(0xF424);
        public static string pencil_alt => char.ConvertFromUtf32(0xF303);
        public static string pen => char.ConvertFromUtf32(0xF304);
        public static string plus_square => char.ConvertFromUtf32(0xF0FE);
        public static string plus_circle => char.ConvertFromUtf32(0xF055);
        public static string minus_square => char.ConvertFromUtf32(0xF146);
        public static string minus_circle => char.ConvertFromUtf32(0xF056);
        public static string chevron_down => char.ConvertFromUtf32(0xF078);
        public static string chevron_up => char.ConvertFromUtf32(0xF077);
        public static string chevron_left => char.ConvertFromUtf32(0xF053);
        public static string chevron_right => char.ConvertFromUtf32(0xF054);
        public static string caret_down => char.ConvertFromUtf32(0xF0D7);
        public static string caret_up => char.ConvertFromUtf32(0xF0D8);
        public static string caret_left => char.ConvertFromUtf32(0xF0D9);
        public static string caret_right => char.ConvertFromUtf32(0xF0DA);
        /// <summary>
        /// times is the plain form; times_circle below is the one Cancel and Close use.
        /// </summary>
        public static string times => char.ConvertFromUtf32(0xF00D);
        public static string times_circle => char.ConvertFromUtf32(0xF057);
        public static string edit => char.ConvertFromUtf32(0xF044);
        public static string trash_alt => char.ConvertFromUtf32(0xF2ED);
        public static string plus => char.ConvertFromUtf32(0xF067);
        public static string copy => char.ConvertFromUtf32(0xF0C5);
        public static string magic => char.ConvertFromUtf32(0xF0D0);
        public static string object_group => char.ConvertFromUtf32(0xF247);
        public static string th_large => char.ConvertFromUtf32(0xF009);
        public static string anchor => char.ConvertFromUtf32(0xF13D);
        public static string padlock => char.ConvertFromUtf32(0xF023);
        public static string link => char.ConvertFromUtf32(0xF0C1);
        public static string save => char.ConvertFromUtf32(0xF0C7);
        public static string undo => char.ConvertFromUtf32(0xF0E2);
        public static string redo => char.ConvertFromUtf32(0xF01E);
        public static string share => char.ConvertFromUtf32(0xF064);
        public static string cog => char.ConvertFromUtf32(0xF013);
        public static string wrench => char.ConvertFromUtf32(0xF0AD);
        /// <summary>
        /// question_circle is reached both directly and through the Info alias.
        /// </summary>
        public static string question_circle => char.ConvertFromUtf32(0xF059);
        public static string tachometer_alt => char.ConvertFromUtf32(0xF3FD);
        public static string table => char.ConvertFromUtf32(0xF0CE);
        public static string chart_pie => char.ConvertFromUtf32(0xF200);
        public static string chart_line => char.ConvertFromUtf32(0xF201);
        public static string chart_bar => char.ConvertFromUtf32(0xF080);
        public static string chart_area => char.ConvertFromUtf32(0xF1FE);
        public static string exclamation_triangle => char.ConvertFromUtf32(0xF071);
        public static string columns => char.ConvertFromUtf32(0xF0DB);
        public static string volume_up => char.ConvertFromUtf32(0xF028);
        /// <summary>
        /// 0xF6A9 is the highest code in the table and is still inside the private use block that
        /// ends at 0xF8FF.
        /// </summary>
        public static string volume_mute => char.ConvertFromUtf32(0xF6A9);
    }
}
