namespace TelemetryInterfaces.PCARS2.Helpers
{
    public static class PCARS2_StringHelper
    {
        /// <summary>
        /// Decodes a fixed-size, zero-terminated name field. The text is cut at the first zero
        /// byte and trimmed, so a field of only zeros gives "".
        /// </summary>
        public static string CleanString(byte[] source)
        {
            int length = System.Array.IndexOf(source, (byte)0);
            if (length < 0)
            {
                length = source.Length;
            }
            return PCARS2_Encoding.NameEncoding.GetString(source, 0, length).Trim();
        }
    }
}
