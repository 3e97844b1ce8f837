using System.Globalization;

namespace TelemetryInterfaces.PCARS1.Helpers
{
    public static class PCARS1_StringHelper
    {
        private static TextInfo _textInfo = new CultureInfo("en-US", false).TextInfo;

        /// <summary>
        /// Decodes a fixed-size, zero-terminated name field, cut at the first zero byte and
        /// trimmed. An empty name gives the fallback. With formatting on, underscores become spaces
        /// and the result is title-cased.
        /// </summary>
        public static string CleanString(byte[] source, string fallback, bool bApplyFormatting)
        {
            int length = System.Array.IndexOf(source, (byte)0);
            if (length < 0)
            {
                length = source.Length;
            }
            string result = System.Text.Encoding.UTF8.GetString(source, 0, length).Trim();
            if (result.Length == 0)
            {
                return fallback;
            }
            return bApplyFormatting ? _textInfo.ToTitleCase(result.Replace('_', ' ')) : result;
        }
    }
}
