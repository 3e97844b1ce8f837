/*
 * Holds one PendingSyncItems row: a Guid key, an integer data-type code and its serialized payload
 * text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace LanteTor.Shared.Database.Models.Storage
{
    public class DB_PendingSyncItems
    {
        [Key]
        public Guid RecordID { get; set; }
        [Required]
        public int DataType { get; set; }
        [Required]
        public string SerializedData { get; set; }
    }
}
