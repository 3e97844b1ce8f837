using System.Net;

namespace SyreBex.Helpers
{
    /// <summary>
    /// The reply to one request. Success is true only for a 2xx status; ResponseData is the
    /// deserialised reply body, or the default when the body is empty or the request failed.
    /// </summary>
    public class HttpHelperResult<T>
    {
        public bool Success { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string ErrorMessage { get; set; }
        public T ResponseData { get; set; }
    }
}
