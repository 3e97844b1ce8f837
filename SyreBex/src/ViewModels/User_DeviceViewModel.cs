/*
 * Describes one device registered to a user, with JSON keys fixed by JsonProperty and required
 * fields marked for validation.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace SyreBex.ViewModels
{
    public class User_DeviceViewModel
    {
        [JsonProperty("Description")]
        [Required]
        public string Description { get; set; } = String.Empty;

        [Required]
        [JsonProperty("DeviceID")]
        public string DeviceID { get; set; }

        [JsonProperty("DeviceIdiom")]
        public string DeviceIdiom { get; set; } = String.Empty;

        [JsonProperty("DisplayName")]
        public string DisplayName { get; set; }

        [JsonProperty("DisplayWidth")]
        public int DisplayWidth { get; set; }

        [JsonProperty("DisplayHeight")]
        public int DisplayHeight { get; set; }

        [JsonProperty("DisplayDensity")]
        public decimal DisplayDensity { get; set; }

        /// <summary>
        /// This property has no JsonProperty, so Newtonsoft uses the property name as its key.
        /// DateTimeOffset keeps the offset with the time.
        /// </summary>
        public DateTimeOffset LastLoginDateTimeUTC { get; set; }
    }
}
