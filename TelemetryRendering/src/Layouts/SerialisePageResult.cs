using System;

namespace TelemetryRendering.Layouts
{
    /// <summary>
    /// Serialised JSON object return from a request for a serialisation of an actual page
    /// </summary>
    public class SerialisePageResult
    {
        /// <summary>
        /// Whether the load was a success
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Any error messages 
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// ID of the page serialised
        /// </summary>
        public Guid PageID { get; set; }
        /// <summary>
        /// The page name
        /// </summary>
        public string PageName { get; set; }
        /// <summary>
        /// Page data serialised as JSON
        /// </summary>
        public string SerialisedPageData { get; set; }

        /// <summary>
        /// Shorthand for creating a layout load result from a failural
        /// </summary>
        public static SerialisePageResult FromFailure(string errorMessage)
        {
            // On failure the page fields stay at their defaults, so PageID is Guid.Empty and the
            // name and data are null; check Success before reading them.
            return new SerialisePageResult() { Success = false, ErrorMessage = errorMessage };
        }

        /// <summary>
        /// Shorthand for creating a layout load result from a success
        /// </summary>
        public static SerialisePageResult FromSuccess(Guid pageID, string pageName, string pageJson)
        {
            // ErrorMessage is set to null explicitly so that callers can test it for null as well
            // as Success.
            return new SerialisePageResult() { Success = true, ErrorMessage = null, PageID = pageID, PageName = pageName, SerialisedPageData = pageJson };
        }
    }
}
