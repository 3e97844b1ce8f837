using System;

namespace SyreBex.Helpers
{
    /// <summary>
    /// One request to the service: the full address, the body to send as JSON (POST only) and how
    /// long to wait for the reply.
    /// </summary>
    public class HttpHelper_Request
    {
        public Uri RequestUri { get; set; }
        public object PostData { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
    }
}
