/*
 * Decodes packet byte fields as UTF-16 little-endian text, cut at the first '%', with optional
 * display formatting.
 */
using System;
using System.Text;
using System.Globalization;

namespace TelemetryInterfaces.ACUDP.Helpers
{
    public static class StringHelper
    {
        private static TextInfo _textInfo = new CultureInfo("en-US", false).TextInfo;

        public static string ExtractString(byte[] source, bool bApplyFormatting)
        {
            string result = Encoding.Unicode.GetString(source);
            int terminatorIndex = result.IndexOf('%');
            if (terminatorIndex > -1)
            {
                result = result.Substring(0, terminatorIndex);
            }

            if (!bApplyFormatting)
            {
                return result;
            }

            // With formatting, underscores become spaces before en-US title casing, so
            // "some_car_name" turns into "Some Car Name".
            result = result.Replace('_', ' ');
            return _textInfo.ToTitleCase(result);
        }
    }
}
