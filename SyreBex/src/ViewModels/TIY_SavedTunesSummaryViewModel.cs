/*
 * Summary entry for one saved tune, used to compare tunes by ID, deletion flag, last update time
 * and checksum. DataAnnotations attributes limit the two strings to 128 characters and forbid them
 * being empty.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace SyreBex.ViewModels
{
    public class TIY_SavedTunesSummaryViewModel
    {
        [Required]
        [JsonProperty("TuneID")]
        public Guid TuneID { get; set; }

        [Required(AllowEmptyStrings = false)]
        [StringLength(128)]
        [JsonProperty("TuneName")]
        public string TuneName { get; set; } = "";

        [Required]
        [JsonProperty("IsDeleted")]
        public bool IsDeleted { get; set; }

        [Required]
        [JsonProperty("LastUpdatedDateTimeUTC")]
        public DateTime LastUpdatedDateTimeUTC { get; set; }

        /// <summary>
        /// The JSON key is "Checksum", not the property name, so payloads must use that key.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(128)]
        [JsonProperty("Checksum")]
        public string MD5Hash { get; set; } = "";
    }
}
