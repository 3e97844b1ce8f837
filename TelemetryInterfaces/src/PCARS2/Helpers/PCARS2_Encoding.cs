using System.Text;

namespace TelemetryInterfaces.PCARS2.Helpers
{
    /// <summary>
    /// The text encoding of the PCARS2 format's fixed-size name fields.
    /// </summary>
    public static class PCARS2_Encoding
    {
        public static readonly Encoding NameEncoding = Encoding.UTF8;
    }
}
