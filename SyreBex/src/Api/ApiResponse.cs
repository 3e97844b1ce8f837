using Newtonsoft.Json;

namespace SyreBex.Api
{
    /// <summary>
    /// Envelope for every API reply; the JSON names are fixed by the attributes.
    /// </summary>
    public class ApiResponse<T>
    {
        /// <summary>
        ///     Describes the result of the API call.
        /// </summary>
        [JsonProperty("Result")]
        public ApiResultCode Result { get; set; }

        /// <summary>
        ///     A human readable description of the result.
        /// </summary>
        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>
        ///     The requested data.
        /// </summary>
        [JsonProperty("ResponseData")]
        public T ResponseData { get; set; }
    }
}
