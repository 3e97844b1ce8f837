/*
 * Decodes a UTF-16 little-endian byte buffer into text, keeps only what comes before the first
 * '%', and on request turns underscores into spaces and title-cases the result.
 */
using System;
using System.Globalization;
using System.Text;

namespace TelemetryInterfaces.ACCUDP.Helpers
{
    public static class StringHelper
    {
        private static TextInfo _textInfo = new CultureInfo("en-US", false).TextInfo;

        public static string ExtractString(byte[] source, bool bApplyFormatting)
        {
            string result = Encoding.Unicode.GetString(source);
            int index = result.IndexOf('%');

            if (index > -1)
            {
                result = result.Substring(0, index);
            }

            if (!bApplyFormatting)
            {
                return result;
            }

            result = result.Replace('_', ' ');
            // US-English title casing is applied, so "red_bull" becomes "Red Bull".
            return _textInfo.ToTitleCase(result);
        }
    }
}
