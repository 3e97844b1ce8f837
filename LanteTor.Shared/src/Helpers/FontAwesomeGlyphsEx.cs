/*
 * Returns fixed glyph strings for named icons: Analyse forwards to FontAwesomeGlyphs.chart_area
 * and every other property returns a literal one-character string, so callers use these as icon
 * text.
 */
using TelemetryRendering.Drawing;

namespace LanteTor.Shared.Helpers
{
    public static class FontAwesomeGlyphsEx
    {
        public static string Analyse => FontAwesomeGlyphs.chart_area;
        public static string Start => "\uf2f2";
        public static string Home => "\uf015";
        public static string More => "\uf141";
        public static string Logout => "\uf08b";
        public static string Launch => "\uf04b";
        public static string Finished => "\uf11e";
        public static string Platform_iOS => "\uf179";
        public static string Platform_Windows => "\uf17a";
        public static string Platform_Android => "\uf17b";
    }
}
